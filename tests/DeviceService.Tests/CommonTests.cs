/*
 * Checks the text-frame protocol class against fixed sample frames. A request is wrapped in STX, a
 * two-hex-digit checksum and ETX. Each reply is built by Reply around a body that starts with a
 * one-character status. The readers return an empty dictionary for a nonzero status or short data,
 * and the status readers return the status character or "100". The failure tests use LogFile to
 * confirm that each exception was written to the log.
 */
using System.Collections.Generic;
using System.Text;
using Xunit;

namespace DeviceService.Tests
{
    public class CommonTests
    {
        private readonly Common common = new Common();

        // A reply: STX and "01RD" (5 characters), the body, then two checksum digits and ETX.
        private static byte[] Reply(string body)
        {
            return Encoding.ASCII.GetBytes("\u000201RD" + body + "4B\u0003");
        }

        [Fact]
        public void CheckSumLRC_FramesTextWithModulo256HexChecksum()
        {
            // The checksum sums the STX as well: 0x02 + 0x41 = 0x43, which is sent as the
            // characters '4' and '3'.
            Assert.Equal(new byte[] { 0x02, 0x41, (byte)'4', (byte)'3', 0x03 }, common.CheckSumLRC("A"));
            // 0x02 + 3 * 0x5A = 0x110: the low digit carries and the sum wraps to 0x10.
            Assert.Equal(Encoding.ASCII.GetBytes("\u0002ZZZ10\u0003"), common.CheckSumLRC("ZZZ"));
        }

        [Fact]
        public void GetSeriesPointValue_ReadsBits()
        {
            // In the body "0101", the leading 0 is the status and each later character is one bit,
            // so X0100, X0101 and X0102 get 1, 0 and 1.
            Assert.Equal(new Dictionary<string, string> { { "X0100", "1" }, { "X0101", "0" }, { "X0102", "1" } },
                common.GetSeriesPointValue(Reply("0101"), CommandCode.MultiPointStateReading, "X0100", 3));
            // A status of 1 instead of 0 gives no values at all.
            Assert.Empty(common.GetSeriesPointValue(Reply("1101"), CommandCode.MultiPointStateReading, "X0100", 3));
        }

        [Fact]
        public void GetSeriesPointValue_ReadsBuffersOf4And8Characters()
        {
            Assert.Equal(new Dictionary<string, string> { { "D00100", "1234" }, { "D00101", "ABCD" } },
                common.GetSeriesPointValue(Reply("01234ABCD"), CommandCode.MultiPointBufferStateReading, "D00100", 2));
            // A DD prefix reads 8 characters per value and steps the address by 2, so the second
            // key is DD00102.
            Assert.Equal(new Dictionary<string, string> { { "DD00100", "12345678" }, { "DD00102", "9ABCDEF0" } },
                common.GetSeriesPointValue(Reply("0123456789ABCDEF0"), CommandCode.MultiPointBufferStateReading, "DD00100", 2));
        }

        [Fact]
        public void GetSeriesPointValue_BufferWithBadStatusOrSizeIsEmpty()
        {
            Assert.Empty(common.GetSeriesPointValue(Reply("21234ABCD"), CommandCode.MultiPointBufferStateReading, "D00100", 2));
            // Seven data characters are short of the 2 × 4 needed.
            Assert.Empty(common.GetSeriesPointValue(Reply("01234ABC"), CommandCode.MultiPointBufferStateReading, "D00100", 2));
        }

        [Fact]
        public void GetMixedPointValue_ReadsEachItemByItsWidth()
        {
            // Widths follow the prefix: X takes 1 character, D takes 4 and DD takes 8, so the data
            // after status 0 is 1 + 4 + 8 = 13 characters.
            Assert.Equal(new Dictionary<string, string> { { "X0100", "1" }, { "D00100", "1234" }, { "DD00200", "89ABCDEF" } },
                common.GetMixedPointValue(Reply("01123489ABCDEF"), CommandCode.MixedReading, "X0100,D00100,DD00200"));
            Assert.Empty(common.GetMixedPointValue(Reply("0112348"), CommandCode.MixedReading, "X0100,D00100,DD00200"));
            Assert.Empty(common.GetMixedPointValue(Reply("31123489ABCDEF"), CommandCode.MixedReading, "X0100,D00100,DD00200"));
        }

        [Fact]
        public void StatusReplies_GiveTheStatusOr100()
        {
            // The single-argument reader returns the status character, or "100" when the body is
            // empty.
            Assert.Equal("0", common.GetSeriesPointValue(Reply("0")));
            Assert.Equal("3", common.GetSeriesPointValue(Reply("3")));
            Assert.Equal("100", common.GetSeriesPointValue(Reply("")));
            Assert.Equal("0", common.GetMixedPointValue(Reply("0")));
            Assert.Equal("4", common.GetMixedPointValue(Reply("4")));
            // The mixed status reader also gives "100" when the body is longer than the one status
            // character.
            Assert.Equal("100", common.GetMixedPointValue(Reply("00")));
        }

        [Fact]
        public void LoopBack_ReturnsTheEcho()
        {
            Assert.Equal("HELLO", common.LoopBack(Reply("HELLO")));
            Assert.Equal("", common.LoopBack(Reply("")));
        }

        [Fact]
        public void Failures_ReturnTheDocumentedResultAndAreLogged()
        {
            // Each failure returns a fixed fallback (an empty array or dictionary, "0" or "") and
            // appends the exception in the Log format, with " [System] " before its type.
            Assert.Contains("[System] System.ArgumentNullException", LogFile.WrittenBy(() => Assert.Empty(common.CheckSumLRC(null))));
            // Xabcd has no numeric address part, so parsing it fails with FormatException.
            Assert.Contains("System.FormatException", LogFile.WrittenBy(() =>
                Assert.Empty(common.GetSeriesPointValue(Reply("01"), CommandCode.MultiPointStateReading, "Xabcd", 1))));
            Assert.Contains("System.ArgumentNullException", LogFile.WrittenBy(() =>
                Assert.Empty(common.GetMixedPointValue(null, CommandCode.MixedReading, "X0100"))));
            Assert.Contains("System.ArgumentNullException", LogFile.WrittenBy(() => Assert.Equal("0", common.GetSeriesPointValue(null))));
            Assert.Contains("System.ArgumentNullException", LogFile.WrittenBy(() => Assert.Equal("0", common.GetMixedPointValue(null))));
            Assert.Contains("System.ArgumentNullException", LogFile.WrittenBy(() => Assert.Equal("", common.LoopBack(null))));
        }
    }
}
