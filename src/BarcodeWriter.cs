/*
 * Turns text received through a COMPortHandle into records, either appending lines to a dated text
 * file or inserting rows into an Access database file. A constructor given a port wires
 * ComPort_onDataReceived to the port's event, and each received value is forwarded to
 * onScanedContent subscribers before being stored. FileType, FileLocation, Operator and the two
 * include flags are read on every record, so they should be set before the first value is handled.
 * WirteTest writes through the same file-name logic without needing a port, and ClosePort releases
 * it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Calnelia.CommonMethod
{
    public class BarcodeWriter
    {
        /// <summary>
        /// Jet OLE DB connection string; {0} is filled with the database file's path.
        /// </summary>
        private const string m_connString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};";
        public delegate void ReturnBarcode(string output);
        public event ReturnBarcode onScanedContent;

        /// <summary>
        /// Used only in text file names; neither constructor sets it from its port argument.
        /// </summary>
        public string PortNumber = "Port1"; 
        public string Operator=string.Empty;
        private COMPortHandle ComPort;
         
        private bool isIncludePortInfileName = false;
        private bool isIncludeTimeStamp = false;

        private string m_fileType;
        private string m_fileLocation;
         
        public BarcodeWriter() 
        {
        }

        /// <summary>
        /// An empty string leaves ComPort null, so no data is ever received; rethrowing keeps only
        /// the original message.
        /// </summary>
        public BarcodeWriter(string port)
        {
            try
            {
                if (port.Length > 0)
                {
                    ComPort = new COMPortHandle(port);
                    ComPort.onDataReceived += new COMPortHandle.DataReceivedEventHandler(ComPort_onDataReceived);
                    ComPort.InvokeDataReceivedEvent();
                }
            }
            catch (Exception ex)
            { 
                throw new Exception(ex.Message);
            }             
        }

        /// <summary>
        /// Zero or a negative number leaves the instance without a port, like the empty-string
        /// constructor.
        /// </summary>
        public BarcodeWriter(int port)
        {
            try
            {
                if (port > 0 )
                {
                    ComPort = new COMPortHandle(port);
                    ComPort.onDataReceived += new COMPortHandle.DataReceivedEventHandler(ComPort_onDataReceived);
                    ComPort.InvokeDataReceivedEvent();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }             
        }

        /// <summary>
        /// Runs for each received value and never throws: any error, including a null FileType, is
        /// appended to Logfile.log inside FileLocation.
        /// </summary>
        void ComPort_onDataReceived(string output)
        {
            try
            {
                // Subscribers are notified before the empty check, so they also see empty values,
                // which are then not stored.
                if (onScanedContent != null)
                    onScanedContent(output);
                if (output.Length == 0) return;

                string filename = GetFileName();
                string recordValue;
                if (FileType.ToUpper().Equals("MDB"))
                {
                    WriteDataIntoMDB(filename, PublicMetheds.StripSTXETX(output));
                    return;
                }

                // With Operator "op1" and value "ABC" this gives the timestamp, a space, a tab, a
                // space, then "ABC,op1"; without the timestamp it is just "ABC,op1".
                if (IncludeTimeStampInFile)
                    recordValue = string.Format("{0} {1} {2},{3}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), '\t', PublicMetheds.StripSTXETX(output), Operator);
                else
                    recordValue = string.Format("{0},{1}", PublicMetheds.StripSTXETX(output), Operator);

                WriteReadFile.WriteFile(filename, true, recordValue);
            }
            catch(Exception ex) 
            {
                WriteReadFile.WriteLog(string.Format("{0}\\Logfile.log", FileLocation), ex.Message);
            }
        }

        /// <summary>
        /// Clearing the field makes a second call do nothing.
        /// </summary>
        public void ClosePort()
        {
            if (ComPort != null)
            {
                ComPort.CloseCOMPort();
                ComPort = null;
            }
        }

        /// <summary>
        /// For a text type the name changes daily: FileLocation "C:\Scans", FileType "txt" and the
        /// port flag on give "C:\Scans\" + today's yyyy-MM-dd + "_Port1.txt".
        /// </summary>
        private string GetFileName()
        {
            if (FileType.ToUpper().Equals("MDB")) return CreateMdbFile();

            string filename=string.Empty;
            if (isIncludePortInfileName)
                filename = DateTime.Now.ToString("yyyy-MM-dd") + "_" + PortNumber;
            else
                filename = DateTime.Now.ToString("yyyy-MM-dd");

            return string.Format("{0}\\{1}.{2}", FileLocation, filename, FileType); 
        }  
 
        public bool IncludePortInFileName
        {
            set { isIncludePortInfileName = value; }
            get  {return isIncludePortInfileName;  }
        }
        public bool IncludeTimeStampInFile
        {
            set {     isIncludeTimeStamp = value; }
            get { return isIncludeTimeStamp;  }
        }
        public string FileType
        {
            set { m_fileType = value;  }
            get { return m_fileType;}
        }
        public string FileLocation
        {
            set {  m_fileLocation=value;  }
            get { return m_fileLocation;}
        }

        /// <summary>
        /// Writes one record like a scan but without the operator in a text file (a database row
        /// has its operator column); errors reach the caller with only their message.
        /// </summary>
        public bool WirteTest(string output)
        {
            try
            {
                string filename = GetFileName();
                // The database file takes a row, as a scan does, never a text line.
                if (FileType.ToUpper().Equals("MDB"))
                    return WriteDataIntoMDB(filename, PublicMetheds.StripSTXETX(output));
                string recordValue ;
                if (IncludeTimeStampInFile)
                    recordValue = string.Format("{0} {1} {2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), '\t', PublicMetheds.StripSTXETX(output));
                else
                    recordValue = string.Format("{0}", PublicMetheds.StripSTXETX(output)); 
               return WriteReadFile.WriteFile(filename, true, recordValue);
            }
            catch(Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Reuses the first ScanData_ file of eight characters found in FileLocation, whatever its
        /// date, and only when none exists copies Template.mdb from the current directory and adds
        /// the table.
        /// </summary>
        private string CreateMdbFile()
        {
            string filename = string.Format("{0}\\ScanData_{1}.{2}", FileLocation,DateTime.Now.ToString("yyyyMMdd"), FileType);

            string[] files = Directory.GetFiles(FileLocation, "ScanData_????????.mdb");
            if (files.Length > 0) return files[0];

            File.Copy(string.Format("{0}\\Template.mdb",Directory.GetCurrentDirectory())  ,filename);
            CreateTable(filename);
            return filename;
        }

        /// <summary>
        /// Any error while creating the table is ignored, so the copied file is returned either
        /// way.
        /// </summary>
        private void CreateTable(string filename)
        {
            try
            {
                DBConnection db = new DBConnection();
                db.ConnectionString = string.Format(m_connString, filename);
                db.ConnectionType = "OLEDB";
                string cmdString = "CREATE TABLE scan_data(barcode varchar(50),timestamp varchar(20),operator varchar(30))";
                db.ExecuteSql(cmdString);
                db = null;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Each row stores the value, the current local time as text and Operator; a failure is
        /// rethrown with only its message.
        /// </summary>
        private bool WriteDataIntoMDB(string filename,string barcode)
        { 
            try
            {
                DBConnection db = new DBConnection();
                db.ConnectionString = string.Format(m_connString, filename);
                db.ConnectionType = "OLEDB";
                string cmdString = "insert into [Scan_Data](Barcode,[Timestamp],Operator) values('{0}','{1}','{2}')"; 
                db.ExecuteSql(string.Format(cmdString, EscapeSql(barcode), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), EscapeSql(Operator)));
                db = null;
                return true;
            }
            catch(Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal: a'b becomes
        /// a''b; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
