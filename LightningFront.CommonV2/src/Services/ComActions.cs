/*
 * Turns bytes arriving on a serial port into named actions from a settings file, and keeps that
 * port connected. The constructor reads settings and builds the port. Start launches a background
 * connect that retries with growing pauses until the port opens. Once the port is open, the
 * connection callback gets true and a second loop periodically confirms through a WMI device query
 * that the port still exists; if it is gone, the loop reports false, drops the port and
 * reconnects. Every background loop shares one cancellation source, which Dispose cancels.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using LightningFront.CommonV2.COM.Settings;
using NLog;
using Brarovo.Common.Config;
using Brarovo.Front.Api.ObreVex.Common;

namespace LightningFront.CommonV2.Services
{
    public class ComActions : IDisposable
    {
        private bool disposed;
        private readonly CancellationToken cancelToken;
        private readonly CancellationTokenSource cancelSource;
        private readonly Logger log;
        private readonly IComSettings comSettings;
        private SerialPort serialPort;
        private readonly Action<string> processing;
        private readonly Action<bool> processingConnection;
        /// <summary>
        /// Set once the check loop starts and never cleared, so later successful opens do not start
        /// another CheckConnect loop.
        /// </summary>
        private bool isCheckStarted;
        /// <summary>
        /// True while a StartOpen retry loop runs; cleared when the port opens so a later loss can
        /// start a new one.
        /// </summary>
        private bool isConnectionStarted;
        private ManagementObjectSearcher searcher;

        /// <summary>
        /// argument names the folder under Config.PathToPar that holds the settings file. A read
        /// failure is only logged, and construction still goes on to Init.
        /// </summary>
        public ComActions(Action<string> processing, Action<bool> processingConnection, string argument)
        {
            cancelSource = new CancellationTokenSource();
            cancelToken = cancelSource.Token;
            log = LogManager.GetLogger("LightningView");
            this.processing = processing;
            comSettings = new ComSettings();

            this.processingConnection = processingConnection;
            try
            {
                SettingsReader.Read(Path.Combine(Config.PathToPar, argument, ComSettings.DefaultSettingsFile), comSettings);
            }
            catch (Exception e)
            {
                log?.Error(e);
            }

            Init();
        }

        /// <summary>
        /// Builds the port object without opening it, and returns false when there is no Connection
        /// section or construction throws. Also called from OpenPort after CloseSerialPort has
        /// cleared serialPort.
        /// </summary>
        private bool Init()
        {
            if (comSettings?.Connection == null)
            {
                return false;
            }

            try
            {
                var connection = comSettings.Connection;
                // Framing is fixed at 8 data bits, no parity, one stop bit and no handshake; only
                // port name, baud rate and DTR come from settings.
                serialPort = new SerialPort(connection.Port);
                serialPort.BaudRate = connection.BaudRate;
                serialPort.Parity = Parity.None;
                serialPort.StopBits = StopBits.One;
                serialPort.DataBits = 8;
                serialPort.Handshake = Handshake.None;
                serialPort.DataReceived += SerialPortOnDataReceived;
                serialPort.DtrEnable = connection.DtrEnable;
                searcher?.Dispose();
                searcher = new ManagementObjectSearcher("root\\cimv2", "SELECT * FROM Win32_PnPEntity WHERE ClassGuid=\"{4d36e978-e325-11ce-bfc1-08002be10318}\""); 

                return true;
            }
            catch (Exception e)
            {
                log?.Error($"serialPort: \"{e.Message}\"");
            }

            return false;
        }

        /// <summary>
        /// Reads only the bytes buffered at this moment, so a message arriving across two events is
        /// looked up as two separate hex strings.
        /// </summary>
        private void SerialPortOnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            var result = string.Empty;
            try
            {
                var port = (SerialPort) sender;
                var count = port.BytesToRead;
                var buf = new byte[count];
                port.Read(buf, 0, count);
                log.Info($"buf = \"{buf}\"");
                var hex = ByteArrayToHex(buf);
                log.Info($"hex = \"{hex}\"");
                if (!string.IsNullOrWhiteSpace(hex))
                {
                    // Names are compared to the uppercase hex text ignoring case, so a key named
                    // "0a1b" matches bytes 0x0A 0x1B; with repeated names the first wins.
                    var action = comSettings?.Keys?.FirstOrDefault(actionCom =>
                        string.Equals(actionCom.Name, hex, StringComparison.CurrentCultureIgnoreCase));
                    if (action != null)
                    {
                        result = action.Value;
                    }

                    if (string.IsNullOrEmpty(result))
                    {
                        log.Info($"NotFound action for hex value \"{hex}\"");
                    }
                }
                else
                {
                    log.Info("hex value was empty");
                }

                if (!string.IsNullOrWhiteSpace(result) || !port.IsOpen)
                {
                    log.Info($"comAction = \"{result}\" serialPort.IsOpen = \"{port.IsOpen}\"");
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            // Reached even after an exception, so processing is called once per event, with an
            // empty string when nothing matched or the read failed.
            processing(result);
        }

        /// <summary>
        /// The finalizer path only marks the instance disposed; port, searcher and cancellation
        /// source are released only by an explicit Dispose.
        /// </summary>
        ~ComActions()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        private void Connect()
        {
            if (comSettings == null)
            {
                log.Info($"{ComSettings.DefaultSettingsFile} not configured");
                return;
            }

            // Returns when the connection is disabled or absent, or when a retry loop is already
            // running, so CheckConnect's repeated calls do not stack loops.
            if (!(comSettings.Connection?.Enable ?? false) || isConnectionStarted)
            {
                return;
            }

            isConnectionStarted = true;
            Task.Factory.StartNew(StartOpen, cancelToken);
        }

        /// <summary>
        /// Each pass waits one second, tries OpenPort, then sleeps 10 seconds times the attempt
        /// number, so pauses grow 10, 20, 30 seconds with no cap. False is reported only on the
        /// first failure of each loop.
        /// </summary>
        private void StartOpen()
        {
            var attempt = 1;
            var sent = false;
            while (true)
            {
                if (cancelSource.IsCancellationRequested)
                {
                    break;
                }

                Thread.Sleep(1000);
                if (OpenPort())
                {
                    isConnectionStarted = false;
                    break;
                }

                if (!sent)
                {
                    processingConnection(false);
                    sent = true;
                }
                
                Thread.Sleep(TimeSpan.FromSeconds(10 * attempt));
                attempt++;
            }
        }
        
        private bool OpenPort()
        {
            if (cancelToken.IsCancellationRequested)
            {
                return false;
            }

            try
            {
                // After CloseSerialPort the field is null, so a reconnect rebuilds the port and
                // searcher from settings here.
                if (serialPort == null && !Init())
                {
                    return false;
                }

                if (serialPort == null)
                {
                    return false;
                }

                if (serialPort.IsOpen)
                {
                    return CheckSerialPortIsOpen();
                }

                serialPort.Open();
                return CheckSerialPortIsOpen();
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Reports true on every successful open, reopens included, and starts the check loop if
        /// none is running yet.
        /// </summary>
        private bool CheckSerialPortIsOpen()
        {
            if (!serialPort.IsOpen)
            {
                return false;
            }

            processingConnection(true);
            StartCheck();
            log.Info("listening port = " + comSettings?.Connection.Port);
            return true;
        }

        private void StartCheck()
        {
            // A CheckTime of zero or less turns presence checking off entirely.
            if (comSettings.Connection.CheckTime <= 0 || isCheckStarted)
            {
                return;
            }

            isCheckStarted = true;
            Task.Factory.StartNew(CheckConnect, cancelToken);
        }

        /// <summary>
        /// Runs for the life of the instance: every CheckTime seconds it checks the device and, on
        /// failure, waits one second and calls Connect, which returns at once if a retry loop is
        /// already running.
        /// </summary>
        private void CheckConnect()
        {
            while (true)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    break;
                }

                Thread.Sleep(TimeSpan.FromSeconds(comSettings.Connection.CheckTime));
                if (CheckPortConnectionAndRestartIfNeed())
                {
                    continue;
                }

                Thread.Sleep(1000);
                Connect();
            }
        }

        private bool CheckPortConnectionAndRestartIfNeed()
        {
            // The WMI query is Windows-only, so elsewhere the port always counts as present and
            // this loop never restarts it.
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return true;
            }

            var portFound = false;
            using var instances = searcher.Get();
            foreach (var o in instances)
            {
                // A device counts as present when its Caption contains the configured port name;
                // the first match ends the scan.
                using var deviceDescription = (ManagementObject) o;
                if (deviceDescription == null || deviceDescription["Caption"] == null ||
                    !deviceDescription["Caption"].ToString().Contains(comSettings.Connection.Port))
                {
                    continue;
                }

                log.Info($"Found com port " + comSettings.Connection.Port);
                portFound = true;
                break;
            }

            if (portFound && serialPort != null && serialPort.IsOpen && !disposed)
            {
                return true;
            }

            // The callback gets false, and the port is closed and cleared so the following Connect
            // rebuilds it through Init.
            processingConnection(false);
            CloseSerialPort();
            return false;
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, high nibble first; an empty buffer yields an
        /// empty string.
        /// </summary>
        private string ByteArrayToHex(byte[] bytes)
        {
            var c = new char[bytes.Length * 2];
            for (var i = 0; i < bytes.Length; i++)
            {
                var b = bytes[i] >> 4;
                // For a nibble below 10, (b - 10) is negative, the shift gives -1 and the mask
                // adds -7, so 55 + b - 7 lands on '0' to '9'; from 10 up the mask is 0 and 55 + b
                // gives 'A' to 'F'. Byte 0x3C gives 55 + 3 - 7 = 51, '3', then 55 + 12 = 67, 'C'.
                c[i * 2] = (char) (55 + b + (((b - 10) >> 31) & -7));
                b = bytes[i] & 15;
                c[i * 2 + 1] = (char) (55 + b + (((b - 10) >> 31) & -7));
            }

            return new string(c);
        }

        public void Start()
        {
            // Only an explicit false Enable stops here; with no Connection section the task still
            // starts and Connect returns without acting.
            if (comSettings?.Connection != null && !comSettings.Connection.Enable)
            {
                log.Info($"comSettings.ComSettings.Connection.Enable is \"{comSettings.Connection.Enable}\"");
                return;
            }

            Task.Factory.StartNew(Connect, cancelToken);
        }

        /// <summary>
        /// A second call returns at once, and only the disposing path cancels tasks and releases
        /// resources.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                Close();
            }

            disposed = true;
        }

        /// <summary>
        /// Cancelling first lets the loops exit at their next check; a loop inside Thread.Sleep
        /// stops only after that sleep ends.
        /// </summary>
        private void Close()
        {
            if (cancelSource != null)
            {
                cancelSource.Cancel();
                cancelSource.Dispose();
            }

            searcher?.Dispose();
            CloseSerialPort();
        }

        /// <summary>
        /// Drops the reference whether or not the port was open, closing it first when open; a null
        /// port is left alone.
        /// </summary>
        private void CloseSerialPort()
        {
            if (serialPort != null && !serialPort.IsOpen)
            {
                serialPort = null;
                return;
            }

            if (serialPort == null || !serialPort.IsOpen)
            {
                return;
            }

            serialPort.Close();
            serialPort = null;
        }
    }
}
