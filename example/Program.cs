using System;
using System.Collections.Generic;
using System.Text;

namespace DeviceService.Example
{
    class Program
    {
        static void Main(string[] args)
        {
            // Instrument link: frame a request, then read a buffer reply for D00100 and D00101.
            Common common = new Common();
            byte[] request = common.CheckSumLRC("01RD,D00100,2");
            Console.WriteLine("instrument link request: " + BitConverter.ToString(request));

            // The sample reply: header "01RD", status "0", two 4-character values, checksum, ETX.
            byte[] reply = common.CheckSumLRC("01RD01234ABCD");
            Print("instrument link values:", common.GetSeriesPointValue(reply, CommandCode.MultiPointBufferStateReading, "D00100", 2));

            // MC protocol: frame a batch read of two words from D*001000, then read its reply.
            MelsecFXCommon melsec = new MelsecFXCommon();
            byte[] mcRequest = melsec.ConvertCode("00FF03FF00", "04010000D*0010000002");
            Console.WriteLine("MC request: " + Encoding.ASCII.GetString(mcRequest));

            byte[] mcReply = Encoding.ASCII.GetBytes("D00000FF03FF00000C00001234ABCD");
            Print("MC values:", melsec.GetSeriesPointValue(mcReply, CommandCode.MultiPointBufferStateReading, "D*001000", 2));
        }

        static void Print(string title, Dictionary<string, string> values)
        {
            Console.WriteLine(title);
            foreach (KeyValuePair<string, string> value in values)
            {
                Console.WriteLine("  " + value.Key + " = " + value.Value);
            }
        }
    }
}
