/*
 * Command kinds; Unknown comes first and is therefore the default.
 */
namespace Brarovo.Front.Api.ObreVex.Domain.Models.UhcUdpConsumer.Common
{
    public enum CommandType
    {
        Unknown,
        Add,
        Update
    }
}
