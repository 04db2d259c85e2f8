using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Calnelia.CommonMethod
{
    /// <summary>
    /// Static helpers shared by the forms; none of them keeps state between calls.
    /// </summary>
    public static class PublicMetheds
    {
        /// <summary>
        /// 显示gird 的数据
        /// </summary>
        /// <param name="dvGrid">GirdControl</param>
        /// <param name="dtData">TABLE</param>
        public static void ShowGridData(DataGridView dvGrid, DataTable dtData)
        {
            // Column names are set before DataSource so each existing grid column binds to the
            // table column at the same position.
            BoundTable(dvGrid, dtData);
            dvGrid.DataSource = dtData;
            dvGrid.ReadOnly = true;
        }

        /// <summary>
        /// 绑定TABLE到DataGrid 注:请配合其它函数使用
        /// </summary>
        /// <param name="grdView"></param>
        /// <param name="dtBound"></param>
        public static void BoundTable(DataGridView grdView, DataTable dtBound)
        {
            // Columns are paired by index, so the grid must have no more columns than the table or
            // dtBound.Columns[i] throws.
            for (int i = 0; i < grdView.Columns.Count; i++)
            {
                grdView.Columns[i].DataPropertyName = dtBound.Columns[i].ColumnName;
            }
        }

        /// <summary>
        /// Sends a TAB key when Enter is typed
        /// </summary>
        /// <param name="Keys">Char key typed</param>
        public static void SendTabKey(Char Keys)
        {
            // Character 13 is carriage return, the char a KeyPress handler receives for Enter.
            if (Keys == (char)13)
            {
                SendKeys.Send("{TAB}");
            }
        }

        /// <summary>
        /// ASII码转换
        /// </summary>
        /// <param name="ASII"></param>
        /// <returns></returns>
        public static char ASIIToChar(int ASII)
        {
            return (char)ASII;
        }

        /// <summary>
        /// 字符串可空值
        /// </summary>
        /// <param name="ob"></param>
        /// <returns></returns>
        public static string ConvertNullToString(Object ob)
        {
            if (ob == null)
            {
                return "";
            }
            else
            {
                return ob.ToString();
            }
        }

        /// <summary>
        /// 整数可空值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Int32 ConvertToInt(Object value)
        {
            if (value == null)
            {
                return 0;
            }
            else
            {
                // Convert.ToInt32 throws on non-numeric strings and rounds doubles to even, so 2.5
                // gives 2 and 3.5 gives 4.
                return Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// 写configuration里面的内容
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        public static bool SetConfiguration(string Key, string value)
        {
            try
            {
                // The AppSettings collection is read-only, so the value is saved to the program's
                // config file, which is then read again.
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                config.AppSettings.Settings.Remove(Key);
                config.AppSettings.Settings.Add(Key, value);
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 读取configuration里面的内容
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        public static string GetConfiguration(string Key)
        {
            try
            {
                // A missing key yields null and Trim throws, which surfaces as a plain Exception
                // carrying only the message.
                return ConfigurationManager.AppSettings[Key].Trim();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 设定girdview选中的值
        /// </summary>
        /// <param name="dgv">gridview</param>
        /// <param name="Value">1</param>
        public static void SetSelectedForGird(DataGridView dgv, int Value)
        {
            for (int i = 0; i < dgv.Rows.Count; i++)
            {
                // Column 0 is taken to be the selection column; every row, including the new-row
                // placeholder, gets the same value.
                dgv.Rows[i].Cells[0].Value = Value;
            }
        }

        /// <summary>
        /// 选中gridview里的其中一行
        /// </summary>
        /// <param name="dgv">gridview</param>
        /// <param name="ColumName">columname</param>
        /// <param name="Value">value</param>
        /// <returns>bool</returns>
        public static bool SelectedRowFromGird(DataGridView dgv, String ColumName, string Value)
        {
            for (int i = 0; i < dgv.Rows.Count; i++)
            {
                // A null cell value, as in the new-row placeholder, reads as empty text; only the
                // search value is trimmed, so cell text must match exactly.
                if (ConvertNullToString(dgv.Rows[i].Cells[ColumName].Value) == Value.Trim())
                {
                    // Only the first matching row is marked and selected; later duplicates are
                    // left alone.
                    dgv.Rows[i].Cells[0].Value = 1;
                    dgv.Rows[i].Selected = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 清除gird datasource
        /// </summary>
        /// <param name="dgv"></param>
        public static void ClearData(DataGridView dgv)
        {
            if (dgv.DataSource != null)
            {
                // DataSource must be a DataTable; a DataView or other source makes this cast
                // throw.
                DataTable dt = (DataTable)dgv.DataSource;
                dt.Rows.Clear();
            }
        }

        /// <summary>
        /// close form, dispose
        /// </summary>
        /// <param name="forms"></param>
        public static void CloseFroms(Form[] forms)
        {
            foreach (Form f in forms)
            {
                // Close runs before Dispose so the form's closing events still fire; a null entry
                // throws.
                f.Close();
                f.Dispose();
            }
        }

        /// <summary>
        /// Strips CRLF
        /// </summary>
        /// <param name="stripString"></param>
        /// <returns></returns>
        public static String StripCRLF(string stripString)
        {
            // CR and LF are removed; any '$' in the input stays.
            return stripString.Replace("\r", "").Replace("\n", "").Trim();
        }

        /// <summary>
        /// Strips STX ETX from protocol string
        /// </summary>
        /// <param name="stripString"></param>
        /// <returns></returns>
        public static String StripSTXETX(string stripString)
        {
            // STX (2) and ETX (3) are removed the same way; '$' in the payload stays.
            return stripString.Replace("\u0002", "").Replace("\u0003", "").Trim();
        }

        /// <summary>
        /// Removes EOT (4), then trims surrounding whitespace.
        /// </summary>
        public static String StripEOT(string stripString)
        {
            return stripString.Replace("\u0004", "").Trim();
        }

        /// <summary>
        /// Strips arrows &lt;&gt;
        /// </summary>
        /// <param name="stripString"></param>
        /// <returns></returns>
        public static String StripArrows(string stripString)
        {
            return stripString.Replace("<", "").Replace(">", "");
        }

        /// <summary>
        /// Seconds from 1970-01-01 to the parsed time, with no time-zone conversion; both are
        /// parsed in the current culture.
        /// </summary>
        public static int UnixTime(string datetime)
        {
            try
            {
                TimeSpan ts = DateTime.Parse(datetime).Subtract(DateTime.Parse("1970-01-01 00:00:00"));
                // Convert.ToInt32 rounds and throws OverflowException for times after 2038-01-19
                // 03:14:07.
                return Convert.ToInt32(ts.TotalSeconds);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Seconds from 1970-01-01 to local now, not UTC, so the result is offset by the local UTC
        /// difference.
        /// </summary>
        public static int UnixTime()
        {
            try
            {
                TimeSpan ts = DateTime.Now.Subtract(DateTime.Parse("1970-01-01 00:00:00"));
                return Convert.ToInt32(ts.TotalSeconds);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Same count but measured from a fixed reference day instead of 1970.
        /// </summary>
        public static int UnixTime2()
        {
            try
            {
                TimeSpan ts = DateTime.Now.Subtract(DateTime.Parse("2009-10-27 00:00:00"));
                return Convert.ToInt32(ts.TotalSeconds);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        
        /// <summary>
        /// 验证自然数(>0的证整数)
        /// </summary>
        /// <param name="strNumber"></param>
        /// <returns></returns>
        public static bool IsNaturalNumber(string strNumber)
        {
            // The first regex rejects any non-digit and the second needs at least one nonzero
            // digit, so "007" passes and "000" fails.
            Regex notNaturalPattern = new Regex("[^0-9]");
            Regex naturalPattern = new Regex("0*[1-9][0-9]*");
            return !notNaturalPattern.IsMatch(strNumber) && naturalPattern.IsMatch(strNumber);
        }

        /// <summary>
        /// 验证自然数(>=0的证整数)
        /// </summary>
        /// <param name="strNumber"></param>
        /// <returns></returns>
        public static bool IsWholeNumber(string strNumber)
        {
            // An empty string has no non-digit and so counts as a whole number here.
            Regex notWholePattern = new Regex("[^0-9]");            
            return !notWholePattern.IsMatch(strNumber);
        }

        /// <summary>
        /// 验证整数
        /// </summary>
        /// <param name="strNumber"></param>
        /// <returns></returns>
        public static bool IsInteger(string strNumber)
        {
            Regex notIntPattern = new Regex("[^0-9-]");           
            // An optional single leading minus, then one or more digits; "-" alone and "" fail.
            Regex intPattern = new Regex("^-[0-9]+$|^[0-9]+$");
            return !notIntPattern.IsMatch(strNumber) && intPattern.IsMatch(strNumber);
        }

        /// <summary>
        /// 验证正小数
        /// </summary>
        /// <param name="strNumber"></param>
        /// <returns></returns>
        public static bool IsPositiveNumber(string strNumber)
        {
            Regex notPositivePattern = new Regex("[^0-9.]");
            // The second alternative is unanchored at the start, so the charset and two-dot checks
            // carry the real filtering.
            Regex positivePattern = new Regex("^[.][0-9]+$|[0-9]*[.]*[0-9]+$");
            // Any two dots anywhere in the string make it fail.
            Regex twoDot = new Regex("[0-9]*[.][0-9]*[.][0-9]*");
            return !notPositivePattern.IsMatch(strNumber) && positivePattern.IsMatch(strNumber) && !twoDot.IsMatch(strNumber);
        }

        /// <summary>
        /// 验证数字 包括正负整数 - 小数
        /// </summary>
        /// <returns></returns>
        public static bool IsNumber(string strNumber)
        {
            Regex notNumberPattern = new Regex("[^0-9.-]");
            Regex twoDot = new Regex("[0-9]*[.][0-9]*[.][0-9]*");
            // Two minus signs anywhere make it fail, for example "5-3-1".
            Regex twoMinus = new Regex("[0-9]*[-][0-9]*[-][0-9]*");
            // The first character may be a minus, a dot or a digit, so ".5" and "-.5" pass too.
            string realPattern = @"^([-]|[.]|[-.]|[0-9])[0-9]*[.]*[0-9]+$";
            string intPattern = @"^[-]?[0-9]+$";
            Regex numPattern = new Regex("(" + realPattern + ")|(" + intPattern + ")");
            return !notNumberPattern.IsMatch(strNumber) && !twoDot.IsMatch(strNumber) && !twoMinus.IsMatch(strNumber) && numPattern.IsMatch(strNumber);
        }

        /// <summary>
        /// 只能是字母
        /// </summary>
        /// <param name="strToCheck"></param>
        /// <returns></returns>
        public static bool IsAlpha(string strToCheck)
        {
            // An empty string passes because it has no disallowed character.
            Regex objAlphaPattern = new Regex("[^a-zA-Z]");
            return !objAlphaPattern.IsMatch(strToCheck);
        }
        /// <summary>
        /// 只能是字母或数字
        /// </summary>
        /// <param name="strToCheck"></param>
        /// <returns></returns>
        public static bool IsAlphaNumeric(string strToCheck)
        {
            Regex objAlphaNumericPattern = new Regex("[^a-zA-Z0-9]");
            return !objAlphaNumericPattern.IsMatch(strToCheck);
        }

        public static bool IsMatchPattern(string content, string pattern)
        {
            // The wildcards are mapped straight into regex syntax without escaping, so other regex
            // metacharacters in the pattern keep their regex meaning.
            string temp = "^" + pattern.Replace("!", "[0-9]").Replace("?", ".").Replace("*", ".*").Replace("<", "(").Replace(">", ")") + "$";
            Regex reg = new Regex(temp);
            return reg.IsMatch(content);
        }

        /// <summary>
        /// Returns true if content matches given pattern.
        /// Special character:
        /// ! - matches a number(0-9).
        /// ? - matches any single character
        /// * - matches zero or more character
        /// </summary>
        public static bool MatchPattern(string content, string pattern)
        {
            // The pattern is anchored at both ends, so the whole content must match, for example
            // "A!!" matches "A12" but not "A123".
            return new Regex(GetRegexPattern(pattern)).IsMatch(content);
        }

        /// <summary>
        /// In the pattern, you can use '&lt;' and '&gt;' to mark the content which you want to found.
        /// 
        /// Special character:
        /// "!" matches a number(0-9).
        /// "?" matches any single character
        /// "*" matches zero or more character
        /// </summary>
        public static string FindMatch(string content, string pattern)
        {
            // Group 1 is the first part marked with '<' and '>'; with no marker it is empty even
            // on success.
            Match m = Regex.Match(content, GetRegexPattern(pattern));
            if (m.Success)
                return m.Groups[1].Value;
            else
                return string.Empty;
        }

        /// <summary>
        /// In the pattern, you can use '&lt;' and '&gt;' to mark the content which you want to found.
        /// 
        /// Special character:
        /// "!" matches a number(0-9).
        /// "?" matches any single character
        /// "*" matches zero or more character
        /// </summary>
        public static List<string> FindMatchs(string content, string pattern)
        {
            // The pattern is searched for without its anchors, so every marked occurrence is found.
            string regex = GetRegexPattern(pattern);
            MatchCollection m = Regex.Matches(content, regex.Substring(1, regex.Length - 2));
            List<string> ms = new List<string>();
            for (int i = 0; i < m.Count; i++)
            {
                ms.Add(m[i].Groups[1].Value);
            }
            return ms;
        }

        /// <summary>
        /// '*' is replaced after '?', so the '.' added for '?' is not affected by it.
        /// </summary>
        private static string GetRegexPattern(string pattern)
        {
            return "^" + pattern.Replace("!", "[0-9]").Replace("?", ".").Replace("*", ".*").Replace("<", "(").Replace(">", ")") + "$";
        }

    }
}
