/*
 * The PLC and scale simulators each expose a serial port, and the host opens it at 9600 baud as
 * real hardware would be. The plug-in's callback pushes each WeightData into a BlockingCollection,
 * which lets the main thread wait for it. The code read by the scanner and the grams from the
 * scale then travel in the measurer's message, so the steps must run in this order. The plug-in is
 * stopped before the using blocks dispose the form, ports and simulators.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition.Hosting;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Common;
using Common.Model;
using MELNOLIA.SDK.PLCMgr;
using MELNOLIA.SDK.ScanMgr;
using MELNOLIA.SDK.WeightMgr;
using MVIDCodeReaderNet;
using SerialDevices;

namespace GalviLorHost
{
    /// <summary>
    /// Does a host's part: imports the ScanWeight plug-in from this folder, weighs a parcel, reads its code, asks the PLC for
    /// free channels and sorts it, then plays the volume measurer sending the parcel to the plug-in and prints the WeightData.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            using (var plc = new PlcSimulator())
            using (var scale = new ScaleSimulator())
            using (var machinePort = new SerialPort(plc.PortName, 9600) { ReadTimeout = 1000 })
            using (var weightPort = new SerialPort(scale.PortName, 9600) { ReadTimeout = 1000 })
            using (var form = new Form())
            using (var picture = new PictureBox { Parent = form })
            {
                machinePort.Open();
                weightPort.Open();

                // The catalog holds only GalviLor.dll from the base directory. GetExportedValue
                // throws unless exactly one ScanWeight export is found.
                var container = new CompositionContainer(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "GalviLor.dll"));
                ScanWeight plugin = container.GetExportedValue<ScanWeight>();
                var received = new BlockingCollection<WeightData>();
                // The callback may run on the plug-in's own thread, so it only prints and queues
                // the data.
                plugin.Start(data =>
                {
                    Console.WriteLine("WeightData: {0} {1}x{2}x{3} mm {4} g image {5}", data.Barcode, data.Length, data.Width, data.Height, data.Weight, data.Image);
                    received.Add(data);
                });
                Console.WriteLine("plug-in {0} listening on {1}:{2}", plugin.Name, plugin.IP, plugin.Port);

                // The simulated scale is loaded before GetWeight reads weightPort.
                scale.Place(1234, 500);
                int grams = new WeightManager().GetWeight(weightPort);
                Console.WriteLine("scale: {0} g", grams);

                _ = form.Handle; // the code reader shows its frames through the window's thread
                _ = picture.Handle;
                var scanner = new ScanManager1();
                scanner.OpenDevice(picture, true);
                // The code must be placed before UpdateAndParsePicture takes the frame that shows
                // it.
                CodeReaderScene.Place("SF1234567890");
                string code = scanner.UpdateAndParsePicture();
                scanner.CloseDevice();
                Console.WriteLine("code reader: {0}", code);

                // The simulator's register is set before GetChannelStatus reads it through
                // machinePort.
                plc[181] = 0b00101;
                var manager = new PLCManager();
                Console.WriteLine("PLC channels: {0}", string.Join(",", manager.GetChannelStatus(machinePort, out bool car)));
                manager.SortingGoods(machinePort, "3");
                // The pause gives the simulator time to act on the sort command before D150 is
                // read.
                System.Threading.Thread.Sleep(100);
                Console.WriteLine("PLC sorted to exit D150={0}", plc[150]);

                using (var measurer = new TcpClient())
                {
                    measurer.Connect(IPAddress.Loopback, plugin.Port);
                    // The scanned code and the scale's grams go into the message beside fixed
                    // sizes of 412.3 x 301 x 150.2 mm.
                    byte[] json = Encoding.UTF8.GetBytes("{\"packageNo\":\"" + code + "\",\"ImageFile\":\"parcel.jpg\",\"packageLength\":412.3,"
                        + "\"packageWidth\":301,\"packageHeight\":150.2,\"packageWeight\":" + grams + "}");
                    // Each message is framed by a 4-byte length in the machine's byte order,
                    // little-endian on x86 and x64, followed by the UTF-8 body.
                    measurer.GetStream().Write(BitConverter.GetBytes(json.Length), 0, 4);
                    measurer.GetStream().Write(json, 0, json.Length);
                    // This waits up to 5 s for the callback and then goes on even if none came.
                    received.TryTake(out _, 5000);
                    plugin.Send("1");
                }
                plugin.Stop();
            }
        }
    }
}
