/*
 * Tests the WriteReadFile helpers: WriteFile's append and truncate modes, ReadFile, and WriteLog's
 * time-stamped lines. WriteLog is tested both with an explicit file and with the log chosen from
 * App.config settings. The settings-driven tests share the logs folder and the persisted
 * LogFileIndex, and the last one restores that index in a finally block so later runs start again
 * from file 0.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Calnelia.CommonMethod;
using Xunit;

namespace Calnelia.CommonMethod.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection run one after another, so these tests never touch the
    /// shared config and logs folder at the same time.
    /// </summary>
    [Collection("App.config")]
    public class WriteReadFileTests
    {
        [Fact]
        public void WriteFileAppendsOrTruncatesAndReadFileReadsItBack()
        {
            string file = Path.GetTempFileName();
            WriteReadFile.WriteFile(file, false, "one");
            WriteReadFile.WriteFile(file, true, "two");
            // Each WriteFile call ends its text with a newline, and passing true keeps what the
            // file already holds.
            Assert.Equal("one" + Environment.NewLine + "two" + Environment.NewLine, WriteReadFile.ReadFile(file));

            // Passing false replaces the earlier two lines instead of adding to them.
            WriteReadFile.WriteFile(file, false, "three");
            Assert.Equal("three" + Environment.NewLine, WriteReadFile.ReadFile(file));
            File.Delete(file);
        }

        [Fact]
        public void ReadFileOfAMissingFileThrows()
        {
            Exception ex = Assert.Throws<Exception>(() => WriteReadFile.ReadFile(Path.Combine(Path.GetTempPath(), "no-such-file.txt")));
            Assert.Contains("no-such-file.txt", ex.Message);
        }

        [Fact]
        public void WriteLogPrefixesEachLineWithTheTime()
        {
            string file = Path.GetTempFileName();
            WriteReadFile.WriteLog(file, "started");
            WriteReadFile.WriteLog(file, "stopped");
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            // Only the first line can start with a byte order mark, so only it is trimmed before
            // matching.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d : started$", lines[0].TrimStart('\uFEFF'));
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d : stopped$", lines[1]);
            File.Delete(file);
        }

        [Fact]
        public void WriteLogWithoutAFileWritesTheLogChosenByAppConfig()
        {
            // App.config: LogFilePath "logs", LogFile "LogFile", LogFileIndex 0.
            Directory.CreateDirectory("logs");
            // Removing the old log means the file read back holds only output from this run.
            File.Delete(Path.Combine("logs", "LogFile-0.txt"));
            WriteReadFile.WriteLog("from the settings");
            Assert.EndsWith(" : from the settings" + Environment.NewLine, File.ReadAllText(Path.Combine("logs", "LogFile-0.txt")));
        }

        [Fact]
        public void WriteLogMovesToTheNextFileOnceTheCurrentOneIsFull()
        {
            // Mono's MONO_IOMAP maps the backslash only in files that are opened: FileInfo, which
            // measures the current log, takes "logs\LogFile-0.txt" as one name, so the full log is
            // made under that name.
            Directory.CreateDirectory("logs");
            // Makes a 2,000,000-byte current log; the test expects this size to count as full.
            Process.Start(new ProcessStartInfo("truncate", @"-s 2000000 'logs\LogFile-0.txt'") { UseShellExecute = false }).WaitForExit();
            // The anchored pattern below allows exactly one line, so any earlier second log has to
            // go.
            File.Delete(Path.Combine("logs", "LogFile-1.txt"));
            try
            {
                WriteReadFile.WriteLog("next file");
                // The switch to the next file is written back to the exe configuration, not just
                // held in memory.
                Assert.Equal("1", ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["LogFileIndex"].Value);
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d : next file\r?\n$", File.ReadAllText(Path.Combine("logs", "LogFile-1.txt")));
            }
            finally
            {
                // Deletes the file under the same backslash name it was made with, then resets the
                // index for other tests.
                File.Delete(@"logs\LogFile-0.txt");
                PublicMetheds.SetConfiguration("LogFileIndex", "0");
            }
        }
    }
}
