/*
 * Drives BarcodeWriter end to end over a pseudo-terminal line. Each test opens a SerialLine, has
 * its device end send a scan, then calls the writer's port handler by reflection. It then checks
 * two things: what onScanedContent listeners got, and which files appeared in a fresh temporary
 * folder. The writer's port is closed before results are read, and the SerialLine is disposed
 * last. File names are rebuilt from the current date, the file type and, optionally, the port
 * text.
 */
using System;
using System.IO;
using Calnelia.CommonMethod;
using Xunit;

namespace Calnelia.CommonMethod.Tests
{
    public class BarcodeWriterTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own GUID-named folder.
        /// Directory.GetFiles checks therefore never see another test's files.
        /// </summary>
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        private static void Scan(BarcodeWriter writer, SerialLine line, string sent)
        {
            line.Send(sent);
            // Reads the writer's private ComPort field and calls its handler on it. If that field
            // were renamed, GetField would return null and GetValue would throw.
            SerialLine.RaiseDataReceived((COMPortHandle)typeof(BarcodeWriter)
                .GetField("ComPort", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(writer));
        }

        private string Today(string suffix)
        {
            // The name is the dashed date plus the suffix, such as the date followed by ".txt" or
            // "_Port22.txt". TrimStart drops a leading byte-order mark so that the text compares
            // the same with or without one.
            return File.ReadAllText(Path.Combine(m_folder, DateTime.Now.ToString("yyyy-MM-dd") + suffix)).TrimStart('\uFEFF');
        }

        [Fact]
        public void AScanReachesListenersAndIsStoredAsCodeAndOperator()
        {
            using (SerialLine line = new SerialLine("COM21"))
            {
                BarcodeWriter writer = new BarcodeWriter(line.PortName) { FileType = "txt", FileLocation = m_folder, Operator = "op1" };
                string scanned = null;
                // The listener receives the raw text with its framing characters still on. The
                // stored record has them stripped, and the operator is added after a comma.
                writer.onScanedContent += output => scanned = output;
                Scan(writer, line, "\u0002ABC123\u0003");
                writer.ClosePort();
                Assert.Equal("\u0002ABC123\u0003", scanned);
                Assert.Equal("ABC123,op1" + Environment.NewLine, Today(".txt"));
            }
        }

        [Fact]
        public void PortInFileNameAndTimeStampInRecord()
        {
            using (SerialLine line = new SerialLine("COM22"))
            {
                BarcodeWriter writer = new BarcodeWriter(22) { FileType = "txt", FileLocation = m_folder, Operator = "op2", PortNumber = "Port22" };
                // With IncludePortInFileName set, the PortNumber text is joined to the date with
                // an underscore.
                writer.IncludePortInFileName = true;
                writer.IncludeTimeStampInFile = true;
                Scan(writer, line, "\u0002XYZ\u0003");
                writer.ClosePort();
                // The record expected here is date and time, a space, a tab, a space, then code
                // and operator. "\r?" accepts either newline style.
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d \t XYZ,op2\r?\n$", Today("_Port22.txt"));
            }
        }

        [Fact]
        public void AnEmptyScanReachesListenersAndIsNotStored()
        {
            using (SerialLine line = new SerialLine("COM23"))
            {
                BarcodeWriter writer = new BarcodeWriter(line.PortName) { FileType = "txt", FileLocation = m_folder };
                string scanned = null;
                writer.onScanedContent += output => scanned = output;
                // An empty scan still reaches listeners, but no file of any kind is created.
                Scan(writer, line, "");
                writer.ClosePort();
                Assert.Equal("", scanned);
                Assert.Empty(Directory.GetFiles(m_folder));
            }
        }

        [Fact]
        public void AScanThatCannotBeStoredIsLoggedBesideTheFiles()
        {
            using (SerialLine line = new SerialLine("COM24"))
            {
                // FileType is unset.
                BarcodeWriter writer = new BarcodeWriter(line.PortName) { FileLocation = m_folder };
                Scan(writer, line, "\u0002A1\u0003");
                writer.ClosePort();
                // With no FileType the scan cannot be stored. Logfile.log in FileLocation is then
                // the only file left. No exception escapes the handler, since the reflective call
                // in Scan would rethrow it.
                Assert.Equal(new[] { Path.Combine(m_folder, "Logfile.log") }, Directory.GetFiles(m_folder));
            }
        }

        [Fact]
        public void AnMdbScanCopiesTheTemplateToTheDaysScanDataFile()
        {
            // Template.mdb must be an Access database; Mono has no OleDb, so the insert fails and
            // is logged, after the day's file has been made from the template.
            File.WriteAllText("Template.mdb", "template");
            using (SerialLine line = new SerialLine("COM25"))
            {
                BarcodeWriter writer = new BarcodeWriter(line.PortName) { FileType = "MDB", FileLocation = m_folder };
                Scan(writer, line, "\u0002A1\u0003");
                writer.ClosePort();
            }
            // The database file is named ScanData_ plus yyyyMMdd plus ".MDB", unlike the dashed
            // date of the text file. Its bytes are a copy of Template.mdb from the working
            // directory.
            Assert.Equal("template", File.ReadAllText(Path.Combine(m_folder, "ScanData_" + DateTime.Now.ToString("yyyyMMdd") + ".MDB")));
            Assert.True(File.Exists(Path.Combine(m_folder, "Logfile.log")));
        }

        [Fact]
        public void WirteTestWritesARecordWithoutTheOperator()
        {
            BarcodeWriter writer = new BarcodeWriter { FileType = "txt", FileLocation = m_folder, Operator = "op" };
            // WirteTest needs no port. It strips the framing and writes the code alone, leaving
            // out the operator even though one is set.
            Assert.True(writer.WirteTest("\u0002T1\u0003"));
            Assert.Equal("T1" + Environment.NewLine, Today(".txt"));

            // A database file takes no text line; Mono has no OleDb, so the row's insert throws.
            File.WriteAllText("Template.mdb", "template");
            writer.FileType = "MDB";
            // On this path the failure reaches the caller as exactly System.Exception. The port
            // path logs it instead. The day's file is still copied from the template first.
            Assert.Throws<Exception>(() => writer.WirteTest("T2"));
            Assert.Equal("template", File.ReadAllText(Path.Combine(m_folder, "ScanData_" + DateTime.Now.ToString("yyyyMMdd") + ".MDB")));
        }

        [Fact]
        public void NoPortIsOpenedForAnEmptyNameOrANumberBelowOneAndClosingTwiceIsHarmless()
        {
            // An empty name and port number 0 open nothing, and ClosePort on either does not
            // throw.
            new BarcodeWriter("").ClosePort();
            new BarcodeWriter(0).ClosePort();
            using (SerialLine line = new SerialLine("COM26"))
            {
                BarcodeWriter writer = new BarcodeWriter(line.PortName);
                writer.ClosePort();
                // Closing an already closed port must not throw.
                writer.ClosePort();
            }
        }
    }
}
