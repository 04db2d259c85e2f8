/*
 * Checks the static helpers of PublicMetheds and cLicenseManager by input and expected output. The
 * areas covered are config reading and writing, the stripping of line-end and framing characters,
 * the converters and the numeric and alphabetic validators. Wildcard matching and extraction, Unix
 * time and the license date check are covered too. The config cases read and write the test
 * program's real config file, which is why the class shares a collection with the database tests.
 * Every other case is a pure call, and each one works as a worked example of a helper's edge
 * rules.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Calnelia.CommonMethod;
using Xunit;

namespace Calnelia.CommonMethod.Tests
{
    /// <summary>
    /// The classes that read or write the test program's config file run one at a time.
    /// </summary>
    [Collection("App.config")]
    public class PublicMethedsTests
    {
        [Fact]
        public void SetConfigurationSavesASettingToTheConfigFile()
        {
            // The value is written twice, and the second write is the one read back.
            Assert.True(PublicMetheds.SetConfiguration("Scanner", "COM3"));
            Assert.True(PublicMetheds.SetConfiguration("Scanner", "COM4"));
            // Mono's RefreshSection does nothing, so the file is read anew here.
            Assert.Equal("COM4", ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["Scanner"].Value);
        }

        [Fact]
        public void GetConfigurationTrimsTheSettingAndThrowsForAMissingKey()
        {
            Assert.Equal("Line 1", PublicMetheds.GetConfiguration("Station"));
            // A missing key throws a plain Exception; it does not return null or an empty string.
            Assert.Throws<Exception>(() => PublicMetheds.GetConfiguration("NoSuchKey"));
        }

        [Fact]
        public void TextAndProtocolHelpers()
        {
            // StripCRLF removes CR, LF and the outer spaces but keeps other symbols such as $.
            // StripSTXETX and StripEOT remove only their own control characters.
            Assert.Equal("AB$", PublicMetheds.StripCRLF(" A\r\nB$ "));
            Assert.Equal("1$2", PublicMetheds.StripSTXETX("\u00021$2\u0003"));
            Assert.Equal("O$K", PublicMetheds.StripEOT("O$K\u0004"));
            Assert.Equal("a b", PublicMetheds.StripArrows("<a> b"));
            Assert.Equal("", PublicMetheds.ConvertNullToString(null));
            Assert.Equal("5", PublicMetheds.ConvertNullToString(5));
            Assert.Equal(0, PublicMetheds.ConvertToInt(null));
            // Halves round to even, the rule Convert.ToInt32 uses: 2.5 gives 2 and 3.5 gives 4.
            // Null gives 0, while a non-number throws FormatException.
            Assert.Equal(2, PublicMetheds.ConvertToInt(2.5));
            Assert.Equal(4, PublicMetheds.ConvertToInt(3.5));
            Assert.Equal(12, PublicMetheds.ConvertToInt("12"));
            Assert.Throws<FormatException>(() => PublicMetheds.ConvertToInt("x"));
            Assert.Equal('A', PublicMetheds.ASIIToChar(65));
        }

        [Fact]
        public void Validators()
        {
            // IsNaturalNumber allows leading zeros but needs a non-zero digit: "007" passes and
            // "000" fails.
            Assert.True(PublicMetheds.IsNaturalNumber("007"));
            Assert.False(PublicMetheds.IsNaturalNumber("000"));
            Assert.False(PublicMetheds.IsNaturalNumber("-1"));
            // IsWholeNumber accepts the empty string.
            Assert.True(PublicMetheds.IsWholeNumber("0"));
            Assert.True(PublicMetheds.IsWholeNumber(""));
            Assert.False(PublicMetheds.IsWholeNumber("1.5"));
            Assert.True(PublicMetheds.IsInteger("-12"));
            // IsInteger rejects both a lone minus and the empty string, and allows a minus only at
            // the front.
            Assert.False(PublicMetheds.IsInteger("-"));
            Assert.False(PublicMetheds.IsInteger(""));
            Assert.False(PublicMetheds.IsInteger("1-2"));
            // IsPositiveNumber accepts a missing integer part, as in ".5", but no sign and only
            // one point.
            Assert.True(PublicMetheds.IsPositiveNumber(".5"));
            Assert.True(PublicMetheds.IsPositiveNumber("10.25"));
            Assert.False(PublicMetheds.IsPositiveNumber("1.2.3"));
            Assert.False(PublicMetheds.IsPositiveNumber("-1"));
            Assert.True(PublicMetheds.IsNumber("-1.5"));
            Assert.True(PublicMetheds.IsNumber("42"));
            // IsNumber allows a single leading minus and one point, with no exponent.
            Assert.False(PublicMetheds.IsNumber("5-3-1"));
            Assert.False(PublicMetheds.IsNumber("1.2.3"));
            Assert.False(PublicMetheds.IsNumber("1e5"));
            // IsAlpha accepts an empty string, while any digit fails it. IsAlphaNumeric allows
            // letters and digits but not "-".
            Assert.True(PublicMetheds.IsAlpha(""));
            Assert.False(PublicMetheds.IsAlpha("ab1"));
            Assert.True(PublicMetheds.IsAlphaNumeric("ab1"));
            Assert.False(PublicMetheds.IsAlphaNumeric("a-b"));
        }

        [Fact]
        public void WildcardPatterns()
        {
            // Each ! and ? takes exactly one character, and * takes any run. The pattern must
            // cover the whole input, so "A123" fails "A!!".
            Assert.True(PublicMetheds.IsMatchPattern("A12", "A!!"));
            Assert.False(PublicMetheds.IsMatchPattern("A123", "A!!"));
            Assert.True(PublicMetheds.MatchPattern("LOT-7/x", "LOT-?/*"));
            Assert.False(PublicMetheds.MatchPattern("LOT-7", "LOT-!!"));
            // FindMatch returns the part of the input that matched between < and >, here "123". A
            // pattern with no brackets, or one that does not fit the input, gives an empty string.
            Assert.Equal("123", PublicMetheds.FindMatch("SN123-X", "SN<!!!>-?"));
            Assert.Equal("", PublicMetheds.FindMatch("SN123-X", "SN*"));
            Assert.Equal("", PublicMetheds.FindMatch("SN12-X", "SN<!!!>-?"));
            // FindMatchs returns the bracketed captures in a list, which is empty when the pattern
            // does not fit.
            Assert.Equal(new List<string> { "AB" }, PublicMetheds.FindMatchs("P:AB;", "P:<*>;"));
            Assert.Empty(PublicMetheds.FindMatchs("Q:AB;", "P:<*>;"));
        }

        [Fact]
        public void UnixTimeCountsSecondsFrom1970Or20091027()
        {
            // One day after the epoch gives 86400 seconds.
            Assert.Equal(86400, PublicMetheds.UnixTime("1970-01-02 00:00:00"));
            // UnixTime2 counts from a later origin, so the two differ by that origin's offset of
            // 1256601600 seconds. One second either side allows the two calls to straddle a tick.
            Assert.InRange(PublicMetheds.UnixTime() - PublicMetheds.UnixTime2(), 1256601599, 1256601601);
        }

        [Fact]
        public void CheckLicenseRefusesAPastDateOnly()
        {
            // A date in the past returns the expiry message, and a future one returns an empty
            // string.
            Assert.Equal("License Expired. please contact supplier.", cLicenseManager.CheckLicense("2000-01-01 00:00:00"));
            Assert.Equal("", cLicenseManager.CheckLicense("2999-01-01 00:00:00"));
        }
    }
}
