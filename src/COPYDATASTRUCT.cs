using System;
using System.Runtime.InteropServices;

namespace Calnelia.CommonMethod
{
    /// <summary>
    /// 用存儲傳遞訊息結構，要參數一直內存
    /// </summary>
    public struct COPYDATASTRUCT
    {
        /// <summary>
        /// 存儲傳遞的數據
        /// </summary>
        public IntPtr dwData;

        /// <summary>
        /// 存儲傳遞數據的長度
        /// </summary>
        public int cbData;

        /// <summary>
        /// 存儲實際數據參數的一個數組
        /// <remarks>在VB.Net通過 COPYDATASTRUCT 的 ByValue As String 即可在對方窗體中獲得該數值</remarks>
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpData;
    }
}
