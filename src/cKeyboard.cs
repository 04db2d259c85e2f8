using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Calnelia.CommonMethod
{
    /// <summary>
    /// Declarations for SendInput keyboard and mouse simulation, plus a one-key demo.
    /// </summary>
    public class cKeyboard
    {
        /// <summary>
        /// 虚拟键 Used in the SendInput method.
        /// Value    |    Meaning
        /// KEYEVENTF_EXTENDEDKEY    |    0x00000001    |    If specified, the scan code was preceded by a prefix byte having the value 0xE0 (224).
        /// KEYEVENTF_KEYUP    |    0x00000002    |    If specified, the key is being released. If not specified, the key is being pressed.
        /// KEYEVENTF_UNICODE    |    0x00000004    |    If specified, wScan identifies a Unicode character which is to be sent to the foreground application.
        /// KEYEVENTF_SCANCODE    |    0x00000008    |    If specified, wScan identifies the scan code.
        /// </summary>
        private const int KEYEVENTF_EXTENDEDKEY = 0x1;
        /// <summary>
        /// Without KEYUP a key is reported as pressed; the release needs its own INPUT.
        /// </summary>
        private const int KEYEVENTF_KEYUP = 0x2;
        private const int KEYEVENTF_KEYDOWN = 0x0;

        public enum VK : ushort//虚拟键
        {
            SHIFT = 0x10,
            CONTROL = 0x11,
            MENU = 0x12,
            ESCAPE = 0x1B,
            BACK = 0x08,
            TAB = 0x09,
            RETURN = 0x0D,
            PRIOR = 0x21,
            NEXT = 0x22,
            END = 0x23,
            HOME = 0x24,
            LEFT = 0x25,
            UP = 0x26,
            RIGHT = 0x27,
            DOWN = 0x28,
            SELECT = 0x29,
            PRINT = 0x2A,
            EXECUTE = 0x2B,
            SNAPSHOT = 0x2C,
            INSERT = 0x2D,
            DELETE = 0x2E,
            HELP = 0x2F,

            NUMPAD0 = 0x60,
            NUMPAD1 = 0x61,
            NUMPAD2 = 0x62,
            NUMPAD3 = 0x63,
            NUMPAD4 = 0x64,
            NUMPAD5 = 0x65,
            NUMPAD6 = 0x66,
            NUMPAD7 = 0x67,
            NUMPAD8 = 0x68,
            NUMPAD9 = 0x69,
            MULTIPLY = 0x6A,
            ADD = 0x6B,
            SEPARATOR = 0x6C,
            SUBTRACT = 0x6D,
            DECIMAL = 0x6E,
            DIVIDE = 0x6F,
            F1 = 0x70,
            F2 = 0x71,
            F3 = 0x72,
            F4 = 0x73,
            F5 = 0x74,
            F6 = 0x75,
            F7 = 0x76,
            F8 = 0x77,
            F9 = 0x78,
            F10 = 0x79,
            F11 = 0x7A,
            F12 = 0x7B,
            
            OEM_1 = 0xBA,   // ';:' for US
            OEM_PLUS = 0xBB,   // '+' any country
            OEM_COMMA = 0xBC,   // ',' any country
            OEM_MINUS = 0xBD,   // '-' any country
            OEM_PERIOD = 0xBE,   // '.' any country
            OEM_2 = 0xBF,   // '/?' for US
            OEM_3 = 0xC0,   // '`~' for US
            MEDIA_NEXT_TRACK = 0xB0,  // Windows 2000/XP: Select next track in media player
            MEDIA_PREV_TRACK = 0xB1,  // Windows 2000/XP: Select previous track in media player
            MEDIA_STOP = 0xB2,  // Windows 2000/XP: Stop media player
            MEDIA_PLAY_PAUSE = 0xB3,  // Windows 2000/XP: Play/pause media player
            LWIN = 0x5B,  // Left Windows key (Microsoft? Natural? keyboard)
            RWIN = 0x5C,  // Right Windows key (Natural keyboard)
        }

        /// <summary>
        /// Letter virtual keys match the uppercase letter codes, 'A' is 0x41.
        /// </summary>
        private const int KEY_A = 0x41;
        private const int KEY_B = 0x42;
        private const int KEY_C = 0x43;
        private const int KEY_D = 0x44;
        private const int KEY_E = 0x45;
        private const int KEY_F = 0x46;
        private const int KEY_G = 0x47;
        private const int KEY_H = 0x48;
        private const int KEY_I = 0x49;
        private const int KEY_J = 0x4A;
        private const int KEY_K = 0x4B;
        private const int KEY_L = 0x4C;
        private const int KEY_M = 0x4D;
        private const int KEY_N = 0x4E;
        private const int KEY_O = 0x4F;
        private const int KEY_P = 0x50;
        private const int KEY_Q = 0x51;
        private const int KEY_R = 0x52;
        private const int KEY_S = 0x53;
        private const int KEY_T = 0x54;
        private const int KEY_U = 0x55;
        private const int KEY_V = 0x56;
        private const int KEY_W = 0x57;
        private const int KEY_X = 0x58;
        private const int KEY_Y = 0x59;
        private const int KEY_Z = 0x5A;

        /// <summary>
        /// Digit keys on the main row match the character codes '0' to '9'.
        /// </summary>
        private const int KEY_0 = 0x30;
        private const int KEY_1 = 0x31;
        private const int KEY_2 = 0x32;
        private const int KEY_3 = 0x33;
        private const int KEY_4 = 0x34;
        private const int KEY_5 = 0x35;
        private const int KEY_6 = 0x36;
        private const int KEY_7 = 0x37;
        private const int KEY_8 = 0x38;
        private const int KEY_9 = 0x39;

        private const int VK_SHIFT = 0x10;
        private const int VK_SPACE = 0x20;

        private const int VK_TAB = 0x9;

        private const int VK_CapsLock = 0x14;
        private const int VK_NUMPAD0 = 0x60;
        private const int VK_NUMPAD1 = 0x61;
        private const int VK_NUMPAD2 = 0x62;
        private const int VK_NUMPAD3 = 0x63;
        private const int VK_NUMPAD4 = 0x64;
        private const int VK_NUMPAD5 = 0x65;
        private const int VK_NUMPAD6 = 0x66;
        private const int VK_NUMPAD7 = 0x67;
        private const int VK_NUMPAD8 = 0x68;
        private const int VK_NUMPAD9 = 0x69;

        private const int VK_RETURN = 0x0D;
        private const int VK_OEM_PLUS = 0xBB;
        private const int VK_OEM_1 = 0xBA;
        private const int VK_OEM_COMMA = 0xBC;
        private const int VK_OEM_MINUS = 0xBD;
        private const int VK_OEM_PERIOD = 0xBE;
        private const int VK_OEM_2 = 0xBF;
        private const int VK_OEM_3 = 0xC0;
        private const int VK_OEM_4 = 0xDB;
        private const int VK_OEM_5 = 0xDC;
        private const int VK_OEM_6 = 0xDD;
        private const int VK_OEM_7 = 0xDE;

        /// <summary>
        /// 以下是鼠标事件 Value    |    Meaning
        ///"MOUSEEVENTF_ABSOLUTE ","32768","The dx and dy parameters contain normalized absolute coordinates. If not set, those parameters contain relative data: the change in position since the last reported position. This flag can be set, or not set.Otherwise, coordinates for absolute movement are mapped to the entire desktop.Absolute mouse motion will be mapped to the virtual desktop if VIRTUALDESK is also set"
        ///,"MOUSEEVENTF_HWHEEL","4096","Windows 2000/XP:  The wheel has been moved horizontally. The amount of movement is specified in mouseData. Windows Me/98:  This value is not supported."
        ///,"MOUSEEVENTF_MOVE ","1","Movement occurred."
        ///,"MOUSEEVENTF_MOVE_NOCOALESCE","8192","Windows 2000/XP:  Specifies that the system should not coalesce WM_MOUSEMOVE messages if an input event supplementary to the WM_MOUSEMOVE results in an unprocessed WM_MOUSEMOVE message being skipped when the existing WM_MOUSEMOVE is replaced by a newly generated one. This flag is used for the Microsoft DirectX? API.  Windows Me/98:  This value is not supported."
        ///,"MOUSEEVENTF_LEFTDOWN","2","The left button is down."
        ///,"MOUSEEVENTF_LEFTUP","4","The left button is up."
        ///,"MOUSEEVENTF_MIDDLEDOWN ","32","The middle button is down."
        ///,"MOUSEEVENTF_MIDDLEUP ","64","The middle button is up."
        ///,"MOUSEEVENTF_RIGHTDOWN ","8","The right button is down."
        ///,"MOUSEEVENTF_RIGHTUP","16","The right button is up."
        ///,"MOUSEEVENTF_WHEEL","2048","The wheel has been moved, if the mouse has a wheel. The amount of movement is specified in mouseData."
        ///,"MOUSEEVENTF_XDOWN","128","Windows 2000/XP:  An X button was pressed."
        ///,"MOUSEEVENTF_XUP","256","Windows 2000/XP:  An X button was released."
        /// </summary>
        private const int MouseEvent_Absolute = 0x8000;
        private const int MouseEvent_Hwheel = 0x1000;
        private const int MouseEvent_Move = 0x0001;
        private const int MouseEvent_Move_noCoalesce = 0x2000;
        private const int MouseEvent_LeftDown = 0x0002;
        private const int MouseEvent_LeftUp = 0x0004;
        private const int MouseEvent_MiddleDown = 0x0020;
        private const int MouseEvent_MiddleUp = 0x0040;
        private const int MouseEvent_RightDown = 0x0008;
        private const int MouseEvent_RightUp = 0x0010;
        private const int MouseEvent_Wheel = 0x0800;
        private const int MouseEvent_XUp = 0x0100;
        private const int MouseEvent_XDown = 0x0080;

        /// <summary>
        /// 键盘事件下的ASCII码值
        /// </summary>
        private const short VK_H = 0x48, VK_E = 0x45, VK_L = 0x4C, VK_O = 0x4F, VK_F = 0x6E;

        /// <summary>
        /// 模拟键盘所需参数INPUT结构数组
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct INPUT
        {
            /// <summary>
            /// The union follows type at the pointer's alignment, offset 4 in a 32-bit process and 8
            /// in a 64-bit one, as in the native layout.
            /// </summary>
            public int type;
            public INPUTUNION u;
        }
        /// <summary>
        /// The mouse, keyboard and hardware parts share offset 0, forming a union chosen by type.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct INPUTUNION
        {
            [FieldOffset(0)]
            public MOUSEINPUT mi;
            [FieldOffset(0)]
            public KEYBDINPUT ki;
            [FieldOffset(0)]
            public HARDWAREINPUT hi;
        }
        /// <summary>
        /// The field order and sizes must match the native keyboard input layout because the struct
        /// is passed to SendInput.
        /// </summary>
        public struct KEYBDINPUT
        {
            public short wVk;
            public short wScan;
            public int dwFlags;
            public int time;
            public IntPtr dwExtraInfo;
        }
        public struct MOUSEINPUT
        {
            public int dx;
            public int dy;
            public int Mousedata;
            public int dwFlag;
            public int time;
            public IntPtr dwExtraInfo;
        }
        /// <summary>
        /// Kept only so the union in INPUT has a hardware member.
        /// </summary>
        public struct HARDWAREINPUT
        {
            int uMsg;
            short wParamL;
            short wParamH;
        }
        private const int INPUT_MOUSE = 0;
        private const int INPUT_KEYBOARD = 1;
        private const int INPUT_HARDWARE = 2;
        /// <summary>
        /// SendInput returns how many events were injected; zero means none got through.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendInput", CharSet = CharSet.Auto)]
        public static extern uint SendInput(uint nInputs, INPUT[] pInputs, int cbSize);

        /// <summary>
        /// Sends one press and release of the A key to whichever window has focus.
        /// </summary>
        public static void InputKey()
        {
            // Two entries are needed: one for the press and one for the release.
            INPUT[] inputdata = new INPUT[2];
            //2个INPUT结构体，按下和放手
            inputdata[0].type = INPUT_KEYBOARD;
            inputdata[0].u.ki.wVk = KEY_A;//按下A键
            inputdata[0].u.ki.dwFlags = KEYEVENTF_KEYDOWN;//按下键
            inputdata[0].u.ki.time = 0;
            inputdata[0].u.ki.dwExtraInfo = IntPtr.Zero;

            inputdata[1].type = INPUT_KEYBOARD;
            inputdata[1].u.ki.wVk = KEY_A;
            inputdata[1].u.ki.dwFlags = KEYEVENTF_KEYUP;//放开按键
            inputdata[1].u.ki.time = 0;
            inputdata[1].u.ki.dwExtraInfo = IntPtr.Zero;
            //模拟键盘输入,返回值非零表示成功
            SendInput(2, inputdata, Marshal.SizeOf(inputdata[0].GetType()));
        }
    }
}
