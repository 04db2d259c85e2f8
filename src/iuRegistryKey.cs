/*
 * Reads and writes values under subkeys of HKEY_LOCAL_MACHINE and reports success as a bool. Every
 * method opens the subkey, does one operation and closes it. Any exception, such as missing
 * rights, a wrong value type or bad Base64, becomes false. Write methods create the subkey when it
 * is missing, while read methods return false in that case. The Base64 pair stores text as GB2312
 * bytes encoded in Base64 and decodes it the same way, so the two must be used together.
 */
using System;
using System.Collections;
using Microsoft.Win32;
using System.Text;

namespace Calnelia.CommonMethod
{
    public class iuRegistryKey
    {
        public static bool CreateSubKey(string subkey)
        {
            try
            {
                // The subkey is opened writable first, so an existing one is left as is;
                // CreateSubKey runs only when the open returns null.
                RegistryKey localMachineKey = Registry.LocalMachine.OpenSubKey(subkey, true);
                if (localMachineKey == null)
                {
                    localMachineKey = Registry.LocalMachine.CreateSubKey(subkey);
                    if (localMachineKey == null)
                        return false;
                }
                localMachineKey.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }
        //使用base64编码：
        public static bool  setStringValueKeyToEncodingBase64(string subkey, string key, string val)
        {
            try
            {
                RegistryKey localMachineKey = Registry.LocalMachine.OpenSubKey(subkey, true);
                byte[] array;
                if (localMachineKey == null)
                {
                    localMachineKey = Registry.LocalMachine.CreateSubKey(subkey);
                    if (localMachineKey == null)
                        return false;
                }
                // Text becomes GB2312 bytes and then Base64, e.g. "AB" becomes bytes 41 42 and is
                // stored as "QUI=".
                array = System.Text.Encoding.GetEncoding("gb2312").GetBytes(val);
                val = System.Convert.ToBase64String(array, 0, array.Length);
                localMachineKey.SetValue(key, val);
                localMachineKey.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Same open-or-create step as the Base64 writer, but the text is stored unchanged.
        /// </summary>
        public static bool setStringValueKey(string subkey, string key, string val)
        {
            try
            {
                RegistryKey localMachineKey = Registry.LocalMachine.OpenSubKey(subkey, true);
                if (localMachineKey == null)
                {
                    localMachineKey = Registry.LocalMachine.CreateSubKey(subkey);
                    if (localMachineKey == null)
                        return false;
                }
                // SetValue overwrites any existing value of that name; a string is stored as
                // REG_SZ.
                localMachineKey.SetValue(key, val);
                localMachineKey.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static bool setIntValueKey(string subkey, string key, int val)
        {
            try
            {
                RegistryKey localMachineKey = Registry.LocalMachine.OpenSubKey(subkey, true);
                if (localMachineKey == null)
                {
                    localMachineKey = Registry.LocalMachine.CreateSubKey(subkey);
                    if (localMachineKey == null)
                        return false;
                }
                // An int is stored as a DWORD, which is what the int cast in getIntValueKey
                // expects.
                localMachineKey.SetValue(key, val);
                localMachineKey.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static bool getStringValueKeyFromEncodingBase64(string subkey, string key, ref string val, string def)
        {
            try
            {
                // Opened read-only; a missing subkey returns false and leaves val untouched.
                RegistryKey localMachineKey = Registry.LocalMachine.OpenSubKey(subkey);
                byte[] array;
                if (localMachineKey != null)
                {
                    // A missing value reads as "", which decodes to no bytes and then falls back
                    // to def. The method still returns true because the subkey exists.
                    val = (string)localMachineKey.GetValue(key, "");
                    array = System.Convert.FromBase64String(val);
                    val = System.Text.Encoding.GetEncoding("gb2312").GetString(array, 0, array.Length);
                    if (val == "") val = def;
                    localMachineKey.Close();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        public static bool getStringValueKey(string subkey, string key, ref string val, string def)
        {
            try
            {
                RegistryKey localMachineKey = Registry.LocalMachine.OpenSubKey(subkey);
                if (localMachineKey != null)
                {
                    // A missing or empty value gives def, and true is still returned as long as
                    // the subkey exists. A non-string value makes the cast throw, which gives
                    // false.
                    val = (string)localMachineKey.GetValue(key, "");
                    if (val == "") val = def;
                    localMachineKey.Close();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        public static bool getIntValueKey(string subkey, string key, ref int val, int def)
        {
            try
            {
                RegistryKey localMachineKey = Registry.LocalMachine.OpenSubKey(subkey);
                if (localMachineKey != null)
                {
                    // -1 marks a missing value, so a stored -1 also comes back as def.
                    val = (int)localMachineKey.GetValue(key, -1);
                    if (val == -1) val = def;
                    localMachineKey.Close();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        public static bool getSubKeyValueNames(string subkey, ref ArrayList valList)
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(subkey);
                if (key != null)
                {
                    // Names are appended to whatever valList already holds; the list is not
                    // cleared first.
                    string[] valueNames = key.GetValueNames();
                    for (int i = 0; i < valueNames.Length; i++)
                        valList.Add(valueNames[i]);
                    key.Close();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        public static bool delValueKey(string subkey, string key)
        {
            try
            {
                RegistryKey localMachineKey = Registry.LocalMachine.OpenSubKey(subkey, true);
                if (localMachineKey != null)
                {
                    // DeleteValue throws when the value does not exist, so that case returns false
                    // through the catch.
                    localMachineKey.DeleteValue(key);
                    localMachineKey.Close();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
