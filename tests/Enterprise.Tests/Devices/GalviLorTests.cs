/*
 * Runs the GalviLor ScanWeight plug-in as MEF exports it, on a free loopback port, and plays the
 * measurer with a raw TCP socket. Each test gets a fresh plug-in from the constructor, and Dispose
 * stops it. Frames the plug-in decodes reach the received queue through the callback given to
 * Start, and log output is kept in memory so a dropped frame can be seen. Connect checks the
 * greeting read from every new connection, SendFrame writes a 4-byte length and then the UTF-8
 * JSON, and Receive reads an exact byte count for replies.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Common;
using Common.Model;
using GalviLor;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace Enterprise.Tests.Devices
{
    /// <summary>The GalviLor ScanWeight plug-in, imported through MEF as a host would, fed by a loopback client playing the volume measurer.</summary>
    [Collection("WinForms")] // one WinForms user at a time: Mono crashes when two threads start it together
    public class GalviLorTests : IDisposable
    {
        private readonly ScanWeight plugin;
        /// <summary>
        /// Filled by the plug-in's callback; tests take from it with a timeout, so a missing frame
        /// fails the test instead of hanging it.
        /// </summary>
        private readonly BlockingCollection<WeightData> received = new BlockingCollection<WeightData>();
        /// <summary>
        /// Keeps only the message text, so tests can match log lines by their prefix.
        /// </summary>
        private readonly MemoryTarget log = new MemoryTarget { Layout = "${message}" };

        public GalviLorTests()
        {
            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(log);
            // Replaces the process-wide NLog configuration, so every logger writes into this
            // test's memory target.
            NLog.LogManager.Configuration = config;

            var container = new CompositionContainer(new AssemblyCatalog(typeof(GalviLor_Impl).Assembly));
            plugin = container.GetExportedValue<ScanWeight>();
            // Port 0 lets the OS pick a free port; the listener is stopped again so that the
            // plug-in can bind that port itself.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            plugin.Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // received.Add is called for each decoded frame.
            plugin.Start(received.Add);
        }

        public void Dispose() => plugin.Stop();

        private Socket Connect()
        {
            var client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = 5000 };
            client.Connect(IPAddress.Loopback, plugin.Port);
            // The greeting is 21 bytes of UTF-8 text followed by a 4-byte int holding that byte
            // count, the same text-then-length layout that replies from Send use.
            byte[] greeting = Receive(client, 21 + 4);
            Assert.Equal("服务端发送信息", Encoding.UTF8.GetString(greeting, 0, 21));
            Assert.Equal(21, BitConverter.ToInt32(greeting, 21));
            return client;
        }

        private static byte[] Receive(Socket client, int count)
        {
            var buffer = new byte[count];
            // One Receive call may return fewer bytes than asked, so reading loops until count
            // bytes have arrived.
            for (int got = 0; got < count;)
            {
                int n = client.Receive(buffer, got, count - got, SocketFlags.None);
                // Receiving 0 bytes means the plug-in closed the connection; throwing keeps the
                // loop from spinning forever.
                if (n == 0) throw new SocketException((int)SocketError.ConnectionReset);
                got += n;
            }
            return buffer;
        }

        private static void SendFrame(Socket client, string json)
        {
            byte[] body = Encoding.UTF8.GetBytes(json);
            // The length prefix comes from BitConverter, so it is 4 bytes in the host's byte
            // order.
            client.Send(BitConverter.GetBytes(body.Length));
            client.Send(body);
        }

        [Fact]
        public void ALengthPrefixedJsonFrameBecomesWeightData()
        {
            Assert.Equal("torvitec_体积", plugin.Name);
            using (var client = Connect())
            {
                // The width is sent as a JSON string and the other sizes as numbers, so both forms
                // must parse.
                SendFrame(client, "{\"packageNo\":\"SF1234567890\",\"ImageFile\":\"/img/1.jpg\",\"packageLength\":412.3,"
                    + "\"packageWidth\":\"301\",\"packageHeight\":150.01,\"packageWeight\":1234.5}");
                Assert.True(received.TryTake(out WeightData data, 5000));
                Assert.Equal("SF1234567890", data.Barcode);
                Assert.Equal("/img/1.jpg", data.Image);
                // Sizes and weight are rounded up to whole numbers: 412.3 → 413, 150.01 → 151 and
                // 1234.5 → 1235, while 301 stays 301.
                Assert.Equal(new[] { 413m, 301m, 151m, 1235m }, new[] { data.Length, data.Width, data.Height, data.Weight });

                // a frame without dimensions gives zeros; the reply reaches the measurer as text then its length
                SendFrame(client, "{\"packageNo\":\"YT1\",\"ImageFile\":\"\"}");
                Assert.True(received.TryTake(out data, 5000));
                Assert.Equal(new[] { 0m, 0m, 0m, 0m }, new[] { data.Length, data.Width, data.Height, data.Weight });
                // The reply "1" arrives as its single UTF-8 byte followed by the int 1.
                plugin.Send("1");
                byte[] reply = Receive(client, 1 + 4);
                Assert.Equal("1", Encoding.UTF8.GetString(reply, 0, 1));
                Assert.Equal(1, BitConverter.ToInt32(reply, 1));
            }
        }

        [Fact]
        public void AHeaderInPiecesAndAReconnectedMeasurerAreServed()
        {
            using (var first = Connect())
            {
                // the length prefix comes in two receives
                byte[] body = Encoding.UTF8.GetBytes("{\"packageNo\":\"SF1\",\"ImageFile\":\"\"}");
                byte[] header = BitConverter.GetBytes(body.Length);
                // The first 2 of the 4 header bytes go out alone, and the pause makes them likely
                // to arrive in a separate receive, so the plug-in must wait for the rest of the
                // header.
                first.Send(header, 0, 2, SocketFlags.None);
                Thread.Sleep(200);
                first.Send(header, 2, 2, SocketFlags.None);
                first.Send(body);
                Assert.True(received.TryTake(out WeightData data, 5000));
                Assert.Equal("SF1", data.Barcode);
            }

            // the measurer reconnects: the reply goes to the live connection
            using (var second = Connect())
            {
                // Gives the plug-in time to take up the new connection before Send, so the reply
                // goes to the second socket and not the closed first one.
                Thread.Sleep(300);
                plugin.Send("1");
                Assert.Equal("1", Encoding.UTF8.GetString(Receive(second, 1 + 4), 0, 1));
            }
        }

        [Fact]
        public void AFrameWithoutPackageNoIsLoggedAndDropped()
        {
            using (var client = Connect())
            {
                SendFrame(client, "{\"ImageFile\":\"/img/2.jpg\",\"packageWeight\":100}");
                // Polls up to 100 × 50 ms, about 5 seconds, for a log line that starts with the
                // plug-in's receive-error prefix.
                for (int i = 0; i < 100 && !log.Logs.Any(l => l.StartsWith("接收数据报错")); i++)
                    Thread.Sleep(50);
                Assert.Contains(log.Logs, l => l.StartsWith("接收数据报错"));
                // Besides being logged, the frame without packageNo must not reach the callback.
                Assert.False(received.TryTake(out _, 300));
            }
        }
    }
}
