/*
 * Reads weights through WeightManager from a ScaleSimulator that streams on a pseudo-terminal.
 * Each test has its own simulator and opened SerialPort, and using blocks dispose both. Place sets
 * the weight the simulator streams. The tests check GetWeight, GetWeight2, GetWeightData and the
 * BH-format reader, including how unsettled frames and a port that was never opened are handled.
 */
using System.IO.Ports;
using MELNOLIA.SDK.WeightMgr;
using SerialDevices;
using Xunit;

namespace Enterprise.Tests.Devices
{
    /// <summary>WeightManager against the scale stand-in streaming on a pseudo-terminal.</summary>
    public class WeightManagerTests
    {
        private static SerialPort Open(ScaleSimulator scale)
        {
            // The one-second read timeout stops a read from blocking the test when no frame comes.
            var port = new SerialPort(scale.PortName, 9600) { ReadTimeout = 1000 };
            port.Open();
            return port;
        }

        [Fact]
        public void GetWeightReadsTheStreamedGrams()
        {
            using (var scale = new ScaleSimulator())
            using (var port = Open(scale))
            {
                scale.Place(1234);
                Assert.Equal(1234, new WeightManager().GetWeight(port));
            }
        }

        [Fact]
        public void GetWeightWaitsUntilTheScaleSettles()
        {
            using (var scale = new ScaleSimulator())
            using (var port = Open(scale))
            {
                // With a second argument the simulator first streams unsettled frames; GetWeight
                // must still end on the settled 2500.
                scale.Place(2500, 1200);
                Assert.Equal(2500, new WeightManager().GetWeight(port));
            }
        }

        [Fact]
        public void GetWeight2CountsOnlyStableFrames()
        {
            using (var scale = new ScaleSimulator())
            using (var port = Open(scale))
            {
                var manager = new WeightManager();
                scale.Place(800, 5000);  // still moving: "011@@" frames only
                // GetWeight2 counts only stable frames, so it gives 0 while every frame is still
                // moving.
                Assert.Equal(0, manager.GetWeight2(port));
                // GetWeightData returns a weight even from moving frames, so it does not check
                // stability.
                Assert.NotEqual(0, manager.GetWeightData(port));
                scale.Place(800);
                Assert.Equal(800, manager.GetWeight2(port));
            }
        }

        [Fact]
        public void GetWeightDataByBHReadsReversedDigits()
        {
            using (var scale = new ScaleSimulator(bhFormat: true))
            using (var port = Open(scale))
            {
                scale.Place(1234);
                Assert.Equal(1234, new WeightManager().GetWeightDataByBH(port));
            }
        }

        [Fact]
        public void AClosedPortWeighsNothing()
        {
            using (var scale = new ScaleSimulator())
            {
                // This port is never opened, and both readers return 0 instead of throwing.
                var port = new SerialPort(scale.PortName, 9600);
                Assert.Equal(0, new WeightManager().GetWeightData(port));
                Assert.Equal(0, new WeightManager().GetWeight2(port));
            }
        }
    }
}
