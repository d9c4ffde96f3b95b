/*
 * Reads weights from a scale over a serial port and turns them into integer values. Two text
 * formats are parsed: newline-separated lines containing "011@A" or "011@@" whose last
 * space-separated field is a number, and '='-separated fields that are reversed before parsing.
 * GetWeightData and GetWeightDataByBH each take one sample. GetWeight, GetWeight1, GetWeightQuick
 * and GetWeightByBH repeat sampling until the readings agree within WeightLimit, then return the
 * largest. All instances share the static WeightLimit, which the constructor may replace from the
 * "weightLimit" key in the "sdkConfig" section.
 */
using MELNOLIA.SDK.Kit;
using MELNOLIA.SDK.Log;
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;

namespace MELNOLIA.SDK.WeightMgr
{
    public class WeightManager
    {
        /// <summary>
        /// Maximum allowed spread between readings before one is accepted; it is static, so the
        /// last constructed instance's setting applies to all instances.
        /// </summary>
        private static int WeightLimit = 1;
        public WeightManager()
        {
            //启动设备监听
            DeviceMonitor.RunDeviceMonitor();
            string weightLimit = IniKit.Read("sdkConfig", "weightLimit", "");
            if (!string.IsNullOrEmpty(weightLimit))
            {
                int limit = 0;
                if (int.TryParse(weightLimit, out limit))
                {
                    // Values below 1 are ignored, but the parsed value is still logged.
                    if (limit >= 1)
                        WeightLimit = limit;

                    Logger.LOG_INFO.InfoFormat("称重精度设置{0}克", limit);
                }
            }
        }

        /// <summary>
        /// Each matching line contributes its last field divided by 100 using integer division. For
        /// example, "... 011@A 12345\r" gives 123. The result is the most frequent value, and ties
        /// go to the value seen first because GroupBy keeps first-occurrence order and
        /// OrderByDescending is stable. With no usable line the result is 0.
        /// </summary>
        public int GetWeight(byte[] dataBytes)
        {
            int result = 0;
            var weightList = new System.Collections.Generic.List<int>();
            string weightStr = Encoding.ASCII.GetString(dataBytes);
            foreach (string s in weightStr.Split('\n'))
            {
                if (s.Contains("011@A") || s.Contains("011@@"))
                {
                    string[] enchery = s.Replace("\r", "").Split(' ');
                    var value = enchery[enchery.Length - 1];
                    int weight = 0;
                    if (int.TryParse(value, out weight))
                    {
                        int newWeight = weight / 100;
                        weightList.Add(newWeight);
                    }
                }
            }

            if (weightList.Any())
                result = weightList.GroupBy(x => x)
              .OrderByDescending(x => x.Count()).First().Key;
            return result;
        }


        /// <summary>
        /// Loops with no attempt limit until three consecutive samples differ by at most
        /// WeightLimit, then returns the maximum. With WeightLimit 1, samples 100, 102, 101 give a
        /// spread of 2 and are retried, while 100, 101, 101 return 101. A closed port makes every
        /// sample 0, so it returns 0.
        /// </summary>
        public int GetWeight(SerialPort serialPort)
        {
            do
            {
                int weight1 = GetWeightData(serialPort);
                int weight2 = GetWeightData(serialPort);
                int weight3 = GetWeightData(serialPort);

                int maxWeight = 0;
                int minWeight = 0;
                if (weight2 > weight1)
                {
                    maxWeight = weight2;
                    minWeight = weight1;

                    if (weight3 > maxWeight)
                    {
                        maxWeight = weight3;
                    }

                    if (weight3 < minWeight)
                    {
                        minWeight = weight3;
                    }
                }
                else
                {
                    maxWeight = weight1;
                    minWeight = weight2;

                    if (weight3 > maxWeight)
                    {
                        maxWeight = weight3;
                    }

                    if (weight3 < minWeight)
                    {
                        minWeight = weight3;
                    }
                }

                int webtValue = maxWeight - minWeight;
                if (webtValue <= WeightLimit)
                {
                    int sendVal = maxWeight;
                    return sendVal;
                }
            } while (true);
        }


        /// <summary>
        /// Same as the three-sample GetWeight overload, but only two samples must agree within
        /// WeightLimit.
        /// </summary>
        public int GetWeight1(SerialPort serialPort)
        {
            do
            {
                int weight1 = GetWeightData(serialPort);
                int weight2 = GetWeightData(serialPort);

                int maxWeight = 0, minWeight = 0;
                if (weight2 > weight1)
                {
                    maxWeight = weight2;
                    minWeight = weight1;
                }
                else
                {
                    maxWeight = weight1;
                    minWeight = weight2;
                }

                int webtValue = maxWeight - minWeight;
                if (webtValue <= WeightLimit)
                {
                    int sendVal = maxWeight;
                    return sendVal;
                }
            } while (true);
        }

        /// <summary>
        /// Discards both buffers and then waits 150 ms, so the read sees only data that arrived
        /// after the call. Read may return fewer than 128 bytes, and the unfilled bytes stay zero.
        /// Returns 0 for a closed port or any exception.
        /// </summary>
        public int GetWeightData(SerialPort serialPort)
        {
            if (!serialPort.IsOpen)
                return 0;
            int weight = 0;
            try
            {
                serialPort.DiscardInBuffer();
                serialPort.DiscardOutBuffer();
                byte[] dataBytes = new byte[128];
                System.Threading.Thread.Sleep(150);
                serialPort.Read(dataBytes, 0, 128);
                weight = GetWeight(dataBytes);
            }
            catch
            {
                return 0;
            }




            return weight;
        }



        /// <summary>
        /// Single-shot variant with a 1 MiB buffer that accepts only "011@A" lines; it parses like
        /// GetWeight(byte[]) and returns 0 on a closed port or any exception.
        /// </summary>
        public int GetWeight2(SerialPort serialPort)
        {
            if (!serialPort.IsOpen)
                return 0;

            int result = 0;
            try
            {
                serialPort.DiscardInBuffer();
                serialPort.DiscardOutBuffer();
                byte[] dataBytes = new byte[1048576];
                System.Threading.Thread.Sleep(150);
                serialPort.Read(dataBytes, 0, dataBytes.Length);
                result = 0;
                var weightList = new System.Collections.Generic.List<int>();
                string weightStr = Encoding.ASCII.GetString(dataBytes);
                foreach (string s in weightStr.Split('\n'))
                {
                    if (s.Contains("011@A"))
                    {
                        string[] enchery = s.Replace("\r", "").Split(' ');

                        var value = enchery[enchery.Length - 1];
                        int weight = 0;
                        if (int.TryParse(value, out weight))
                        {
                            int newWeight = weight / 100;
                            weightList.Add(newWeight);
                        }
                    }
                }

                if (weightList.Any())
                    result = weightList.GroupBy(x => x)
                  .OrderByDescending(x => x.Count()).First().Key;
            }
            catch
            {
                return 0;
            }
            return result;
        }

        /// <summary>
        /// Accepts two samples when they differ by at most the larger of 2 and WeightLimit, so it
        /// never waits for a tighter match than 2.
        /// </summary>
        public int GetWeightQuick(SerialPort serialPort)
        {
            do
            {
                int weight1 = GetWeightData(serialPort);
                int weight2 = GetWeightData(serialPort);

                int maxWeight = 0, minWeight = 0;
                if (weight2 > weight1)
                {
                    maxWeight = weight2;
                    minWeight = weight1;
                }
                else
                {
                    maxWeight = weight1;
                    minWeight = weight2;
                }

                int webtValue = maxWeight - minWeight;
                if (webtValue <= 2 || webtValue <= WeightLimit)
                {
                    int sendVal = maxWeight;
                    return sendVal;
                }
            } while (true);
        }

        /// <summary>
        /// Same three-sample agreement loop as GetWeight(SerialPort), but it takes its samples from
        /// GetWeightDataByBH.
        /// </summary>
        public int GetWeightByBH(SerialPort serialPort)
        {
            do
            {
                int weight1 = GetWeightDataByBH(serialPort);
                int weight2 = GetWeightDataByBH(serialPort);
                int weight3 = GetWeightDataByBH(serialPort);

                int maxWeight = 0;
                int minWeight = 0;
                if (weight2 > weight1)
                {
                    maxWeight = weight2;
                    minWeight = weight1;

                    if (weight3 > maxWeight)
                    {
                        maxWeight = weight3;
                    }

                    if (weight3 < minWeight)
                    {
                        minWeight = weight3;
                    }
                }
                else
                {
                    maxWeight = weight1;
                    minWeight = weight2;

                    if (weight3 > maxWeight)
                    {
                        maxWeight = weight3;
                    }

                    if (weight3 < minWeight)
                    {
                        minWeight = weight3;
                    }
                }

                int webtValue = maxWeight - minWeight;
                if (webtValue <= WeightLimit)
                {
                    int sendVal = maxWeight;
                    return sendVal;
                }
            } while (true);
        }

        /// <summary>
        /// Unlike GetWeightData, it neither checks IsOpen nor discards buffers, and exceptions from
        /// Read or int.Parse reach the caller.
        /// </summary>
        public int GetWeightDataByBH(SerialPort serialPort)
        {
            byte[] dataBytes = new byte[1024];
            System.Threading.Thread.Sleep(150);
            serialPort.Read(dataBytes, 0, 1024);

            string asciidata = Encoding.Default.GetString(dataBytes);
            System.Collections.Generic.List<int> weightList = new System.Collections.Generic.List<int>();

            // Fields that are empty, contain a NUL from the unfilled buffer, or contain '-' are
            // skipped. The rest are reversed and parsed, so "0521" becomes 1250. The largest value
            // is returned, or 0 if no field qualifies.
            foreach (string s in asciidata.Split(new char[] { '=' }))
            {
                if (!string.IsNullOrEmpty(s) && !s.Contains("\0") && !s.Contains("-"))
                {
                    char[] charArray = s.ToCharArray();
                    Array.Reverse(charArray);
                    int weight = int.Parse(new string(charArray));
                    weightList.Add(weight);
                }
            }

            if (weightList.Any())
                return weightList.Max();
            else
                return 0;
        }
    }
}
