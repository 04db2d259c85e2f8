/*
 * Wraps one SerialPort opened at 9600 baud, 8 data bits, no parity and one stop bit, with RTS and
 * DTR raised. Commands go out either raw or framed by GetCompleteCommand with an optional
 * one-character checksum. Replies are read by polling the input buffer or, once
 * InvokeDataReceivedEvent has attached OutputReceivedData, are pushed to onDataReceived
 * subscribers. Every public method rethrows failures as a plain Exception that carries only the
 * original message.
 */
using System;
using System.IO.Ports;
using System.Text;

namespace Calnelia.CommonMethod
{
    public class COMPortHandle
    {
        #region Field
        private SerialPort m_serialCOM;
        #endregion

        #region Event
        //Define a delegate.
        public delegate void DataReceivedEventHandler(string output);

        //Define an event based on that delegate.
        public event DataReceivedEventHandler onDataReceived;
        #endregion

        #region Constructors
        /// <summary>
        /// The number becomes the port name, e.g. 3 gives "COM3". The port is open once
        /// construction succeeds, and a missing or busy port surfaces as a plain Exception.
        /// </summary>
        public COMPortHandle(int ComPort)
        {
            try
            {
                m_serialCOM = new SerialPort("COM" + ComPort, 9600, Parity.None, 8, StopBits.One);
                m_serialCOM.RtsEnable = true;
                m_serialCOM.DtrEnable = true;
                m_serialCOM.Open();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public COMPortHandle(string ComPort)
        {
            try
            {
                m_serialCOM = new SerialPort(ComPort, 9600, Parity.None, 8, StopBits.One);
                m_serialCOM.RtsEnable = true;
                m_serialCOM.DtrEnable = true;
                m_serialCOM.Open();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region Methods

        #region Public Method
        /// <summary>
        /// 開啟COM Port
        /// </summary>
        public bool OpenCOMPort(int COMPort)
        {
            // Closes the current port and opens the same port object on the new one, so the
            // handler added by InvokeDataReceivedEvent stays.
            try
            {
                m_serialCOM.Close();
                // SerialPort refuses a new PortName while the port is open, which is why Close
                // runs first.
                m_serialCOM.PortName = "COM" + COMPort;
                m_serialCOM.RtsEnable = true;
                m_serialCOM.DtrEnable = true;
                m_serialCOM.Open();
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 關閉COM Port
        /// </summary>
        /// <returns></returns>
        public bool CloseCOMPort()
        {
            try
            {
                // m_serialCOM is not recreated here, so any call on this handle after CloseCOMPort
                // works on the disposed port object.
                m_serialCOM.Close();
                m_serialCOM.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 設定Invoke Data Received Event
        /// </summary>
        /// <returns></returns>
        public bool InvokeDataReceivedEvent()
        {
            try
            {
                // Each call adds another subscription, so two calls make every DataReceived event
                // run OutputReceivedData twice. SerialPort raises that event on its own thread,
                // not the caller's.
                m_serialCOM.DataReceived += new SerialDataReceivedEventHandler(OutputReceivedData);
                m_serialCOM.RtsEnable = true;
                m_serialCOM.DtrEnable = true;
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 讀取外部設備回傳資料
        /// </summary>
        /// <returns></returns>
        public string ReadData()
        {
            try
            {
                ASCIIEncoding AE = new ASCIIEncoding();
                // Only the bytes buffered at this moment are read, so the result can be partial,
                // or empty if nothing has arrived. Bytes above 127 decode to '?'.
                int byteCount = m_serialCOM.BytesToRead;
                byte[] readByte = new byte[byteCount];
                this.m_serialCOM.Read(readByte, 0, byteCount);
                return AE.GetString(readByte);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 讀取外部設備回傳資料
        /// </summary>
        /// <returns></returns>
        public string ReadFullData()
        {
            try
            {
                ASCIIEncoding AE = new ASCIIEncoding();
                string readString = string.Empty;
                int byteCount = m_serialCOM.BytesToRead;
                // Keeps draining until the buffer stays empty across a 20 ms pause, so a reply
                // that arrives in bursts ends up in one string. For example, 10 bytes followed by
                // 6 more during the pause give 16 characters.
                while (byteCount > 0)
                {
                    byte[] readByte = new byte[byteCount];
                    m_serialCOM.Read(readByte, 0, byteCount);
                    readString = readString + AE.GetString(readByte);
                    System.Threading.Thread.Sleep(20);
                    byteCount = m_serialCOM.BytesToRead;
                }
                // Anything that arrives after the last empty check is discarded, so the next read
                // starts from an empty buffer.
                m_serialCOM.DiscardInBuffer();
                return readString;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// 讀取外部設備回傳資料
        /// </summary>
        /// <returns></returns>
        public string ReadExistingData()
        {
            try
            {
                // The 50 ms wait lets more of a reply arrive. ReadExisting then decodes with the
                // port's Encoding property rather than with a new ASCIIEncoding.
                System.Threading.Thread.Sleep(50);
                return m_serialCOM.ReadExisting();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
	
        /// <summary>
        /// 傳送數據給串口
        /// </summary>
        /// <param name="command"></param>
        /// <param name="NeedChechSum"></param>
        /// <param name="ReturnError"></param>
        /// <returns></returns>
        public bool WriteData(string command, bool NeedChechSum, out string ReturnError)
        {
            try
            {
                // ReturnError gets whatever ReadData finds right after the write, which is empty
                // if the device has not answered yet. The method returns true or throws, never
                // false.
                m_serialCOM.Write(GetCompleteCommand(command, NeedChechSum));
                ReturnError = this.ReadData();
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 傳送數據給串口
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public bool WriteData(string command)
        {
            try
            {
                m_serialCOM.Write(command);
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region Private Method
        /// <summary>
        /// 獲取正確的Command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="CheckSum"></param>
        /// <returns></returns>
        private string GetCompleteCommand(string command, bool CheckSum)
        {
            try
            {
                string fullCommand = string.Empty;
                // The frame is the character with code 1, the command, the checksum character when
                // asked for, then the character with code 4. For example, "AB" with a checksum
                // becomes code 1, "AB", '#', code 4.
                if (CheckSum)
                {
                    fullCommand = Convert.ToChar(1) + command + GetCheckSum(command) + Convert.ToChar(4);
                }
                else
                {
                    fullCommand = Convert.ToChar(1) + command + Convert.ToChar(4);
                }
                return fullCommand;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 獲取Check sum
        /// </summary>
        /// <param name="strBuf"></param>
        /// <returns></returns>
        private char GetCheckSum(string strBuf)
        {
            try
            {
                long nCheckSum;
                ASCIIEncoding AE = new ASCIIEncoding();
                nCheckSum = 0;
                // Each character's ASCII code is added and only the low 7 bits are kept after
                // every step, with non-ASCII characters counting as '?' (63). For "AB" the sum is
                // 65, then (65+66)&127 = 3.
                for (int i = 0; i < strBuf.Length; i++)
                {
                    nCheckSum = (nCheckSum + (AE.GetBytes(strBuf.Substring(i, 1))[0])) & 127;
                }
                // A sum from 0 to 32 is raised by 32, so the result lies in 32..127. "AB" gives
                // 3+32 = 35, which is '#', and an empty command gives 32, a space.
                if (nCheckSum <= 32) nCheckSum = nCheckSum + 32;
                return Convert.ToChar(nCheckSum);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 消息回傳
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OutputReceivedData(object sender, SerialDataReceivedEventArgs e)
        {
            // Drains the reply with ReadFullData and hands the text to onDataReceived subscribers
            // on SerialPort's event thread.
            onDataReceived(this.ReadFullData());
        }
        #endregion

        #endregion
    }
}
