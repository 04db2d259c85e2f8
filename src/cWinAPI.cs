/*
 * Wraps user32 calls that find windows and pass text between processes. A window is found either
 * by process name, as the first matching process's main window, or by title; child windows are
 * found by class name. Text goes out as WM_COPYDATA to a whole window or as WM_SETTEXT to a given
 * handle, and GetMessage reads the text back out of a received WM_COPYDATA. Most methods pass
 * handles as int.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;


namespace Calnelia.CommonMethod
{
    public class cWinAPI
    {
        private const int WM_COPYDATA = 0x4A;  //消息定义
        private const int WM_SETTEXT = 0x000C ;
        private const int WM_GETTEXT = 0x000D;

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage (int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);
        
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("User32.dll", EntryPoint = "FindWindowEx")]
        private static extern int FindWindowEx(int hwndParent, int hwndChild, string lpszClass, string lpszWindow);

        [DllImport("User32.dll", EntryPoint = "SetWindowText")]
        public static extern bool SetWindowText(int hwnd, string text);

        [DllImport("User32.dll", EntryPoint = "FindWindowEx")]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass,
           string lpszWindows);

        [DllImport("User32.dll", EntryPoint = "GetWindow")]
        private static extern IntPtr GetWindow(IntPtr hwnd, int wType);

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, System.Text.StringBuilder lParam);

        /// <summary>
        /// 查找窗口-通过进程
        /// </summary>
        /// <param name="windowName"></param>
        /// <returns></returns>
        private static int FindWindow(string windowName)
        {
            // Only the first process with that name counts, because the loop returns on its first
            // pass; 0 means no such process. A process with no main window gives a zero handle,
            // which callers also read as not found.
            Process[] p = Process.GetProcessesByName(windowName);
            foreach (Process pk in p)
            {
                IntPtr ip = pk.MainWindowHandle;
                return ip.ToInt32();
            }
            return 0;
        }

        /// <summary>
        /// 查找窗口-通过窗口名称
        /// </summary>
        /// <param name="formName"></param>
        /// <returns></returns>
        public static int FindWindowEx(string formName)
        {
            // Matches on window title only, since the class name is null; returns 0 when no window
            // has that title.
            return FindWindow(null, formName).ToInt32();
        }

        /// <summary>
        /// 从父窗口查找子窗口
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="childName"></param>
        /// <returns></returns>
        public static int FindChildWindow(int parent, string childName)
        {
            // childName is passed as the class name, not the title, and the search starts from the
            // first child because the after-handle is zero.
            return FindWindowEx(parent, IntPtr.Zero.ToInt32(), childName, null);
        }
        
        /// <summary>
        /// 发送数据到窗口-通过进程名称
        /// </summary>
        /// <param name="formName"></param>
        /// <param name="data"></param>
        public static void SendMessageToForm(string formName, string data)
        {
            // A zero handle, from a missing process, skips the send silently.
            int hWnd = FindWindow(formName);
            if (hWnd != 0)
            {
                Byte[] sendBytes = System.Text.Encoding.Default.GetBytes(data);
                int sndBytesLen = sendBytes.Length;
                COPYDATASTRUCT cds;   //声明结构
                cds.dwData = (IntPtr)100;    //可以是任意值             
                cds.lpData = data;
                // cbData counts the data's bytes in the system default encoding plus one, e.g.
                // "abc" gives 3 + 1 = 4.
                cds.cbData = sndBytesLen + 1;
                SendMessage(hWnd, WM_COPYDATA, 0, ref cds);
            }
        }

        /// <summary>
        /// 发送数据到窗口-通过窗口句柄
        /// </summary>
        /// <param name="formHandle"></param>
        /// <param name="data"></param>
        public static void SendMessageToForm(int formHandle, string data)
        {
            // Only positive handles are sent to; zero or negative values do nothing.
            if (formHandle > 0)
            {
                Byte[] sendBytes = System.Text.Encoding.Default.GetBytes(data);
                int sndBytesLen = sendBytes.Length;
                COPYDATASTRUCT cds;   //声明结构
                cds.dwData = (IntPtr)100;    //可以是任意值             
                cds.lpData = data;
                cds.cbData = sndBytesLen + 1;
                SendMessage(formHandle, WM_COPYDATA, 0, ref cds);
            }
        }

        public static void SendTextToWindow(IntPtr hwnd, string data)
        {
            // WM_SETTEXT replaces the target window's text with data; the result of SendMessage is
            // discarded.
            SendMessage(hwnd, WM_SETTEXT, IntPtr.Zero ,new System.Text.StringBuilder (data));
        }
        /// <summary>
        /// 截取通讯过来的数据
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public static string GetMessage(ref Message m)
        {
            // Meant to be called from a form's WndProc. Any message other than WM_COPYDATA gives
            // an empty string, and the struct is read from lParam.
            if (m.Msg==WM_COPYDATA)
            {
                COPYDATASTRUCT cds = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));
                return cds.lpData;
            }
            return String.Empty;
        }
    }

}
