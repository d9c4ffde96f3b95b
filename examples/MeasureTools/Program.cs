/*
 * One PMLoader measurement runs on a background thread. UpdatePMEvent hands the result back
 * through a ManualResetEvent, and the main thread prints the box size. The main thread then runs
 * FrmSetting in a message loop that a timer may close. destroyPM is called on both the failure and
 * the normal exit path.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using MELNOLIA.Measure.Tools;

namespace MeasureTools
{
    /// <summary>
    /// 用法：MeasureTools.exe [长 宽 高(mm)] [--close 秒]
    /// 通过 PMLoader 测量一次并打印尺寸，再打开参数设置窗口（--close 给出秒数时自动关闭）。
    /// 在 stubs/Percipio 替身上运行时，先把给定的箱子放到替身的台面上。
    /// </summary>
    internal static class Program
    {
        [DllImport("PercipioPackageMeasure-Singlemt.dll")]
        private static extern void StandInSetBox(float sizeX, float sizeY, float sizeZ, float left, float top, float right, float bottom);

        [STAThread]
        private static int Main(string[] args)
        {
            // Gives -1 when "--close" is absent.
            int closeAfter = Array.IndexOf(args, "--close");
            float[] box = { 400, 300, 200 };
            // Reading stops at three numbers, at the end of args, or at "--close". For example,
            // "500 --close 3" sets only box[0] = 500 and keeps 300 and 200.
            for (int i = 0; i < 3 && i < args.Length && i != closeAfter; i++)
                box[i] = float.Parse(args[i], CultureInfo.InvariantCulture);
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                StandInSetBox(box[0], box[1], box[2], 50, 50, 50, 50);

            var measured = new ManualResetEvent(false);
            AllData data = new AllData();
            PMLoader.UpdateStatusEvent += msg => Console.WriteLine(msg);
            // data is assigned before Set, so the waiting thread sees the new value.
            PMLoader.UpdatePMEvent += d => { data = d; measured.Set(); };
            PMLoader.initPM();
            new Thread(PMLoader.loadPM) { IsBackground = true }.Start();
            // This polls while isExit() is true, at most 50 × 100 ms = 5 s, and continues either
            // way.
            for (int i = 0; i < 50 && PMLoader.isExit(); i++)
                Thread.Sleep(100);
            Thread.Sleep(600); // CalcOnce 不接受半秒内的再次触发
            PMLoader.CalcOnce();
            // Without a result within 5 s the program exits with code 1.
            if (!measured.WaitOne(5000))
            {
                Console.WriteLine("no measurement");
                PMLoader.destroyPM();
                return 1;
            }
            Console.WriteLine("size: {0} x {1} x {2} mm", data.boxSize.sizeX, data.boxSize.sizeY, data.boxSize.sizeZ);

            var form = new FrmSetting();
            if (closeAfter >= 0 && closeAfter + 1 < args.Length)
            {
                // The argument is in seconds, so "--close 3" gives 3000 ms. The WinForms timer
                // ticks on the UI thread, and starting it in Shown counts from when the form
                // appears.
                var timer = new System.Windows.Forms.Timer { Interval = 1000 * int.Parse(args[closeAfter + 1]) };
                timer.Tick += (s, e) => form.Close();
                form.Shown += (s, e) => timer.Start();
            }
            Application.Run(form);
            PMLoader.destroyPM();
            return 0;
        }
    }
}
