// Stand-in for the message channel's wire framing (the outside Brarovo.MessageChannel library):
// every message is a 4-byte big-endian length followed by that many bytes of UTF-8 text, so a
// multi-line XML document travels as one message.
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Brarovo.MessageChannel.Tcp;

internal static class Framing
{
    public static void Write(Stream stream, string message)
    {
        var payload = Encoding.UTF8.GetBytes(message ?? string.Empty);
        var frame = new byte[4 + payload.Length];
        BinaryPrimitives.WriteInt32BigEndian(frame, payload.Length);
        payload.CopyTo(frame, 4);
        stream.Write(frame, 0, frame.Length);
        stream.Flush();
    }

    /// <summary>
    /// Returns null when the other side closed the connection.
    /// </summary>
    public static string Read(Stream stream)
    {
        var header = ReadExactly(stream, 4);
        if (header == null)
        {
            return null;
        }

        var payload = ReadExactly(stream, BinaryPrimitives.ReadInt32BigEndian(header));
        return payload == null ? null : Encoding.UTF8.GetString(payload);
    }

    private static byte[] ReadExactly(Stream stream, int count)
    {
        var buffer = new byte[count];
        var read = 0;
        while (read < count)
        {
            var n = stream.Read(buffer, read, count - read);
            if (n == 0)
            {
                return null;
            }

            read += n;
        }

        return buffer;
    }
}
