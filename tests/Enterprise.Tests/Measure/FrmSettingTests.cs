/*
 * Writes device properties through PMLoader, then shows FrmSetting. The test checks that its
 * controls show those values and that the form is enabled once loading ends.
 */
using System.Windows.Forms;
using MELNOLIA.Measure.Tools;
using Xunit;

namespace Enterprise.Tests.Measure
{
    /// <summary>Needs an X display: the tests run under xvfb-run.</summary>
    [Collection(PercipioStandIn.Collection)]
    public class FrmSettingTests
    {
        [Fact]
        public void ShownItReadsTheDevicePropertiesAndEndsEnabled()
        {
            Assert.True(PMLoader.writeInt32Property(0x2001010A, 77));   // laser power
            Assert.True(PMLoader.writeBoolProperty(0x20010108, true));  // trigger mode
            Assert.True(PMLoader.writeInt32Property(0x30040102, 4));    // background images
            Assert.True(PMLoader.writeFixedSizeComp(0x30040127, new FixedSizeComp { xDirection = 2.5f, yDirection = 3f, zDirection = -1f }));

            using (var form = new FrmSetting())
            {
                form.Show();
                // Processes pending window messages so the form's load and shown work runs before
                // the asserts.
                Application.DoEvents();

                Assert.True(form.Enabled);
                Assert.Equal("77", Find(form, "textBoxLaserPower").Text);
                Assert.Equal("1:触发模式", ((ComboBox)Find(form, "comboBoxTriggerMode")).SelectedItem);
                Assert.Equal("4", Find(form, "textBoxBgCount").Text);
                // The expected text comes from float.ToString, so it follows the current culture's
                // decimal separator.
                Assert.Equal(2.5f.ToString(), Find(form, "textBoxNonBoxModX").Text);
                Assert.Equal((-1f).ToString(), Find(form, "textBoxNonBoxModZ").Text);
                form.Close();
            }
        }

        /// <summary>
        /// Searches child controls at any depth and takes the first match; a name that is absent
        /// throws.
        /// </summary>
        private static Control Find(Form form, string name) => form.Controls.Find(name, true)[0];
    }
}
