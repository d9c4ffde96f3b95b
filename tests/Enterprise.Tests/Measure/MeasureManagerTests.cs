/*
 * Drives MeasureManager against the native Percipio library: SetBox places a box, OpenDevice
 * starts the device, TriggerOnce asks for a measurement and GetData returns it. The
 * operator-position mask names the edges a box must not cross. A box over such an edge gives no
 * data and raises PopupMessageEvent until it is moved in. Every test closes the manager and waits
 * for its init thread, because the collection shares one native device.
 */
using System.Reflection;
using System.Threading;
using MELNOLIA.SDK.Measure.Percipio;
using Xunit;

namespace Enterprise.Tests.Measure
{
    [Collection(PercipioStandIn.Collection)]
    public class MeasureManagerTests
    {
        /// <summary>
        /// After CloseDevice, the manager's private static thread field is read by reflection and
        /// joined for up to 5 seconds, so the next test starts only after the device is
        /// deinitialised.
        /// </summary>
        private static void Close(MeasureManager manager)
        {
            manager.CloseDevice();
            var thread = (Thread)typeof(MeasureManager).GetField("thread", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.True(thread.Join(5000)); // the init thread stops and deinits the device
        }

        private static MeasureData TriggerUntilMeasured(MeasureManager manager)
        {
            // Triggers, waits 100 ms and reads, repeating every 50 ms for up to 5 seconds until
            // data with a positive SizeX arrives.
            return PercipioStandIn.WaitFor(() =>
            {
                manager.TriggerOnce();
                Thread.Sleep(100);
                MeasureData d = manager.GetData();
                return d != null && d.SizeX > 0 ? d : null;
            });
        }

        [Fact]
        public void OpenTriggerOnceAndGetDataGiveTheBoxSizeRoundedUp()
        {
            PercipioStandIn.SetBox(412.3f, 301f, 150.2f, 20, 30, 20, 30);
            var manager = new MeasureManager();
            manager.setOperatorPosition(0);
            manager.OpenDevice();
            try
            {
                MeasureData data = TriggerUntilMeasured(manager);
                Assert.NotNull(data);
                // Sizes are rounded up: 412.3 → 413 and 150.2 → 151, while 301 stays 301.
                Assert.Equal(new[] { 413.0, 301.0, 151.0 }, new[] { data.SizeX, data.SizeY, data.SizeZ });
                // The first corner is the left and top offsets (20, 30), and the second x is the
                // left offset plus the length: 20 + 412.3 = 432.3.
                Assert.Equal(new[] { 20f, 30f, 432.3f, 30f }, new[] { data.PixelPoints[0], data.PixelPoints[1], data.PixelPoints[2], data.PixelPoints[3] });
            }
            finally { Close(manager); }
        }

        [Fact]
        public void BoxOutsideTheOperatorSideGivesNoDataAndAPopupUntilItIsMovedIn()
        {
            string popup = null;
            MeasureManager.PopupMessageDelegate onPopup = msg => popup = msg;
            // The event is static, so the handler is removed in finally; otherwise later tests
            // would still call it.
            MeasureManager.PopupMessageEvent += onPopup;
            PercipioStandIn.SetBox(300, 200, 100, -15, 10, 40, 10); // over the left edge
            var manager = new MeasureManager();
            manager.setOperatorPosition(0x01); // the operator stands on the left
            manager.OpenDevice();
            try
            {
                Assert.NotNull(PercipioStandIn.WaitFor(() => { manager.TriggerOnce(); Thread.Sleep(100); return popup; }));
                // While the box crosses the operator's side, GetData gives null.
                Assert.Null(manager.GetData());

                PercipioStandIn.SetBox(300, 200, 100, 5, 10, 40, 10); // moved in: the manager's own re-trigger measures it
                // There is no further TriggerOnce here, so the data must come from the manager's
                // own re-trigger.
                MeasureData data = PercipioStandIn.WaitFor(manager.GetData);
                Assert.NotNull(data);
                Assert.Equal(300, data.SizeX);
            }
            finally
            {
                MeasureManager.PopupMessageEvent -= onPopup;
                Close(manager);
            }
        }

        [Fact]
        public void BoxOverASideWithoutOperatorIsStillMeasured()
        {
            PercipioStandIn.SetBox(250, 180, 90, 10, 10, -30, 10); // over the right edge
            var manager = new MeasureManager();
            // Right (1 << 2 in the PMLoader test, that is 0x04) is not in the mask, so a box over
            // the right edge is still measured.
            manager.setOperatorPosition(0x01 | 0x02 | 0x08); // left, top, bottom
            manager.OpenDevice();
            try
            {
                MeasureData data = TriggerUntilMeasured(manager);
                Assert.NotNull(data);
                Assert.Equal(250, data.SizeX);
            }
            finally { Close(manager); }
        }
    }
}
