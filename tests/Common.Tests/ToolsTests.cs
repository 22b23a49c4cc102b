/*
 * Checks by example the phone formatting, digit extraction and grouping, text helpers and kept
 * analytics id from Tools.
 */
using System;
using Common.Models;
using Xunit;

namespace Common.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void PhoneNumbersAreFormattedInternationally()
        {
            // A number without a country code gets +1, and a leading 00 is read as the
            // international prefix, so 0044… becomes +44.
            Assert.Equal("+1 212-555-1234", Tools.FormatPhone("(212) 555-1234"));
            Assert.Equal("+44 20 7946 0000", Tools.FormatPhone("00442079460000"));
        }

        [Fact]
        public void RejectedPhoneNumbersAreSplitByHand()
        {
            Assert.Equal("12", Tools.FormatPhone("12"));
            // Numbers the formatter rejects are split by hand: "12" comes back unchanged, and
            // 9991234567 becomes +9, then 991, then the six remaining digits.
            Assert.Equal("+9 991 234567", Tools.FormatPhone("9991234567"));
        }

        [Fact]
        public void DigitsAreTakenAndGrouped()
        {
            Assert.Equal("2125551234", Tools.RemoveNonNumericCharacters("(212) 555-1234"));
            Assert.True(Tools.IntegerNumber("2125551234"));
            Assert.False(Tools.IntegerNumber("212-555"));
            Assert.False(Tools.IntegerNumber(null));
            // Groups of three are counted from the left, so the one leftover digit of 2125551234
            // stands alone at the end.
            Assert.Equal("212 555 123 4", Tools.FormatString("2125551234", ' ', 3));
        }

        [Fact]
        public void TextHelpers()
        {
            Assert.Equal("Schedule meeting initiated", "ScheduleMeetingInitiated".ToWords());
            Assert.Equal("0123456789abcdef0123456789abcdef", new Guid("01234567-89AB-CDEF-0123-456789ABCDEF").StripGUID());
            // Spaces become +, and reserved characters become escapes with lowercase hex.
            Assert.Equal("a+b%26c%3d%2f", Tools.EncodeURL("a b&c=/"));
            Assert.True(ALLOWED_TAGS.Contains("blockquote"));
            Assert.False(ALLOWED_TAGS.Contains("SCRIPT"));
            // null and empty text give false rather than throwing.
            Assert.False(ALLOWED_TAGS.Contains(null));
            Assert.False(ALLOWED_TAGS.Contains(""));
        }

        [Fact]
        public void AnalyticsClientIdIsKept()
        {
            bool isFirstInstall;
            string id = Tools.GetGAClientID(out isFirstInstall);

            // A second call returns the same id and clears isFirstInstall, showing that the id is
            // kept between calls.
            Assert.Equal(id, Tools.GetGAClientID(out isFirstInstall));
            Assert.False(isFirstInstall);
        }
    }
}
