// Stands in for the parcel scale's indicator: it streams the weight on the serial line all the time, in the "011@A 0123400" format or the reversed-digit "=432100" (BH) format.
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace SerialDevices
{
    public sealed class ScaleSimulator : IDisposable
    {
        private const int FrameMs = 20, MaxUnread = 512;
        private readonly PseudoTerminal line = new PseudoTerminal();
        private readonly Thread thread;
        private readonly bool bh;
        private volatile bool running = true;
        private readonly object locker = new object();
        private int from, to;
        private long settleStart, settleMs;

        /// <summary>The port name WeightManager's SerialPort opens.</summary>
        public string PortName => line.PortName;

        /// <param name="bhFormat">true: "=" + the weight's digits reversed; false: "011@A" (stable) / "011@@" (moving) + weight × 100.</param>
        public ScaleSimulator(bool bhFormat = false)
        {
            bh = bhFormat;
            thread = new Thread(Run) { IsBackground = true, Name = "ScaleSimulator" };
            thread.Start();
        }

        /// <summary>Puts a load of grams on the platform; the reading moves there evenly over settleMs, then holds.</summary>
        public void Place(int grams, int settleMs = 0)
        {
            lock (locker)
            {
                from = Current(out _);
                to = grams;
                settleStart = Stopwatch.GetTimestamp();
                this.settleMs = settleMs;
            }
        }

        private int Current(out bool stable)
        {
            lock (locker)
            {
                double elapsed = (Stopwatch.GetTimestamp() - settleStart) * 1000.0 / Stopwatch.Frequency;
                stable = elapsed >= settleMs;
                return stable ? to : (int)(from + (to - from) * elapsed / settleMs);
            }
        }

        private void Run()
        {
            while (running)
            {
                int grams = Current(out bool stable);
                string frame = bh
                    ? "=" + Reverse((grams < 0 ? "-" : "") + Math.Abs(grams).ToString("D6"))
                    : string.Format("011@{0} {1:D7}\r\n", stable ? 'A' : '@', grams * 100);
                // a real indicator just keeps sending; here the line keeps only the latest half-second or so
                if (line.Unread < MaxUnread)
                    line.Write(Encoding.ASCII.GetBytes(frame));
                Thread.Sleep(FrameMs);
            }
        }

        private static string Reverse(string s)
        {
            char[] chars = s.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        public void Dispose()
        {
            running = false;
            thread.Join();
            line.Dispose();
        }
    }
}
