/*
 * Static helpers that write, append and read text with Encoding.Default, plus a timestamped log
 * writer that rotates among numbered files. Both WriteLog overloads that take only content ask
 * GetLogFileName for the current path. GetLogFileName reads LogFilePath, LogFile and LogFileIndex
 * from appSettings and moves to the next file once the current one reaches 2,000,000 bytes. It
 * records the new index through PublicMetheds.SetConfiguration and in the counter file, then
 * deletes the target file.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using System.IO;

namespace Calnelia.CommonMethod
{
    public static class WriteReadFile
    {
        /// <summary>
        /// When append is false the file is created or truncated, and WriteLine adds a newline
        /// after content. Only IOException is rewrapped; others, such as
        /// UnauthorizedAccessException, keep their own type.
        /// </summary>
        public static bool WriteFile(string fileName, bool append, string content)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(fileName, append, System.Text.Encoding.Default))
                {
                    sw.WriteLine(content);
                }
                return true;
            }
            catch (IOException ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public static bool WriteLog(string content)
        {
            try
            {
                string fileName = GetLogFileName(false);		//file write into
                return WriteLog(fileName, content);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// forceCreateNewFile takes effect only while LogFileIndex is negative. With a non-negative
        /// index, the size rule alone decides rotation.
        /// </summary>
        public static bool WriteLog(string content, bool forceCreateNewFile)
        {
            try
            {
                string fileName = GetLogFileName(forceCreateNewFile);		//file write into
                return WriteLog(fileName, content);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public static bool WriteLog(string fileName, string content)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(fileName, true, System.Text.Encoding.Default))
                {
                    // Each entry is the local time in yyyy-MM-dd HH:mm:ss form, then " : ", then
                    // content, appended to the named file.
                    sw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : " + content);
                }
                return true;
            }
            catch (IOException ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public static string ReadFile(string fileName)
        {
            try
            {
                // The whole file comes back as one string, including any trailing newline that
                // WriteFile wrote.
                StreamReader sr = new StreamReader(fileName, System.Text.Encoding.Default);
                string result = sr.ReadToEnd();
                sr.Close();
                return result;
            }
            catch (IOException ex)
            {
                throw new Exception(ex.Message);
            }
        }

        #region Private Method
        /// <summary>
        /// Log files are named LogFilePath\LogFile-N.txt with N from 0 to 16; once N is 16 or more
        /// the next step wraps to 0. The current N lives either in the LogFileIndex setting or,
        /// when that is negative, in LogFileFilenum.txt.
        /// </summary>
        private static string GetLogFileName(bool newFile)
        {
            try
            {
                string logFilePath = ConfigurationManager.AppSettings["LogFilePath"];
                string logFile = ConfigurationManager.AppSettings["LogFile"];
                string confFile = logFilePath + "\\" + logFile + "Filenum.txt";
                // A missing LogFileIndex converts to 0 and so takes the first branch; a value
                // outside the Int16 range throws.
                int logIndex = Convert.ToInt16(ConfigurationManager.AppSettings["LogFileIndex"]);
                if (logIndex > -1)
                {
                    FileInfo oldlog = new FileInfo(logFilePath + "\\" + logFile + "-" + logIndex + ".txt");
                    // Worked example: at index 5, with LogFile-5.txt at 2,100,000 bytes, the index
                    // moves to 6. The code saves 6 to the setting and the counter file, deletes
                    // LogFile-6.txt and returns its path. From 16 the same step gives 0.
                    if (oldlog.Exists && oldlog.Length >= 2000000)
                    {
                        if (logIndex >= 16)
                        {
                            logIndex = 0;
                        }
                        else
                        {
                            logIndex++;
                        }
                        // Saved to the config file, so the next call reads the new index.
                        PublicMetheds.SetConfiguration("LogFileIndex", logIndex.ToString());
                        //open new file
                        WriteFile(confFile, false, logIndex.ToString());
                        // The file being moved to is deleted so that the reused name starts empty
                        // instead of appending to its old entries.
                        string deleteFile = logFilePath + "\\" + logFile + "-" + logIndex + ".txt";
                        System.IO.File.Delete(deleteFile);
                    }
                    return logFilePath + "\\" + logFile + "-" + logIndex + ".txt";
                }
                else
                {
                    if (System.IO.File.Exists(confFile))
                    {
                        // The counter file holds the index plus the newline that WriteFile adds,
                        // and the Int16 parse accepts that trailing whitespace.
                        logIndex = Convert.ToInt16(ReadFile(confFile));
                    }
                    else
                    {
                        // First run: the counter, and so logIndex, starts at 0.
                        WriteFile(confFile, false, "0");
                        logIndex = 0;
                    }
                    if (newFile)
                    {
                        if (logIndex >= 16)
                        {
                            logIndex = 0;
                        }
                        else
                        {
                            logIndex++;
                        }
                        // Because the setting becomes non-negative, later calls take the first
                        // branch and no longer consult the counter file.
                        PublicMetheds.SetConfiguration("LogFileIndex", logIndex.ToString());
                        //open new file
                        WriteFile(confFile, false, logIndex.ToString());
                        string deleteFile = logFilePath + "\\" + logFile + "-" + logIndex + ".txt";
                        System.IO.File.Delete(deleteFile);
                    }
                    else
                    {
                        FileInfo oldlog = new FileInfo(logFilePath + "\\" + logFile + "-" + logIndex + ".txt");
                        if (oldlog.Exists && oldlog.Length >= 2000000)
                        {
                            if (logIndex >= 16)
                            {
                                logIndex = 0;
                            }
                            else
                            {
                                logIndex++;
                            }
                            PublicMetheds.SetConfiguration("LogFileIndex", logIndex.ToString());
                            //open new file
                            WriteFile(confFile, false, logIndex.ToString());
                            string deleteFile = logFilePath + "\\" + logFile + "-" + logIndex + ".txt";
                            System.IO.File.Delete(deleteFile);
                        }
                    }
                    return logFilePath + "\\" + logFile + "-" + logIndex + ".txt";
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        #endregion
    }
}
