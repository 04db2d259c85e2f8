/*
 * Tests iuRegistryKey against a scratch key that Dispose deletes from HKEY_LOCAL_MACHINE after
 * each test. Values are written as plain strings, Base64-encoded strings and integers, then read
 * back. A missing value gives the caller's default with a true result, while a missing key gives
 * false.
 */
using System;
using System.Collections;
using Calnelia.CommonMethod;
using Microsoft.Win32;
using Xunit;

namespace Calnelia.CommonMethod.Tests
{
    public class iuRegistryKeyTests : IDisposable
    {
        private const string Key = @"SOFTWARE\CalneliaCommonMethodTests";

        [Fact]
        public void ValuesRoundTripAndMissingOnesGiveTheDefault()
        {
            Assert.True(iuRegistryKey.CreateSubKey(Key));
            Assert.True(iuRegistryKey.setStringValueKey(Key, "Port", "COM3"));
            // Non-ASCII text checks that the Base64 write and read keep every character.
            Assert.True(iuRegistryKey.setStringValueKeyToEncodingBase64(Key, "Line", "掃描站 1"));
            Assert.True(iuRegistryKey.setIntValueKey(Key, "Baud", 9600));

            string text = null;
            int number = 0;
            Assert.True(iuRegistryKey.getStringValueKey(Key, "Port", ref text, "none"));
            Assert.Equal("COM3", text);
            Assert.True(iuRegistryKey.getStringValueKeyFromEncodingBase64(Key, "Line", ref text, "none"));
            Assert.Equal("掃描站 1", text);
            Assert.True(iuRegistryKey.getIntValueKey(Key, "Baud", ref number, 0));
            Assert.Equal(9600, number);

            Assert.True(iuRegistryKey.getStringValueKey(Key, "Missing", ref text, "none"));
            Assert.Equal("none", text);
            Assert.True(iuRegistryKey.getStringValueKeyFromEncodingBase64(Key, "Missing", ref text, "none"));
            Assert.Equal("none", text);
            Assert.True(iuRegistryKey.getIntValueKey(Key, "Missing", ref number, 7));
            Assert.Equal(7, number);
            // A value can be absent without error, but an absent key makes the getter fail.
            Assert.False(iuRegistryKey.getStringValueKey(Key + @"\Absent", "Port", ref text, "none"));
        }

        [Fact]
        public void ValueNamesAreAppendedAndOnlyPresentValuesAreDeleted()
        {
            // No CreateSubKey call comes first here, so the test expects setStringValueKey to
            // create the key if Dispose has already removed it.
            iuRegistryKey.setStringValueKey(Key, "First", "1");
            iuRegistryKey.setStringValueKey(Key, "Second", "2");
            ArrayList names = new ArrayList { "kept" };
            // The names are added after the list's existing entries rather than replacing them,
            // giving a count of 3 here.
            Assert.True(iuRegistryKey.getSubKeyValueNames(Key, ref names));
            Assert.Equal(3, names.Count);
            Assert.Equal("kept", names[0]);
            Assert.True(names.Contains("First") && names.Contains("Second"));

            Assert.True(iuRegistryKey.delValueKey(Key, "First"));
            // Deleting a value that is already gone reports false.
            Assert.False(iuRegistryKey.delValueKey(Key, "First"));
            names.Clear();
            iuRegistryKey.getSubKeyValueNames(Key, ref names);
            Assert.Equal(new ArrayList { "Second" }, names);
        }

        public void Dispose()
        {
            // Passing false keeps Dispose from throwing when a test ends without the key existing.
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);
        }
    }
}
