/*
 * Checks the ASCII 3E class of the MC protocol. ConvertCode must prefix "5000", the route and a
 * hex length. Reply builds replies from "D000", the route, a four-digit hex length covering the
 * end code plus the data, and then the end code. An end code of "0000" lets the readers return
 * values, and any other end code gives empty results or "100". Failures are checked to return a
 * fallback and to reach the log through LogFile.
 */
using System.Collections.Generic;
using System.Text;
using Xunit;

namespace DeviceService.Tests
{
    public class MelsecFXCommonTests
    {
        private readonly MelsecFXCommon melsec = new MelsecFXCommon();

        // A 3E ASCII reply: "D000", the route, a data length, the end code, then the data.
        private static byte[] Reply(string endCode, string data)
        {
            // For example, data "1010" gives a length of 4 + 4 = 8, written 0008.
            return Encoding.ASCII.GetBytes("D00000FF03FF00" + (data.Length + 4).ToString("X4") + endCode + data);
        }

        [Fact]
        public void ConvertCode_Frames3ERequest()
        {
            // The length 0018 counts "0010" plus the 20 characters of command data: 4 + 20 = 24 =
            // 0x18.
            Assert.Equal("500000FF03FF000018001004010000D*0010000002",
                Encoding.ASCII.GetString(melsec.ConvertCode("00FF03FF00", "04010000D*0010000002")));
        }

        [Fact]
        public void GetSeriesPointValue_ReadsBatchReplies()
        {
            // Each data character is one bit, taken in order from X*000100 upward.
            Assert.Equal(new Dictionary<string, string> { { "X*000100", "1" }, { "X*000101", "0" }, { "X*000102", "1" }, { "X*000103", "0" } },
                melsec.GetSeriesPointValue(Reply("0000", "1010"), CommandCode.MultiPointStateReading, "X*000100", 4));
            Assert.Equal(new Dictionary<string, string> { { "D*001000", "1234" }, { "D*001001", "ABCD" } },
                melsec.GetSeriesPointValue(Reply("0000", "1234ABCD"), CommandCode.MultiPointBufferStateReading, "D*001000", 2));
            // DD keys read 8 characters each and step the address by 2.
            Assert.Equal(new Dictionary<string, string> { { "DD*001000", "12345678" }, { "DD*001002", "9ABCDEF0" } },
                melsec.GetSeriesPointValue(Reply("0000", "123456789ABCDEF0"), CommandCode.MultiPointBufferStateReading, "DD*001000", 2));
        }

        [Fact]
        public void GetSeriesPointValue_ErrorEndCodeIsEmpty()
        {
            // End code C059 is not 0000, so neither bits nor words are returned.
            Assert.Empty(melsec.GetSeriesPointValue(Reply("C059", "1010"), CommandCode.MultiPointStateReading, "X*000100", 4));
            Assert.Empty(melsec.GetSeriesPointValue(Reply("C059", "1234ABCD"), CommandCode.MultiPointBufferStateReading, "D*001000", 2));
        }

        [Fact]
        public void EndCode_Gives0Or100()
        {
            Assert.Equal("0", melsec.GetSeriesPointValue(Reply("0000", "")));
            Assert.Equal("100", melsec.GetSeriesPointValue(Reply("C059", "")));
            // A frame that stops after the route has no end code and also gives "100".
            Assert.Equal("100", melsec.GetSeriesPointValue(Encoding.ASCII.GetBytes("D00000FF03FF00")));
        }

        [Fact]
        public void LoopBack_ReturnsTheEcho()
        {
            // The reply data is a four-digit count, 0005, followed by the five echoed characters.
            Assert.Equal("ABCDE", melsec.LoopBack(Reply("0000", "0005ABCDE"), "ABCDE"));
            Assert.Equal("", melsec.LoopBack(Reply("C059", "0005ABCDE"), "ABCDE"));
        }

        [Fact]
        public void Failures_ReturnTheDocumentedResultAndAreLogged()
        {
            Assert.Contains("[System] System.NullReferenceException", LogFile.WrittenBy(() => Assert.Empty(melsec.ConvertCode("00FF03FF00", null))));
            Assert.Contains("System.FormatException", LogFile.WrittenBy(() =>
                Assert.Empty(melsec.GetSeriesPointValue(Reply("0000", "1"), CommandCode.MultiPointStateReading, "X*abc", 1))));
            Assert.Contains("System.ArgumentNullException", LogFile.WrittenBy(() => Assert.Equal("0", melsec.GetSeriesPointValue(null))));
            // A null expected echo throws NullReferenceException and returns "".
            Assert.Contains("System.NullReferenceException", LogFile.WrittenBy(() => Assert.Equal("", melsec.LoopBack(Reply("0000", "0005ABCDE"), null))));
        }
    }
}
