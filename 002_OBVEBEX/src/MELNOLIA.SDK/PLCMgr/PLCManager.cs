/*
 * Drives a PLC over a serial port by writing fixed or partly computed ASCII command frames and
 * reading back fixed-length replies that carry hex-digit status words. The command methods only
 * discard both serial buffers and write a frame, and they read no acknowledgement. The query
 * methods write a request, sleep a fixed time, read once and turn hex characters into bit strings
 * or lists. Query failures are logged and replaced by empty or all-zero defaults, so callers get
 * no exception. Only SortingGoods and GetMenuStatus open a closed port themselves; the other
 * methods expect an open port.
 */
using System;

using System.IO.Ports;

using System.Collections.Generic;


using System.Text;




using System.Threading;


using log4net;






using MELNOLIA.SDK.Log;

namespace MELNOLIA.SDK.PLCMgr
{
	public class PLCManager
	{
		public PLCManager()
		{
			DeviceMonitor.RunDeviceMonitor();
		}

		/// <summary>
		/// Sends one of six fixed frames selected by code, and does nothing when the port is null.
		/// Any code other than "1" to "4" or "88" falls to the default frame. Nothing is read back,
		/// so the caller cannot tell whether the PLC accepted the frame.
		/// </summary>
		public void SortingGoods(SerialPort serialPort, string code)
		{
			if (serialPort == null) return;
			if (!serialPort.IsOpen)
			{
				serialPort.Open();
			}
			byte[] buffer = null;

			switch(code)
			{
				case "1":  buffer = new byte[] { 0x02, 0x31, 0x31, 0x31, 0x32, 0x43, 0x30, 0x32, 0x30, 0x31, 0x30, 0x30, 0x03, 0x32, 0x45 };break;
				case "2":  buffer = new byte[] { 0x02, 0x31, 0x31, 0x31, 0x32, 0x43, 0x30, 0x32, 0x30, 0x32, 0x30, 0x30, 0x03, 0x32, 0x46 };break;
				case "3":  buffer = new byte[] { 0x02, 0x31, 0x31, 0x31, 0x32, 0x43, 0x30, 0x32, 0x30, 0x33, 0x30, 0x30, 0x03, 0x33, 0x30 };break;
				case "4":  buffer = new byte[] { 0x02, 0x31, 0x31, 0x31, 0x32, 0x43, 0x30, 0x32, 0x30, 0x34, 0x30, 0x30, 0x03, 0x33, 0x31 };break;
                case "88": buffer = new byte[] { 0x02, 0x31, 0x31, 0x31, 0x32, 0x43, 0x30, 0x32, 0x38, 0x38, 0x30, 0x30, 0x03, 0x33, 0x44 }; break;
				default:   buffer = new byte[] { 0x02, 0x31, 0x31, 0x31, 0x32, 0x43, 0x30, 0x32, 0x30, 0x35, 0x30, 0x30, 0x03, 0x33, 0x32 };break;
			}
			// Clearing both buffers first keeps stale bytes from an earlier exchange out of this
			// one.
			serialPort.DiscardInBuffer();
			serialPort.DiscardOutBuffer();
			serialPort.Write(buffer, 0, buffer.Length);
		}

		//作用是获取取液口放置试剂状态，返回值最多五个，长度为0表示接收数据超时，plc连接异常
		public List<int> GetChannelStatus(SerialPort serialPort)
		{
			// Returns channel numbers 1 to 5 in ascending order for each set status bit. An empty
			// list means the read or parse failed, and the error is logged. The 60 ms sleep is the
			// only wait before one Read, so a reply that arrives late or in parts gives too few
			// bytes and ends in an exception or wrong bits.
			List<int> list = new List<int>();
			try
			{
				string[] array = new string[8];
				byte[] buffer = new byte[]
				{
					2,
					48,
					49,
					49,
					54,
					56,
					48,
					54,
					3,
					54,
					57
				};
				serialPort.DiscardInBuffer();
				serialPort.DiscardOutBuffer();
				serialPort.Write(buffer, 0, buffer.Length);
				Thread.Sleep(60);
				byte[] array2 = new byte[12];
				serialPort.Read(array2, 0, array2.Length);
				// Skips the first reply byte and keeps the next eight characters, each read as one
				// hex digit.
				string text = Encoding.ASCII.GetString(array2).Substring(1, 8);
				for (int i = 0; i < 8; i++)
				{
					string str = text.Substring(i, 1);
					int value = Convert.ToInt32(str, 16);
					array[i] = Convert.ToString(value, 2);
					// Pads each digit to four binary characters, the same as PadLeft(4, '0'), so
					// that position 3 is always the lowest bit and position 0 the highest.
					if (array[i].Length == 1)
					{
						array[i] = "000" + array[i];
					}
					else if (array[i].Length == 2)
					{
						array[i] = "00" + array[i];
					}
					else if (array[i].Length == 3)
					{
						array[i] = "0" + array[i];
					}
				}
				// Digit 5 carries channels 1 to 4 from its lowest bit up, and the lowest bit of
				// digit 4 carries channel 5. Example: digit 5 = '9' becomes "1001", which adds
				// channels 1 and 4.
				if (array[5].Substring(3, 1) == "1")
				{
					list.Add(1);
				}
				if (array[5].Substring(2, 1) == "1")
				{
					list.Add(2);
				}
				if (array[5].Substring(1, 1) == "1")
				{
					list.Add(3);
				}
				if (array[5].Substring(0, 1) == "1")
				{
					list.Add(4);
				}
				if (array[4].Substring(3, 1) == "1")
				{
					list.Add(5);
				}
			}
			catch (Exception ex2)
			{
				// A failure here can follow a partial parse, but the list is filled only after all
				// eight digits parse, so it is empty or complete.
				Logger.LOG_ERROR.Error(ex2) ;
			}
			return list;
		}

        /// <summary>
        /// Same request and channel decoding as the overload above, and it also reports carStatus.
        /// carStatus stays false on any failure, as well as when its bit is clear.
        /// </summary>
        public List<int> GetChannelStatus(SerialPort serialPort,out bool carStatus)
        {
            List<int> list = new List<int>();
            carStatus = false;
            try
            {
                string[] array = new string[8];
                byte[] buffer = { 0x02, 0x30, 0x31, 0x31, 0x36, 0x38, 0x30, 0x36, 0x03, 0x36, 0x39 };
                serialPort.DiscardInBuffer();
                serialPort.DiscardOutBuffer();
                serialPort.Write(buffer, 0, buffer.Length);
                Thread.Sleep(60);
                byte[] array2 = new byte[12];
                serialPort.Read(array2, 0, array2.Length);
                string text = Encoding.ASCII.GetString(array2).Substring(1, 8);
                for (int i = 0; i < 8; i++)
                {
                    string str = text.Substring(i, 1);
                    int value = Convert.ToInt32(str, 16);
                    array[i] = Convert.ToString(value, 2);
                    if (array[i].Length == 1)
                    {
                        array[i] = "000" + array[i];
                    }
                    else if (array[i].Length == 2)
                    {
                        array[i] = "00" + array[i];
                    }
                    else if (array[i].Length == 3)
                    {
                        array[i] = "0" + array[i];
                    }
                }
                if (array[5].Substring(3, 1) == "1")
                {
                    list.Add(1);
                }
                if (array[5].Substring(2, 1) == "1")
                {
                    list.Add(2);
                }
                if (array[5].Substring(1, 1) == "1")
                {
                    list.Add(3);
                }
                if (array[5].Substring(0, 1) == "1")
                {
                    list.Add(4);
                }
                if (array[4].Substring(3, 1) == "1")
                {
                    list.Add(5);
				}

				// Position 2 of the first digit is the bit of value 2. Example: '2' or '3' becomes
				// "0010" or "0011" and sets carStatus.
				if (array[0].Substring(2, 1) == "1")
				{
					carStatus = true;
				}
			}	
            catch (Exception ex2)
            {
                Logger.LOG_ERROR.Error(ex2);
			}
			return list;
		}

		/// <summary>
		/// Returns five '0'/'1' characters where index 0 is the lowest bit of reply byte 3. It
		/// returns "00000" for a null port or when the read throws.
		/// </summary>
		public string GetMenuStatus(SerialPort serialPort)
		{
            if (serialPort == null) return "00000";
            if (!serialPort.IsOpen)
            {
                serialPort.Open();
            }
            string text = "";
			try
			{
				byte[] buffer = new byte[]
				{
					1,
					2,
					0,
					0,
					0,
					8,
					121,
					204
				};
				serialPort.DiscardInBuffer();
                serialPort.DiscardOutBuffer();
				serialPort.Write(buffer, 0, buffer.Length);
				Thread.Sleep(120);
				byte[] array = new byte[6];
				serialPort.Read(array, 0, array.Length);
				// Formatting as hex and parsing it back yields the same number as the byte itself.
				int num = Convert.ToInt32(array[3].ToString("X"), 16);
				string text2 = Convert.ToString(num, 2).PadLeft(5, '0');
				// Reverses the padded binary string. Example: byte 0x06 gives "110", padded
				// "00110", reversed "01100". A byte above 31 has more than five bits, so the
				// result is then longer than five characters.
				for (int i = 1; i <= text2.Length; i++)
				{
					int index = text2.Length - i;
					text += text2[index];
				}
			}
			catch (Exception ex)
			{
				Logger.LOG_ERROR.Error(ex) ;
			}
			if (string.IsNullOrEmpty(text))
			{
				text = "00000";
			}
			return text;
		}



        /// <summary>
        /// Builds a frame from a template by writing portNo as uppercase hex into bytes 8 and 9 and
        /// then adding a two-character checksum. Example: 10 gives "A", which replaces only byte 9,
        /// while 26 gives "1A", which fills bytes 8 and 9. A value of three or more hex digits
        /// leaves the template digits as they are. It returns true as soon as the write finishes.
        /// </summary>
        public bool Sort(SerialPort serialPort, int portNo)
        {
            byte[] array = new byte[]
            {
                2,
                49,
                49,
                49,
                50,
                67,
                48,
                50,
                48,
                0,
                48,
                48,
                3,
                0,
                0
            };
            byte[] bytes = Encoding.Default.GetBytes(Convert.ToString(portNo, 16).ToUpper());
            if (bytes.Length == 1)
            {
                array[9] = bytes[0];
            }
            else if (bytes.Length == 2)
            {
                array[8] = bytes[0];
                array[9] = bytes[1];
            }
            // The checksum is the sum of bytes 1 to 12, the span between the leading 2 and the 3
            // at index 12.
            int num = 0;
            for (int i = 1; i <= 12; i++)
            {
                num += (int)array[i];
            }
            // Keeps the last two of three hex digits. Example: a sum of 0x2E5 gives "2E5", so 'E'
            // and '5' are written. A sum below 0x100 has only two digits, so reading index 2
            // throws.
            byte[] bytes2 = Encoding.Default.GetBytes(num.ToString("X"));
            array[13] = bytes2[1];
            array[14] = bytes2[2];
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            serialPort.Write(array, 0, array.Length);
            return true;
        }

        //升取液高度指令
        public bool SetHeight(SerialPort serialPort, int height)
        {
            // Uses the same digit placement and checksum scheme as Sort, over a different
            // template, with height written as hex into bytes 8 and 9.
            byte[] array = new byte[]
            {
                2,
                49,
                49,
                49,
                51,
                48,
                48,
                50,
                48,
                48,
                48,
                48,
                3,
                49,
                66
            };
            byte[] bytes = Encoding.Default.GetBytes(Convert.ToString(height, 16).ToUpper());
            if (bytes.Length == 1)
            {
                array[9] = bytes[0];
            }
            else if (bytes.Length == 2)
            {
                array[8] = bytes[0];
                array[9] = bytes[1];
            }
            int num = 0;
            for (int i = 1; i <= 12; i++)
            {
                num += (int)array[i];
            }
            byte[] bytes2 = Encoding.Default.GetBytes(num.ToString("X"));
            array[13] = bytes2[1];
            array[14] = bytes2[2];
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            serialPort.Write(array, 0, array.Length);
            return true;
        }

		/// <summary>
		/// Reads six 16-bit registers and returns them as 16-character bit strings under the keys
		/// D180 to D185. It falls back to all-zero strings when nothing was parsed.
		/// </summary>
		public Dictionary<string, string> GetPlcData(SerialPort serialPort)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			try
			{
				string[] array = new string[8];
				byte[] buffer = new byte[]
				{
					2,
					48,
					49,
					49,
					54,
					56,
					48,
					67,
					3,
					55,
					54
				};
				serialPort.DiscardInBuffer();
				serialPort.DiscardOutBuffer();
				serialPort.Write(buffer, 0, buffer.Length);
				byte[] array2 = new byte[28];
				Thread.Sleep(80);
				int num = serialPort.Read(array2, 0, array2.Length);
				// Decodes only when one Read returns at least 28 bytes. Otherwise the dictionary
				// stays empty and gets the zero defaults below.
				if (num >= 28)
				{
					string text = Encoding.ASCII.GetString(array2);
					// Each register is four hex characters from offset 1, stepping by 4. The two
					// byte pairs are swapped, each digit is expanded to four bits and the string
					// is reversed so that index 0 is bit 0. Example: "3412" becomes "1234", then
					// "0001001000110100", then "0010110001001000".
					string text2 = text.Substring(1, 4);
					text2 = text2.Substring(2, 2) + text2.Substring(0, 2);
					string text3 = "";
					for (int i = 0; i < text2.Length; i++)
					{
						string str = text2.Substring(i, 1);
						int value = Convert.ToInt32(str, 16);
						string str2 = Convert.ToString(value, 2).PadLeft(4, '0');
						text3 += str2;
					}
					string text4 = "";
					for (int j = 1; j <= text3.Length; j++)
					{
						int index = text3.Length - j;
						text4 += text3[index];
					}
					result.Add("D180", text4);
					text2 = text.Substring(5, 4);
					text2 = text2.Substring(2, 2) + text2.Substring(0, 2);
					text3 = "";
					for (int k = 0; k < text2.Length; k++)
					{
						string str3 = text2.Substring(k, 1);
						int value2 = Convert.ToInt32(str3, 16);
						string str4 = Convert.ToString(value2, 2).PadLeft(4, '0');
						text3 += str4;
					}
					text4 = "";
					for (int l = 1; l <= text3.Length; l++)
					{
						int index2 = text3.Length - l;
						text4 += text3[index2];
					}
					result.Add("D181", text4);
					text2 = text.Substring(9, 4);
					text2 = text2.Substring(2, 2) + text2.Substring(0, 2);
					text3 = "";
					for (int m = 0; m < text2.Length; m++)
					{
						string str5 = text2.Substring(m, 1);
						int value3 = Convert.ToInt32(str5, 16);
						string str6 = Convert.ToString(value3, 2).PadLeft(4, '0');
						text3 += str6;
					}
					text4 = "";
					for (int n = 1; n <= text3.Length; n++)
					{
						int index3 = text3.Length - n;
						text4 += text3[index3];
					}
					result.Add("D182", text4);
					text2 = text.Substring(13, 4);
					text2 = text2.Substring(2, 2) + text2.Substring(0, 2);
					text3 = "";
					for (int num2 = 0; num2 < text2.Length; num2++)
					{
						string str7 = text2.Substring(num2, 1);
						int value4 = Convert.ToInt32(str7, 16);
						string str8 = Convert.ToString(value4, 2).PadLeft(4, '0');
						text3 += str8;
					}
					text4 = "";
					for (int num3 = 1; num3 <= text3.Length; num3++)
					{
						int index4 = text3.Length - num3;
						text4 += text3[index4];
					}
					result.Add("D183", text4);
					text2 = text.Substring(17, 4);
					text2 = text2.Substring(2, 2) + text2.Substring(0, 2);
					text3 = "";
					for (int num4 = 0; num4 < text2.Length; num4++)
					{
						string str9 = text2.Substring(num4, 1);
						int value5 = Convert.ToInt32(str9, 16);
						string str10 = Convert.ToString(value5, 2).PadLeft(4, '0');
						text3 += str10;
					}
					text4 = "";
					for (int num5 = 1; num5 <= text3.Length; num5++)
					{
						int index5 = text3.Length - num5;
						text4 += text3[index5];
					}
					result.Add("D184", text4);
					text2 = text.Substring(21, 4);
					text2 = text2.Substring(2, 2) + text2.Substring(0, 2);
					text3 = "";
					for (int num6 = 0; num6 < text2.Length; num6++)
					{
						string str11 = text2.Substring(num6, 1);
						int value6 = Convert.ToInt32(str11, 16);
						string str12 = Convert.ToString(value6, 2).PadLeft(4, '0');
						text3 += str12;
					}
					text4 = "";
					for (int num7 = 1; num7 <= text3.Length; num7++)
					{
						int index6 = text3.Length - num7;
						text4 += text3[index6];
					}
					result.Add("D185", text4);
				}
			}
			catch (Exception ex)
			{
				Logger.LOG_ERROR.Error(ex) ;
			}
			// The defaults apply only when nothing was added. An exception partway through returns
			// the registers decoded up to that point.
			if (result.Count == 0)
			{
				result.Add("D180", "0000000000000000");
				result.Add("D181", "0000000000000000");
				result.Add("D182", "0000000000000000");
				result.Add("D183", "0000000000000000");
				result.Add("D184", "0000000000000000");
				result.Add("D185", "0000000000000000");
			}
			return result;
		}

		/// <summary>
		/// Sends one of two fixed frames, chosen by isRun, with no checksum computed and no reply
		/// read.
		/// </summary>
		public void Reset(SerialPort serialPort, bool isRun)
		{
			byte[] array = new byte[]
			{
				2,
				49,
				49,
				49,
				52,
				48,
				48,
				50,
				48,
				50,
				48,
				48,
				3,
				49,
				69
			};
			if (isRun)
			{
				array = new byte[]
				{
					2,
					49,
					49,
					49,
					52,
					48,
					48,
					50,
					48,
					51,
					48,
					48,
					3,
					49,
					70
				};
			}
			serialPort.DiscardInBuffer();
			serialPort.DiscardOutBuffer();
			serialPort.Write(array, 0, array.Length);
		}

		/// <summary>
		/// Returns true when the bit of value 2 in the first reply digit is set. A reply shorter
		/// than 16 bytes gives "0000" and so false, and any exception is logged and returns false.
		/// </summary>
		public bool GetPLCStatus(SerialPort serialPort1)
		{
			try
			{
				string s = "";
				string[] array = new string[8];
				byte[] buffer = new byte[]
				{
					2,
					48,
					49,
					49,
					54,
					56,
					48,
					54,
					3,
					54,
					57
				};
				serialPort1.DiscardInBuffer();
				serialPort1.DiscardOutBuffer();
				serialPort1.Write(buffer, 0, buffer.Length);
				byte[] array2 = new byte[16];
				Thread.Sleep(80);
				int num = serialPort1.Read(array2, 0, array2.Length);
				
				// Pads the single hex digit to four binary characters so position 2 is the bit of
				// value 2. Example: '6' becomes "0110", which returns true.
				if (num >= 16)
				{
					string @string = Encoding.ASCII.GetString(array2);
					string str = @string.Substring(1, 1);
					int value = Convert.ToInt32(str, 16);
					s = Convert.ToString(value, 2);
					if (s.Length == 1)
					{
						s = "000" + s;
					}
					else if (s.Length == 2)
					{
						s = "00" + s;
					}
					else if (s.Length == 3)
					{
						s = "0" + s;
					}
				}
				if (s == "")
				{
					s = "0000";
				}
				string text = s.Substring(2, 1);
				if (!(text == "0"))
				{
					return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				Logger.LOG_ERROR.Error(ex) ;
				return false;
			}
		}
	}
}
