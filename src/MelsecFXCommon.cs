/*
 * Builds ASCII request frames for a Melsec station and turns the ASCII replies back into point
 * values and status codes. ConvertCode wraps a command string in the frame header; the other
 * methods decode a reply with Encoding.Default and check the four-character end code at index 18,
 * where "0000" means success and data begins at index 22. Every method catches its own exceptions,
 * logs them and returns an empty array, an empty or partial dictionary, or a code string instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DeviceService.Log;

namespace DeviceService
{
    class MelsecFXCommon
    {
        public byte[] ConvertCode(string StationNO, string strValue)
        {
            try
            {
                // The hex length counts the four "0010" characters plus the command, so a
                // 20-character strValue gives "0018".
                string strSend = "5000" + StationNO + (strValue.Length + 4).ToString("X4") + "0010" + strValue;

                byte[] sendData = System.Text.Encoding.Default.GetBytes(strSend);

                return sendData;
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);

                return new byte[0];
            }
        }

        /// <summary>
        /// Returns address-to-value pairs taken from the reply; if the end code is not "0000" or
        /// the reply holds no data, the dictionary comes back empty.
        /// </summary>
        public Dictionary<string, string> GetSeriesPointValue(byte[] recdata, CommandCode commandCode, string startPoint, int length)
        {
            Dictionary<string, string> pointValue = new Dictionary<string, string>();

            try
            {
                string recdata_Str = Encoding.Default.GetString(recdata);

                switch (commandCode)
                {
                    case CommandCode.MultiPointStateReading:

                        // The end code sits at characters 18–21, and "0000" means success. Data
                        // starts at index 22.
                        if (recdata_Str.Length > 22)
                        {
                            // 주소항목과 해당하는 값을 Dictionary객체에 넣어준다.
                            // 캐패시터 Y는 Octal표기법을 적용해야 하기 때문에 배제시키고, 입력은 X만 적용한다.
                            if (recdata_Str.Substring(18, 4) == "0000")
                            {
                                // In bit reading, each character after the header is one point
                                // value, so the number of entries follows the reply length rather
                                // than the length argument.
                                for (int i = 22; i < recdata_Str.Length; i++)
                                {
                                    // The key keeps the first two characters of startPoint and
                                    // adds the offset to the number after them, padded to six
                                    // digits; "AB100" gives "AB000100", "AB000101" and so on.
                                    pointValue.Add(startPoint.Substring(0, 2) + string.Format("{0:000000}", int.Parse(startPoint.Substring(2, startPoint.Length - 2)) + (i - 22)), recdata_Str[i].ToString());
                                }
                            }
                        }

                        break;

                    case CommandCode.MultiPointBufferStateReading:

                        // 프로토콜 헤더외에 가져온 값이 없으면 그냥 넘어간다.
                        if (recdata_Str.Length > 22)
                        {
                            // 주소항목과 해당하는 값을 Dictionary객체에 넣어준다.
                            // 4바이트로 구성 된 경우 14글자로 구성
                            if (recdata_Str.Substring(18, 4) == "0000")
                            {
                                // The text before the first '*' chooses the word size: longer than
                                // one character means 8-character values, otherwise 4-character
                                // values.
                                string[] strRegistryData = startPoint.Split('*');

                                // RegistryData가 D389100이라면 strRegistryData[0]은 D3891내용중 D389100만 분리시키고, 만약 D3891만 strRegistryData[0]에 D3891만 남는다.
                                if (strRegistryData.Length > 0)
                                {
                                    // D389100
                                    if (strRegistryData[0].Length > 1)
                                    {
                                        for (int i = 0; i < length; i++)
                                        {
                                            // A value is added only when the reply holds all 8 of
                                            // its characters, so a short reply yields fewer
                                            // entries instead of an exception.
                                            if (recdata_Str.Length >= 22 + (i + 1) * 8)
                                            {
                                                // For "DD*100" the keys are "DD*000100", "DD*000102"
                                                // and so on, because each 8-character value steps
                                                // the address by 2.
                                                pointValue.Add(startPoint.Substring(0, 3) + string.Format("{0:000000}", int.Parse(startPoint.Substring(3, startPoint.Length - 3)) + i * 2), recdata_Str.Substring(22 + i * 8, 8));
                                            }
                                        }
                                    }
                                    // D3891
                                    else
                                    {
                                        for (int i = 0; i < length; i++)
                                        {
                                            if (recdata_Str.Length >= 22 + (i + 1) * 4)
                                            {
                                                // For "D*100" the keys are "D*000100", "D*000101"
                                                // and so on, one address per 4-character value.
                                                pointValue.Add(startPoint.Substring(0, 2) + string.Format("{0:000000}", int.Parse(startPoint.Substring(2, startPoint.Length - 2)) + i), recdata_Str.Substring(22 + i * 4, 4));
                                            }
                                        }
                                    }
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

        /// <summary>
        /// Returns "0" only for a reply of at least 22 characters whose end code is "0000", and
        /// "100" otherwise; if decoding throws, the starting "0" is returned.
        /// </summary>
        public string GetSeriesPointValue(byte[] recdata)
        {
            string Code = "0";

            try
            {
                string recdata_Str = Encoding.Default.GetString(recdata);

                // 송신 된 데이터에 오류가 없으면 "0000" 16진값이 넘어온다.
                if (recdata_Str.Length >= 22)
                {
                    if (recdata_Str.Substring(18, 4) == "0000")
                    {
                        Code = "0";
                    }
                    else
                    {
                        Code = "100";
                    }
                }
                else
                {
                    // A reply too short to hold the end code is a communication error.
                    Code = "100";
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
            }

            return Code;
        }

        public string LoopBack(byte[] recdata, string startPoint)
        {
            string Code = "";

            try
            {
                string recdata_Str = Encoding.Default.GetString(recdata);

                // The reply must hold the end code, four more characters and the echoed text, so a
                // five-character startPoint needs at least 31 characters.
                if (recdata_Str.Length >= 22 + startPoint.Length + 4)
                {
                    if (recdata_Str.Substring(18, 4) == "0000")
                    {
                        // The echo is read after skipping the four characters at indexes 22 to 25
                        // and has the same length as startPoint.
                        Code = recdata_Str.Substring(26, startPoint.Length);
                    }
                    else
                    {
                        Code = "";
                    }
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
