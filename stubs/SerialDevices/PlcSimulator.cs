// Stands in for the sorting line's Mitsubishi FX PLC (ASCII frames STX cmd addr count [data] ETX sum on its D registers) and its Modbus-RTU menu-button board, on one serial line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;

namespace SerialDevices
{
    /// <summary>
    /// Answers the frames PLCManager sends: reads of D registers, writes to them (ACK, or NAK for a bad frame), and the
    /// Modbus "read discrete inputs" of the menu buttons. Register D n lives at byte address 0x1000 + 2n, low byte first.
    /// </summary>
    public sealed class PlcSimulator : IDisposable
    {
        private const byte STX = 0x02, ETX = 0x03, ACK = 0x06, NAK = 0x15;
        private readonly PseudoTerminal line = new PseudoTerminal();
        private readonly byte[] memory = new byte[0x2000];
        private readonly List<byte> pending = new List<byte>();
        private readonly Thread thread;
        private volatile bool running = true;

        /// <summary>The port name PLCManager's SerialPort opens.</summary>
        public string PortName => line.PortName;

        /// <summary>The eight menu-button inputs the Modbus board reports, bit 0 = button 1.</summary>
        public byte MenuInputs { get; set; }

        public PlcSimulator()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "PlcSimulator" };
            thread.Start();
        }

        public int this[int d]
        {
            get { lock (memory) return memory[0x1000 + 2 * d] | memory[0x1000 + 2 * d + 1] << 8; }
            set { lock (memory) { memory[0x1000 + 2 * d] = (byte)value; memory[0x1000 + 2 * d + 1] = (byte)(value >> 8); } }
        }

        private void Run()
        {
            while (running)
            {
                byte[] data = line.Read(50);
                pending.AddRange(data);
                while (pending.Count > 0 && Answer()) { }
            }
        }

        /// <summary>Answers the frame at the start of the input; false when it is not complete yet.</summary>
        private bool Answer()
        {
            if (pending[0] == 0x01)
            {
                if (pending.Count < 8)
                    return false;
                byte[] request = Take(8);
                if (request[1] == 0x02 && Crc(request, 6) == (request[6] | request[7] << 8))
                    Send(new byte[] { 0x01, 0x02, 0x01, MenuInputs });
                return true;
            }
            if (pending[0] != STX)
            {
                pending.RemoveAt(0);
                return true;
            }
            int etx = pending.IndexOf(ETX);
            if (etx < 0 || pending.Count < etx + 3)
                return false;
            string frame = Encoding.ASCII.GetString(Take(etx + 3));
            string body = frame.Substring(1, etx - 1);
            int sum = 0;
            for (int i = 1; i <= etx; i++)
                sum += frame[i];
            if (!Hex(frame.Substring(etx + 1, 2), out int check) || check != (sum & 0xFF) || body.Length < 7
                || !Hex(body.Substring(1, 4), out int address) || !Hex(body.Substring(5, 2), out int count)
                || address + count > memory.Length)
            {
                line.Write(new[] { NAK });
                return true;
            }
            if (body[0] == '0' && body.Length == 7)
            {
                var reply = new StringBuilder().Append((char)STX);
                lock (memory)
                    for (int i = 0; i < count; i++)
                        reply.Append(memory[address + i].ToString("X2"));
                reply.Append((char)ETX);
                int replySum = 0;
                for (int i = 1; i < reply.Length; i++)
                    replySum += reply[i];
                reply.Append((replySum & 0xFF).ToString("X2"));
                line.Write(Encoding.ASCII.GetBytes(reply.ToString()));
                return true;
            }
            if (body[0] == '1' && body.Length == 7 + 2 * count)
            {
                var values = new byte[count];
                for (int i = 0; i < count; i++)
                {
                    if (!Hex(body.Substring(7 + 2 * i, 2), out int value))
                    {
                        line.Write(new[] { NAK });
                        return true;
                    }
                    values[i] = (byte)value;
                }
                lock (memory)
                    Array.Copy(values, 0, memory, address, count);
                line.Write(new[] { ACK });
                return true;
            }
            line.Write(new[] { NAK });
            return true;
        }

        private byte[] Take(int n)
        {
            byte[] taken = pending.GetRange(0, n).ToArray();
            pending.RemoveRange(0, n);
            return taken;
        }

        private void Send(byte[] modbus)
        {
            int crc = Crc(modbus, modbus.Length);
            var frame = new byte[modbus.Length + 2];
            modbus.CopyTo(frame, 0);
            frame[modbus.Length] = (byte)crc;
            frame[modbus.Length + 1] = (byte)(crc >> 8);
            line.Write(frame);
        }

        private static bool Hex(string s, out int value)
        {
            return int.TryParse(s, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
        }

        private static int Crc(byte[] data, int length)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return crc;
        }

        public void Dispose()
        {
            running = false;
            thread.Join();
            line.Dispose();
        }
    }
}
