/*
 * Tests COMPortHandle against socat pseudo-terminals linked in the working folder. A handle opened
 * by number n uses the link named COMn. The device end of each SerialLine reads what the handle
 * writes, byte by byte, and writes what the handle should read. The tests cover the framing of
 * WriteData, the three read methods, reopening, the data-received path and the exception for a
 * missing port.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Calnelia.CommonMethod;
using Xunit;

namespace Calnelia.CommonMethod.Tests
{
    public class COMPortHandleTests
    {
        [Fact]
        public void WriteDataFramesTheCommandWithOrWithoutTheChecksum()
        {
            using (SerialLine line = new SerialLine("COM6"))
            {
                COMPortHandle port = new COMPortHandle(line.PortName);
                byte[] withSum = null, withoutSum = null;
                string err;
                // WriteData reads right after writing, which under Mono waits for an answer.
                Thread device = new Thread(() =>
                {
                    // Five bytes are expected for the checksummed frame and four without. Receive
                    // stops once that count is in. Each answer lets the matching WriteData call
                    // find something to read and return.
                    withSum = line.Receive(5);
                    line.Device.Write("1");
                    withoutSum = line.Receive(4);
                    line.Device.Write("2");
                });
                device.Start();
                Assert.True(port.WriteData("AB", true, out err));
                Assert.True(port.WriteData("AB", false, out err));
                device.Join();
                port.CloseCOMPort();
                // Both frames are 0x01, the ASCII bytes of the command, then 0x04. They differ
                // only by the extra byte 0x23 that the checksum option puts before the 0x04.
                Assert.Equal(new byte[] { 0x01, 0x41, 0x42, 0x23, 0x04 }, withSum);
                Assert.Equal(new byte[] { 0x01, 0x41, 0x42, 0x04 }, withoutSum);
            }
        }

        [Fact]
        public void PortByNumberSendsTextAndReadsWhatTheDeviceSent()
        {
            using (SerialLine line = new SerialLine("COM7"))
            {
                COMPortHandle port = new COMPortHandle(7);
                // The single-argument WriteData sends the text as is, with no framing bytes.
                Assert.True(port.WriteData("hello"));
                Assert.Equal("hello", System.Text.Encoding.ASCII.GetString(line.Receive(5)));

                line.Send("one");
                Assert.Equal("one", port.ReadData());
                line.Send("two");
                Assert.Equal("two", port.ReadFullData());
                line.Send("three");
                Assert.Equal("three", port.ReadExistingData());

                Assert.True(port.CloseCOMPort());
                // A closed handle can be reopened by number on the same object and reads again.
                Assert.True(port.OpenCOMPort(7));
                line.Send("four");
                Assert.Equal("four", port.ReadData());
                port.CloseCOMPort();
            }
        }

        /// <summary>
        /// How many of this process's open files are the port's device.
        /// </summary>
        private static int OpenedTimes(string portName)
        {
            // find -L follows the /proc fd links, and -samefile keeps those that point at the same
            // pty as the link. Each printed path is therefore one open descriptor for the port.
            // Standard error is captured so find's complaints stay off the test output.
            Process find = Process.Start(new ProcessStartInfo("find", "-L /proc/" + Process.GetCurrentProcess().Id + "/fd -samefile " + portName)
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string found = find.StandardOutput.ReadToEnd();
            find.WaitForExit();
            // One path per line; RemoveEmptyEntries drops the empty piece after the final newline,
            // so no match counts as 0.
            return found.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }

        [Fact]
        public void OpenCOMPortOnAnOpenPortClosesItFirst()
        {
            using (SerialLine first = new SerialLine("COM9"), second = new SerialLine("COM10"))
            {
                COMPortHandle port = new COMPortHandle(9);
                Assert.Equal(1, OpenedTimes(first.PortName));
                Assert.True(port.OpenCOMPort(10));
                // Opening COM10 on a handle that holds COM9 releases COM9's descriptor, so its
                // count falls from 1 to 0. Reads then come from the new line.
                Assert.Equal(0, OpenedTimes(first.PortName));
                second.Send("ten");
                Assert.Equal("ten", port.ReadData());
                port.CloseCOMPort();
            }
        }

        [Fact]
        public void InvokeDataReceivedEventHandsEachArrivalToListeners()
        {
            using (SerialLine line = new SerialLine("COM8"))
            {
                COMPortHandle port = new COMPortHandle(line.PortName);
                string received = null;
                port.onDataReceived += output => received = output;
                // The handler is attached first, as in use. The raise below then calls the
                // handle's private handler, which reads the waiting text and passes it to
                // onDataReceived.
                port.InvokeDataReceivedEvent();
                line.Send("scan");
                SerialLine.RaiseDataReceived(port);
                port.CloseCOMPort();
                Assert.Equal("scan", received);
            }
        }

        [Fact]
        public void APortThatDoesNotExistThrows()
        {
            // Neither link exists in the working folder. Both constructors throw exactly
            // System.Exception, which Assert.Throws requires, rather than a port-specific type.
            Assert.Throws<Exception>(() => new COMPortHandle("COM98"));
            Assert.Throws<Exception>(() => new COMPortHandle(99));
        }
    }
}
