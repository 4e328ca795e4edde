using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DeviceService.Log;

namespace DeviceService
{
    class Common
    {
        /// <summary>
        /// Builds a frame of 0x02, the bytes of strValue, two ASCII hex digits of checksum, then
        /// 0x03. The checksum is the sum of every byte including the leading 0x02, kept modulo 256.
        /// For example, "A" (0x41) gives 02 41 '4' '3' 03, because 0x02 + 0x41 = 0x43. Returns an
        /// empty array if anything throws.
        /// </summary>
        public byte[] CheckSumLRC(string strValue)
        {
            try
            {
                // Encoding.Default depends on the machine's code page, so non-ASCII text can yield
                // different bytes on different hosts.
                byte[] bytVal = Encoding.Default.GetBytes(strValue);

                StringBuilder objStr = new StringBuilder();
                // 依バイト為單位,加上空格,而且轉為16進位
                for (int i = 0; i < bytVal.Length; i++)
                {
                    // X2表示作兩碼數
                    objStr.AppendFormat("{0:X2}", bytVal[i]);
                }

                // 傳遞過來的strValue為10進位,在轉為16進位並以空格區隔
                strValue = objStr.ToString();

                // Row 0 holds the 0x02 prefix and each later row holds the two hex digits of one
                // data byte. The hex string always has an even length, so no row is left half
                // filled. An empty strValue leaves only row 0.
                char[,] HexBuffer = new char[strValue.Length / 2 + 1, 2];

                // 放入字頭字尾
                HexBuffer[0, 0] = '0';
                HexBuffer[0, 1] = '2';

                for (int i = 0; i < strValue.Length; i++)
                {
                    if (i % 2 == 0)
                    {
                        // i除2沒有餘數就是放到0
                        HexBuffer[i / 2 + 1, 0] = strValue[i];
                    }
                    else
                    {
                        // i除2多出1 就是放到1
                        HexBuffer[i / 2 + 1, 1] = strValue[i];
                    }

                }

                // Index 0 receives the high checksum digit and index 1 the low one.
                char[,] result = new char[1, 2];

                // 算結尾2碼
                if (HexBuffer.GetLength(1) == 2)
                {
                    string LowVal = "";
                    string HiVal = "";
                    int Val = 0;

                    //由矩陣右方開始算起         

                    for (int j = HexBuffer.GetLength(1) - 1; j >= 0; j--)
                    {
                        // Sums one hex-digit column over all rows. Column 1 (low nibbles) runs
                        // first so that its carry can be added into column 0.
                        for (int i = 0; i < HexBuffer.GetLength(0); i++)
                        {
                            Val += int.Parse(HexBuffer[i, j].ToString(), System.Globalization.NumberStyles.HexNumber);
                        }

                        // The low-nibble column keeps its value mod 16 and passes Val / 16 on as a
                        // carry. For 0x0F + 0x02 the sum is 17, giving digit 1 and carry 1.
                        if (j == 1)
                        {
                            LowVal = (Val % 16).ToString("X");

                            // i으로 부터 자리올림수를 구한다.
                            Val = Val / 16;
                        }
                        else
                        {
                            // Anything past 15 here is dropped by % 16, which is what makes the
                            // checksum mod 256.
                            HiVal = (Val % 16).ToString("X");
                        }
                    }

                    result[0, 0] = HiVal.ToCharArray().Last();
                    result[0, 1] = LowVal.ToCharArray().Last();
                }

                // HexBufferl을 byte[]로 변환 
                byte[] sendData = new byte[HexBuffer.GetLength(0) + 3];

                for (int i = 0; i < HexBuffer.GetLength(0); i++)
                {
                    // The leading rows of the frame are the original bytes rebuilt from their hex
                    // digits, starting with 0x02 at index 0.
                    sendData[i] = Convert.ToByte(HexBuffer[i, 0].ToString() + HexBuffer[i, 1].ToString(), 16);
                }

                // The two checksum digits are sent as ASCII characters, such as '4' and '3', not
                // as a packed byte.
                byte[] bytCode = Encoding.Default.GetBytes(result[0, 0].ToString() + result[0, 1].ToString());

                int idx = 3;

                foreach (var _byte in bytCode)
                {
                    // The two digits land at Length-3 and Length-2.
                    sendData[sendData.Length - idx] = _byte;

                    idx--;

                    // 區段最多2碼
                    if (idx == 1)
                        break;
                }

                // The frame always ends with 0x03. An empty strValue yields 02 '0' '2' 03.
                sendData[sendData.Length - 1] = 0x03;

                return sendData;
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);

                return new byte[0];
            }
        }

        /// <summary>
        /// 계기장치에서 수신한 값을 Dictionary형식으로 만들어 Return한다.
        /// </summary>
        /// <param name="recdata">장치에서 수신한 값</param>
        /// <param name="commandCode">Bit Reading, Buffer Reading, Mixed Reading에 대한 구분값</param>
        /// <param name="startPoint">읽어온 P항목의 시작주소</param>
        /// <param name="length">읽어온 P항목의 개수</param>
        /// <returns></returns>
        public Dictionary<string, string> GetSeriesPointValue(byte[] recdata, CommandCode commandCode, string startPoint, int length)
        {
            Dictionary<string, string> pointValue = new Dictionary<string, string>();

            try
            {
                // The reply is read as text, with one character per byte under the default code
                // page.
                string recdata_Str = Encoding.Default.GetString(recdata);

                switch (commandCode)
                {
                    case CommandCode.MultiPointStateReading:
                        // Index 5 holds the status character and each index from 6 on holds one
                        // point as '0' or '1'. The last three characters are never read as values.
                        for (int i = 5; i < recdata_Str.Length - 3; i++)
                        {
                            // Any status other than '0' ends the loop before any point is stored,
                            // so the result stays empty.
                            if (i == 5)
                            {
                                // 위치항목의 개수를 구하는데 개수가 1개보다 많으면 0x32, 1개한 경우에는 0x30
                                // H1300711 102,1910

                                if (recdata_Str[i].ToString() != "0") { break; }
                            }
                            else
                            {
                                // 주소항목과 해당하는 값을 Dictionary객체에 넣어준다.
                                // 여기서 읽어들인 값은 0과 1이다.
                                if (!pointValue.ContainsKey(startPoint.Substring(0, 1) + string.Format("{0:0000}", int.Parse(startPoint.Substring(1, 4)) + (i - 6))))
                                    pointValue.Add(startPoint.Substring(0, 1) + string.Format("{0:0000}", int.Parse(startPoint.Substring(1, 4)) + (i - 6)), recdata_Str[i].ToString());
                                else
                                    pointValue[startPoint.Substring(0, 1) + string.Format("{0:0000}", int.Parse(startPoint.Substring(1, 4)) + (i - 6))] =recdata_Str[i].ToString();
                            }
                        }

                        break;

                    case CommandCode.MultiPointBufferStateReading:

                        // 프로토콜 헤더외에 가져온 값이 없으면 그냥 넘어간다.
                        if (recdata_Str.Length < 6) { break; }

                        // 위치항목의 개수를 구하는데 개수가 1개보다 많으면 0x32, 1개한 경우에는 0x30
                        if (recdata_Str[5].ToString() != "0") { break; }

                        // Each value takes 4 characters when startPoint has 6 characters and 8
                        // otherwise. A reply must be exactly 6 header plus 3 trailer characters
                        // longer than the values. For example, startPoint "D00100" with length 2
                        // needs a reply of 2*4 + 9 = 17 characters. Any other size yields an empty
                        // table.
                        if (length * (startPoint.Length == 6 ? 4 : 8) == recdata_Str.Length - 9)
                        {
                            for (int i = 0; i < length; i++)
                            {
                                string PointValue = "";
                                for (int j = 1; j <= (startPoint.Length == 6 ? 4 : 8); j++)
                                {
                                    // Value i starts at index 6 + i * width, just after the status
                                    // character at index 5.
                                    PointValue += recdata_Str[i * (startPoint.Length == 6 ? 4 : 8) + 5 + j].ToString();
                                }

                                // 주소항목과 해당하는 값을 Dictionary객체에 넣어준다.
                                // 4바이트로 구성 된 경우 6글자로 구성

                                if (startPoint.Length == 6)
                                {
                                    if (!pointValue.ContainsKey(startPoint.Substring(0, 1) + string.Format("{0:00000}", int.Parse(startPoint.Substring(1, 5)) + i)))
                                        pointValue.Add(startPoint.Substring(0, 1) + string.Format("{0:00000}", int.Parse(startPoint.Substring(1, 5)) + i), PointValue);
                                    else
                                        pointValue[startPoint.Substring(0, 1) + string.Format("{0:00000}", int.Parse(startPoint.Substring(1, 5)) + i)] = PointValue;
                                }
                                else
                                {
                                    // In the 8-character form the prefix is two letters and
                                    // addresses step by 2, so each value spans two consecutive
                                    // addresses.
                                    if (!pointValue.ContainsKey(startPoint.Substring(0, 2) + string.Format("{0:00000}", int.Parse(startPoint.Substring(2, 5)) + i * 2)))
                                        pointValue.Add(startPoint.Substring(0, 2) + string.Format("{0:00000}", int.Parse(startPoint.Substring(2, 5)) + i * 2), PointValue);
                                    else
                                        pointValue[startPoint.Substring(0, 2) + string.Format("{0:00000}", int.Parse(startPoint.Substring(2, 5)) + i * 2)] = PointValue;
                                }
                            }
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
            }

            // Parse errors, such as a non-numeric startPoint or an unexpected command code, are
            // logged and return whatever has been collected so far.
            return pointValue;
        }

        /// <summary>
        /// strPointAddress is a comma-separated list whose item lengths set each value's width: 5
        /// characters read 1, 6 read 4, 7 read 8. Values are read back to back in list order
        /// starting at index 6.
        /// </summary>
        public Dictionary<string, string> GetMixedPointValue(byte[] recdata, CommandCode commandCode, string strPointAddress)
        {
            Dictionary<string, string> pointValue = new Dictionary<string, string>();

            try
            {
                string recdata_Str = Encoding.Default.GetString(recdata);

                switch (commandCode)
                {
                    case CommandCode.MixedReading:

                        // 프로토콜 헤더외에 가져온 값이 없으면 그냥 넘어간다.
                        if (recdata_Str.Length < 6) { break; }

                        // 위치항목의 개수를 구하는데 개수가 1개보다 많으면 0x32, 1개한 경우에는 0x30
                        if (recdata_Str[5].ToString() != "0") { break; }

                        string[] strItems = strPointAddress.Split(',');

                        // 받아오는 값의 총 길이를 구한다.
                        int length = 0;
                        for (int i = 0; i < strItems.Length; i++)
                        {
                            // Items of any other length count as zero width and are skipped below,
                            // so they take no place in the reply.
                            length += strItems[i].Length == 5 ? 1 : (strItems[i].Length == 6 ? 4 : (strItems[i].Length == 7 ? 8 : 0));
                        }

                        // The reply must be exactly 6 header plus 3 trailer characters longer than
                        // all the values together; otherwise nothing is returned.
                        if (length + 9 == recdata_Str.Length)
                        {
                            int idx = 5 + 1;

                            for (int i = 0; i < strItems.Length; i++)
                            {
                                // strItems[i].Length에서 1을 뺀 이유는 감시항목의 시작주소에 S, Q, X등의 글자가 
                                // 포함되어 있으므로 제외시키고 실제 주소값에 대한 글자수를 다시 구해준다.
                                if (strItems[i].Length == 5)
                                {
                                    // Dictionary객체에 입력한다.
                                    if (!pointValue.ContainsKey(strItems[i]))
                                    {
                                        pointValue.Add(strItems[i], recdata_Str.Substring(idx, 1));
                                    }
                                    else
                                    {
                                        // A repeated address keeps the later value, but idx still
                                        // advances past both values.
                                        pointValue[strItems[i]] = recdata_Str.Substring(idx, 1);
                                    }

                                    idx += 1;
                                }
                                else if (strItems[i].Length == 6)
                                {
                                    // Dictionary객체에 입력한다.
                                    if (!pointValue.ContainsKey(strItems[i]))
                                    {
                                        pointValue.Add(strItems[i], recdata_Str.Substring(idx, 4));
                                    }
                                    else
                                    {
                                        pointValue[strItems[i]] = recdata_Str.Substring(idx, 4);
                                    }

                                    idx += 4;
                                }
                                else if (strItems[i].Length == 7)
                                {
                                    // Dictionary객체에 입력한다.
                                    if (!pointValue.ContainsKey(strItems[i]))
                                    {
                                        pointValue.Add(strItems[i], recdata_Str.Substring(idx, 8));
                                    }
                                    else
                                    {
                                        pointValue[strItems[i]] = recdata_Str.Substring(idx, 8);
                                    }

                                    idx += 8;
                                }
                            }
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
            }

            return pointValue;
        }

        public string GetSeriesPointValue(byte[] recdata)
        {
            // Code stays "0" if an exception is thrown, so a parsing failure reads the same as
            // success.
            string Code = "0";

            try
            {
                string recdata_Str = Encoding.Default.GetString(recdata);

                // 해당되는 기기가 반응이 없는 경우는 9byte, 통신에이상이 있는 경우 0x3100FF030x30으로 보내준다.
                // 성공(0x3001020F), 해당되는 기기가 반응이 없는 경우(0x3101020E), 명령형식을 Mixed Reading과 Multi Point Bit Reading명령과 혼합하여 사용할 경우(0x3401020B),
                // 감시장치의 쓰기액세스 규정영역을 초과하는 경우(0x3402030A), 감시장치의 ID번호가 서로 다른감장치를 접속할 경우(0x34050308), 단말장치 또는 컴퓨터링크 모듈에 대하여 정지유도상태(X4)에 따르는 출력을 요구받고 있는 경우(0x35060307), 
                // 제어요구를 접수한 시점에서 장치가「&」와 같이 처리할 수 없는 상태에 있을 경우(0x37070304), 완전 2중화의 계기 시스템에서 현재 사용중인 쪽의 계기(계)에 대하여 해당되는 기기가 반응이 없는 경우의 확인요구를 보낸 경우(0x38080303)
                if (recdata_Str.Length == 9)
                {
                    // A 9-character reply carries its status at index 5, and "0" means success. A
                    // reply of any other length is reported as "100".
                    if (recdata_Str[5].ToString() == "0")
                    {
                        Code = "0";
                    }
                    else
                    {
                        Code = recdata_Str[5].ToString();
                    }
                }
                else
                {
                    Code = "100"; // 해당되는 기기가 반응이 없는 경우(통신에러)
                }

            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
            }

            return Code;
        }

        public string GetMixedPointValue(byte[] recdata)
        {
            // Code stays "0" if an exception is thrown, so a parsing failure reads the same as
            // success.
            string Code = "0";

            try
            {
                string recdata_Str = Encoding.Default.GetString(recdata);

                // 해당되는 기기가 반응이 없는 경우는 9byte, 통신에이상이 있는 경우 0x3100FF030x30으로 보내준다.
                // 성공(0x3001020F), 해당되는 기기가 반응이 없는 경우(0x3101020E), 명령형식을 Mixed Reading과 Multi Point Bit Reading명령과 혼합하여 사용할 경우(0x3401020B),
                // 감시장치의 쓰기액세스 규정영역을 초과하는 경우(0x3402030A), 감시장치의 ID번호가 서로 다른감장치를 접속할 경우(0x34050308), 단말장치 또는 컴퓨터링크 모듈에 대하여 정지유도상태(X4)에 따르는 출력을 요구받고 있는 경우(0x35060307), 
                // 제어요구를 접수한 시점에서 장치가「&」와 같이 처리할 수 없는 상태에 있을 경우(0x37070304), 완전 2중화의 계기 시스템에서 현재 사용중인 쪽의 계기(계)에 대하여 해당되는 기기가 반응이 없는 경우의 확인요구를 보낸 경우(0x38080303)
                if (recdata_Str.Length == 9)
                {
                    // A 9-character reply carries its status at index 5, and "0" means success. A
                    // reply of any other length is reported as "100".
                    if (recdata_Str[5].ToString() == "0")
                    {
                        Code = "0";
                    }
                    else
                    {
                        // ex) 0x3100FF0330x30
                        Code = recdata_Str[5].ToString();
                    }
                }
                else
                {
                    // 해당되는 기기가 반응이 없는 경우(통신에러)
                    Code = "100";
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
            }
            return Code;
        }

        public string LoopBack(byte[] recdata)
        {
            string Code = "";

            try
            {
                string recdata_Str = Encoding.Default.GetString(recdata);

                // Returns the echoed text between the 5-character header and the 3-character
                // trailer. The reply must be longer than 8 characters to contain any echo.
                if (recdata_Str.Length > 8)
                {
                    Code = recdata_Str.Substring(5, recdata_Str.Length - 8);
                }
                else
                {
                    Code = "";
                }

            }
            catch (Exception ex)
            {
                Code = "";

                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
            }

            return Code;
        }
    }
}
