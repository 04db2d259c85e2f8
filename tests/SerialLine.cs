using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using Calnelia.CommonMethod;

namespace Calnelia.CommonMethod.Tests
{
    /// <summary>
    /// A cable with a device on it: a socat pty pair whose end PortName, in the working folder,
    /// the library opens, while Device is the device's end.
    /// </summary>
    internal sealed class SerialLine : IDisposable
    {
        private readonly Process m_socat;
        public readonly string PortName;
        public readonly SerialPort Device;

        public SerialLine(string portName)
        {
            PortName = portName;
            string portPath = Path.Combine(Directory.GetCurrentDirectory(), portName);
            string devicePath = portPath + "dev";
            // A killed socat leaves its links behind.
            File.Delete(portPath);
            File.Delete(devicePath);
            m_socat = Process.Start(new ProcessStartInfo("socat",
                string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", portPath, devicePath))
                { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(portPath) && File.Exists(devicePath)); i++)
            {
                Thread.Sleep(50);
            }
            Device = new SerialPort(devicePath, 9600, Parity.None, 8, StopBits.One);
            Device.Open();
        }

        /// <summary>
        /// Sends text from the device and waits until it has crossed the line.
        /// </summary>
        public void Send(string text)
        {
            Device.Write(text);
            Thread.Sleep(300);
        }

        /// <summary>
        /// Reads what the device has received, until count bytes are in.
        /// </summary>
        public byte[] Receive(int count)
        {
            MemoryStream received = new MemoryStream();
            for (int i = 0; i < 100 && received.Length < count; i++)
            {
                int waiting = Device.BytesToRead;
                if (waiting > 0)
                {
                    byte[] buffer = new byte[waiting];
                    received.Write(buffer, 0, Device.Read(buffer, 0, waiting));
                }
                else
                {
                    Thread.Sleep(50);
                }
            }
            return received.ToArray();
        }

        /// <summary>
        /// Mono's SerialPort never raises DataReceived: this raises it in the port's place by
        /// calling COMPortHandle's own handler.
        /// </summary>
        public static void RaiseDataReceived(COMPortHandle port)
        {
            typeof(COMPortHandle).GetMethod("OutputReceivedData", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(port, new object[] { null, null });
        }

        public void Dispose()
        {
            Device.Close();
            m_socat.Kill();
            m_socat.WaitForExit();
        }
    }
}
