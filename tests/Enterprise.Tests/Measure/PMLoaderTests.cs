/*
 * Uses PMLoader's static API directly. Property writes are read back by id, and a load loop runs
 * on its own thread between initPM and destroyPM. The second test raises CalcOnce while the box is
 * over the operator's side and expects a status message with no measurement. It then moves the box
 * in and waits for UpdatePMEvent to deliver the data. Event handlers and the standing-position
 * mask are static, so finally undoes each of them.
 */
using System.Threading;
using MELNOLIA.Measure.Tools;
using MELNOLIA.SDK.Measure.Percipio;
using Xunit;

namespace Enterprise.Tests.Measure
{
    [Collection(PercipioStandIn.Collection)]
    public class PMLoaderTests
    {
        [Fact]
        public void PropertiesWrittenAreReadBack()
        {
            // Each write returns true on success and stores the value under its property id; the
            // reads below fetch the same ids.
            Assert.True(PMLoader.writeInt32Property(0x30040105, 9));
            Assert.True(PMLoader.writeBoolProperty(0x30040117, true));
            Assert.True(PMLoader.writeFloatProperty(0x3004010A, 0.35f));
            Assert.True(PMLoader.writeFixedSizeComp(0x30040126, new FixedSizeComp { xDirection = 1.5f, yDirection = -2f, zDirection = 3f }));
            Assert.True(PMLoader.writeRoiRect(0x30040103, new CvRect { x = 170, y = 130, w = 300, h = 220 }));

            int height = 0;
            bool onlyInArea = false;
            float cut = 0;
            var comp = new FixedSizeComp();
            var rect = new CvRect();
            // Reads fill their ref arguments and return true on success.
            Assert.True(PMLoader.readInt32Property(0x30040105, ref height));
            Assert.True(PMLoader.readBoolProperty(0x30040117, ref onlyInArea));
            Assert.True(PMLoader.readFloatProperty(0x3004010A, ref cut));
            Assert.True(PMLoader.readFixedSizeComp(0x30040126, ref comp));
            Assert.True(PMLoader.readRoiRect(0x30040103, ref rect));
            Assert.Equal(9, height);
            Assert.True(onlyInArea);
            Assert.Equal(0.35f, cut);
            Assert.Equal(new[] { 1.5f, -2f, 3f }, new[] { comp.xDirection, comp.yDirection, comp.zDirection });
            Assert.Equal(new[] { 170, 130, 300, 220 }, new[] { rect.x, rect.y, rect.w, rect.h });

            // Writing false after true checks that a read reflects the latest write, not only the
            // first.
            Assert.True(PMLoader.writeBoolProperty(0x30040117, false));
            Assert.True(PMLoader.readBoolProperty(0x30040117, ref onlyInArea));
            Assert.False(onlyInArea);
        }

        [Fact]
        public void LoadPMMeasuresOnCalcOnceAndWaitsWhileTheBoxIsOverTheStandingSide()
        {
            string status = null;
            AllData? measured = null;
            UpdateStatusMessageDelegate onStatus = msg => status = msg;
            UpdatePMDelegate onPM = d => measured = d;
            PMLoader.UpdateStatusEvent += onStatus;
            PMLoader.UpdatePMEvent += onPM;
            // The mask has one bit per side, and the box's right offset of -8 puts it over the
            // right edge.
            PMLoader.setPersonStandingPositionMask(1 << 2); // the operator stands on the right
            PercipioStandIn.SetBox(350, 250, 120, 10, 10, -8, 10);
            PMLoader.initPM();
            // loadPM blocks, so it runs on a background thread, which does not keep the process
            // alive if the join fails.
            var load = new Thread(PMLoader.loadPM) { IsBackground = true };
            load.Start();
            try
            {
                // isExit is false once the loop runs; the lambda turns that into a non-null value
                // for WaitFor.
                Assert.NotNull(PercipioStandIn.WaitFor(() => PMLoader.isExit() ? null : "started"));
                Thread.Sleep(600); // CalcOnce ignores a trigger within half a second of the last
                PMLoader.CalcOnce();
                // Waits for a status message that contains the checked side text, then checks that
                // no measurement was raised.
                Assert.NotNull(PercipioStandIn.WaitFor(() => status != null && status.Contains("右侧") ? status : null));
                Assert.Null(measured);

                PercipioStandIn.SetBox(350, 250, 120, 10, 10, 8, 10); // moved in: the re-trigger in the callback measures it
                Assert.NotNull(PercipioStandIn.WaitFor(() => measured.HasValue ? "measured" : null));
                AllData data = measured.Value;
                // Sizes come back as given, and bounding[1].x is the left offset plus the length:
                // 10 + 350 = 360.
                Assert.Equal(new[] { 350, 250, 120 }, new[] { data.boxSize.sizeX, data.boxSize.sizeY, data.boxSize.sizeZ });
                Assert.Equal(new[] { 10, 10, 360, 10 }, new[] { data.bounding[0].x, data.bounding[0].y, data.bounding[1].x, data.bounding[1].y });
                // newData marks the measurement as fresh.
                Assert.True(data.newData);
            }
            finally
            {
                // destroyPM ends the loop so the join returns; if it does not end, the test fails
                // after 5 seconds.
                PMLoader.destroyPM();
                Assert.True(load.Join(5000));
                PMLoader.UpdateStatusEvent -= onStatus;
                PMLoader.UpdatePMEvent -= onPM;
                // Clears the static mask so later tests start with no standing side.
                PMLoader.setPersonStandingPositionMask(0);
            }
        }
    }
}
