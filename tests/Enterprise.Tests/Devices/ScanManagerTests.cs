using System;
using System.Windows.Forms;
using MELNOLIA.SDK.ScanMgr;
using MVIDCodeReaderNet;
using Xunit;

namespace Enterprise.Tests.Devices
{
    /// <summary>ScanManager1 against the code-reader stand-in. Needs an X display: the tests run under xvfb-run.</summary>
    [Collection("WinForms")] // one WinForms user at a time: Mono crashes when two threads start it together
    public class ScanManagerTests
    {
        [Fact]
        public void UpdateAndParsePictureReturnsTheCodesTheCameraSaw()
        {
            using (var form = new Form())
            using (var picture = new PictureBox { Parent = form, Width = 320, Height = 240 })
            {
                // Reading Handle forces the window handles to exist. Without them, the manager has
                // no window thread to send frames through.
                Assert.NotEqual(IntPtr.Zero, form.Handle);   // the manager shows frames through the window's thread
                Assert.NotEqual(IntPtr.Zero, picture.Handle);
                var scanner = new ScanManager1();
                Assert.Equal("Open Success", scanner.OpenDevice(picture, true));
                try
                {
                    CodeReaderScene.Place("SF1234567890", "YT9876543210");
                    // All codes in one frame come back as a single comma-separated string, in the
                    // order they were placed.
                    Assert.Equal("SF1234567890,YT9876543210", scanner.UpdateAndParsePicture());
                    // The picture box holds the full 640-wide camera frame, not an image scaled to
                    // its own 320-pixel width.
                    Assert.Equal(640, picture.Image.Width);

                    // the parcel has moved on: the next frame has no codes, and the last ones are not repeated
                    Assert.Equal("", scanner.UpdateAndParsePicture());
                }
                finally { scanner.CloseDevice(); }
            }
        }
    }
}
