using System;
using System.IO.Ports;
using System.Threading;
using MELNOLIA.SDK.PLCMgr;
using SerialDevices;
using Xunit;

namespace Enterprise.Tests.Devices
{
    /// <summary>PLCManager against the PLC stand-in on a pseudo-terminal (Mono opens it through libptyshim.so, see devices.runsettings).</summary>
    public class PlcManagerTests : IDisposable
    {
        private readonly PlcSimulator plc = new PlcSimulator();
        private readonly SerialPort port;
        private readonly PLCManager manager = new PLCManager();

        public PlcManagerTests()
        {
            // One-second timeouts stop a failed exchange from blocking the test.
            port = new SerialPort(plc.PortName, 9600) { ReadTimeout = 1000, WriteTimeout = 1000 };
            port.Open();
        }

        public void Dispose()
        {
            port.Close();
            plc.Dispose();
        }

        /// <summary>Gives a written frame time to cross the line (the manager does not wait for the PLC's ACK), then reads the register.</summary>
        private int AfterWrite(int register, int expected)
        {
            for (int i = 0; i < 20 && plc[register] != expected; i++)
                Thread.Sleep(50);
            return plc[register];
        }

        [Fact]
        public void ChannelStatusListsTheOccupiedChannelsAndTheCar()
        {
            // Register 181 has one bit per channel, with bit 0 for channel 1, so 0b10011 means
            // channels 1, 2 and 5.
            plc[181] = 0b10011; // channels 1, 2 and 5
            // Bit 5 of register 180 signals the car.
            plc[180] = 1 << 5;  // car present

            Assert.Equal(new[] { 1, 2, 5 }, manager.GetChannelStatus(port, out bool car));
            Assert.True(car);
            // The overload without the out parameter returns the same channel list.
            Assert.Equal(new[] { 1, 2, 5 }, manager.GetChannelStatus(port));

            plc[180] = 0;
            plc[181] = 0b01100;
            Assert.Equal(new[] { 3, 4 }, manager.GetChannelStatus(port, out car));
            Assert.False(car);
            // GetPLCStatus follows bit 5 of register 180: false once it is cleared here, true when
            // it is set in a later test.
            Assert.False(manager.GetPLCStatus(port));
        }

        [Fact]
        public void SortingGoodsWritesTheExitToD150()
        {
            manager.SortingGoods(port, "3");
            Assert.Equal(3, AfterWrite(150, 3));
            manager.SortingGoods(port, "88");
            // "88" is written as 0x88, so the exit text is read as hexadecimal digits, not as
            // decimal 88.
            Assert.Equal(0x88, AfterWrite(150, 0x88));
            manager.SortingGoods(port, "no such exit"); // anything else goes to exit 5
            Assert.Equal(5, AfterWrite(150, 5));
        }

        [Fact]
        public void SortHeightAndResetWriteTheirRegisters()
        {
            Assert.True(manager.Sort(port, 18));
            Assert.Equal(18, AfterWrite(150, 18));
            Assert.True(manager.SetHeight(port, 200));
            Assert.Equal(200, AfterWrite(152, 200));
            manager.Reset(port, true);
            // Reset(true) writes 3 to register 160, and Reset(false) writes 2.
            Assert.Equal(3, AfterWrite(160, 3));
            manager.Reset(port, false);
            Assert.Equal(2, AfterWrite(160, 2));
        }

        [Fact]
        public void PlcDataAndMenuStatusReadBitsLowestFirst()
        {
            plc[180] = 1 << 5;
            plc[185] = 0x8001;
            plc.MenuInputs = 0b00101;

            var data = manager.GetPlcData(port);
            // Each register is shown as 16 characters with bit 0 first, so 1 << 5 puts the "1" in
            // the sixth place.
            Assert.Equal("0000010000000000", data["D180"]);
            Assert.Equal("1000000000000001", data["D185"]);
            Assert.True(manager.GetPLCStatus(port));
            // Menu inputs also read lowest bit first: 0b00101 gives "10100".
            Assert.Equal("10100", manager.GetMenuStatus(port));
        }

        [Fact]
        public void TheScaleOnThePlcPortReadsAsNoChannelsAndNoCar()
        {
            // a wrongly wired port: the answers are not PLC frames (a silent line is not tested: Mono restarts the
            // read timeout after every GC signal, so under load it may never expire)
            using (var scale = new ScaleSimulator())
            using (var line = new SerialPort(scale.PortName, 9600) { ReadTimeout = 1000 })
            {
                line.Open();
                // Answers that are not PLC frames must give an empty list and no car, not an
                // exception.
                Assert.Empty(manager.GetChannelStatus(line, out bool car));
                Assert.False(car);
                Assert.Equal("0000000000000000", manager.GetPlcData(line)["D180"]);
            }
        }
    }
}
