/*
 * Drives a code-reading camera through the MVIDCodeReader library and shows each captured frame in
 * a WinForms PictureBox. OpenDevice must run first: it sets up the camera, the reusable image
 * buffer and an unmanaged output block. UpdateAndParsePicture then grabs one frame into that
 * block. It runs ShowList on the UI thread, which stores the decoded result in stOutput and the
 * code strings in baList. The Paint handler later reads stOutput to outline each code, and
 * CloseDevice releases the reader handle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using MVIDCodeReaderNet;
namespace MELNOLIA.SDK.ScanMgr
{
    public class ScanManager1
    {
        /// <summary>
        /// Sized from the camera's PayloadSize plus 4096 bytes in OpenCamera, and reused by Display
        /// for every Mono8 frame.
        /// </summary>
        private byte[] ImageBuffer = null;

        /// <summary>
        /// Bound to ShowList so UpdateAndParsePicture can run it on the UI thread through
        /// Control.Invoke.
        /// </summary>
        private listresult ListResult;

        private Pen pen = new Pen(Color.Blue, 3);

        private MVIDCodeReader.MVID_CAMERA_INFO_LIST stDevList = new MVIDCodeReader.MVID_CAMERA_INFO_LIST();

        /// <summary>
        /// Scratch array of the four scaled corners of one code, overwritten for each code while
        /// painting.
        /// </summary>
        private Point[] stPointList = new Point[4];
        private MVIDCodeReader MyCodeReader = new MVIDCodeReader();

        /// <summary>
        /// Latest decoded frame, written by ShowList and read by the Paint handler; it starts
        /// zeroed, so nothing is drawn before the first frame.
        /// </summary>
        private MVIDCodeReader.MVID_CAM_OUTPUT_INFO stOutput = new MVIDCodeReader.MVID_CAM_OUTPUT_INFO();
        private List<String> baList = new List<String>();
        private PictureBox pictureBoxDisplay = null;
        private delegate void listresult(IntPtr ptr, int ErrorCode);

        private bool enableAllCode = false;

        /// <summary>
        /// Unmanaged block sized to MVID_CAM_OUTPUT_INFO, allocated in OpenCamera and filled by
        /// each MVID_CR_CAM_GetOneFrameTimeout_NET call.
        /// </summary>
        private IntPtr ptr = IntPtr.Zero;

        public ScanManager1()
        {
            //启动设备监听
            DeviceMonitor.RunDeviceMonitor();
        }
       
        /// <summary>
        /// Calls OpenCamera up to 101 times, 300 ms apart (about 30 s), until it reports "0". It
        /// returns the last error text if every attempt fails; exceptions from OpenCamera
        /// propagate.
        /// </summary>
        public string OpenDevice(PictureBox picturebox, bool enableallcode)
        {
            int i = 0;
            while (true)
            {
                string result = OpenCamera(picturebox, enableallcode);
                if (result.Equals("0"))
                {
                    break;
                }
                if (i >= 100)
                {
                    return result;
                }
                i++;
                Thread.Sleep(300);
            }
            return "Open Success";
        }

        /// <summary>
        /// Success is signalled by the string "0", and any other return is an error message. The
        /// steps run in order: enumerate, create handle, bind, read PayloadSize, allocate buffer,
        /// start grabbing, allocate the output block. Each SDK error code is shown in hex, so 255
        /// becomes "0xFF".
        /// </summary>
        private string OpenCamera(PictureBox picturebox, bool enableallcode)
        {
            try
            {
                int nRet = 0;
                GC.Collect();
                enableAllCode = enableallcode;
                pictureBoxDisplay = picturebox;
                pictureBoxDisplay.Paint += new PaintEventHandler(pictureBoxDisplay_Paint);
                ListResult = ShowList;
                nRet = MVIDCodeReader.MVID_CR_CAM_EnumDevices_NET(ref stDevList);
                if (0 != nRet)
                {
                    return "enum device failed 0x" + string.Format("{0:X}", nRet);
                }

                // Only the first enumerated device (index 0) is used below.
                if (stDevList.nDeviceNum == 0)
                {
                    return "No device";
                }

                {
                    MVIDCodeReader.MVID_CAMERA_INFO stDevInfo = (MVIDCodeReader.MVID_CAMERA_INFO)Marshal.PtrToStructure(stDevList.pstCamInfo[0], typeof(MVIDCodeReader.MVID_CAMERA_INFO));
                    nRet = MyCodeReader.MVID_CR_CreateHandle_NET(1);
                    if (0 != nRet)
                    {
                        return "MVID_CR_CreateHandle failed: 0x" + string.Format("{0:X}", nRet);
                    }

                    /* MVID_CR_CAM_BindDevice must be called */
                    nRet = MyCodeReader.MVID_CR_CAM_BindDevice_NET(stDevList.pstCamInfo[0]);
                    if (0 != nRet)
                    {
                        return "MVID_CR_CAM_BindDevice failed: 0x" + string.Format("{0:X}", nRet);
                    }

                    MVIDCodeReader.MVID_CAM_INTVALUE_EX stPayloadSize = new MVIDCodeReader.MVID_CAM_INTVALUE_EX();
                    nRet = MyCodeReader.MVID_CR_CAM_GetIntValue_NET("PayloadSize", ref stPayloadSize);
                    if (0 != nRet)
                    {
                        return "MVID_CR_CAM_GetIntValue failed: 0x" + string.Format("{0:X}", nRet);
                    }
                    ImageBuffer = new Byte[stPayloadSize.nCurValue + 4096];

                    nRet = MyCodeReader.MVID_CR_CAM_StartGrabbing_NET();
                    if (0 != nRet)
                    {
                        return "MVID_CR_CAM_StartGrabbing failed: 0x" + string.Format("{0:X}", nRet);
                    }

                    int size = Marshal.SizeOf(typeof(MVIDCodeReader.MVID_CAM_OUTPUT_INFO));
                    ptr = Marshal.AllocHGlobal(size);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return "0";
        }

        /// <summary>
        /// Maps each corner from image pixels to control pixels. For example, x = 640 in a
        /// 1280-wide image shown in a 400-wide box gives 640 × 400 / 1280 = 200.
        /// </summary>
        private void pictureBoxDisplay_Paint(object sender, PaintEventArgs e)
        {
            for (int i = 0; i < stOutput.stCodeList.nCodeNum; i++)
            {
                //draw code area quadrilateral
                for (int k = 0; k < 4; k++)
                {
                    stPointList[k].X = (int)((float)stOutput.stCodeList.stCodeInfo[i].stCornerPt[k].nX * (float)pictureBoxDisplay.Size.Width / stOutput.stImage.nWidth);
                    stPointList[k].Y = (int)((float)stOutput.stCodeList.stCodeInfo[i].stCornerPt[k].nY * (float)pictureBoxDisplay.Size.Height / stOutput.stImage.nHeight);
                }
                e.Graphics.DrawPolygon(pen, stPointList);
            }
        }

        /// <summary>
        /// Tries to destroy the reader handle up to 11 times, 300 ms apart, and returns silently
        /// whether or not it succeeded.
        /// </summary>
        public void CloseDevice()
        {
            int i =0;                    
            while (true)
            {
                int result = MyCodeReader.MVID_CR_DestroyHandle_NET();
                if (0 == result)
                    return;
                if (i >= 10)
                    return;
                i++;
                Thread.Sleep(300);
                
            }

        }
       
        /// <summary>
        /// Only Mono8 frames are shown; other image types leave the PictureBox unchanged. The
        /// Bitmap uses a stride equal to the width, with one byte per pixel.
        /// </summary>
        private void Display(ref MVIDCodeReader.MVID_CAM_OUTPUT_INFO stImageInfo)
        {
            if (MVIDCodeReader.MVID_IMAGE_TYPE.MVID_IMAGE_Mono8 == stImageInfo.stImage.enImageType)
            {
                Marshal.Copy(stImageInfo.stImage.pImageBuf, ImageBuffer, 0, (int)stImageInfo.stImage.nImageLen);
                IntPtr roiImage = Marshal.UnsafeAddrOfPinnedArrayElement(ImageBuffer, 0);
                Bitmap dstImage = new Bitmap((int)stImageInfo.stImage.nWidth, (int)stImageInfo.stImage.nHeight, (int)stImageInfo.stImage.nWidth, System.Drawing.Imaging.PixelFormat.Format8bppIndexed, roiImage);

                // The palette is read, edited and assigned back because Bitmap.Palette returns a
                // copy; entry i becomes gray (i,i,i).
                System.Drawing.Imaging.ColorPalette cp = dstImage.Palette;
                for (int i = 0; i < 256; i++)
                {
                    cp.Entries[i] = Color.FromArgb(i, i, i);
                }
                dstImage.Palette = cp;
                pictureBoxDisplay.Image = dstImage;
            }
        }

        /// <summary>
        /// Clears baList first, so on a nonzero ErrorCode the code list stays empty and the display
        /// is not updated.
        /// </summary>
        private void ShowList(IntPtr ptrShowList, int ErrorCode)
        {
            baList.Clear();
            if (0 == ErrorCode)
            {
                stOutput = (MVIDCodeReader.MVID_CAM_OUTPUT_INFO)Marshal.PtrToStructure(ptrShowList, typeof(MVIDCodeReader.MVID_CAM_OUTPUT_INFO));
                if (stOutput.stCodeList.nCodeNum != 0)
                {
                    for (int i = 0; i < stOutput.stCodeList.nCodeNum; i++)
                    {
                        baList.Add(stOutput.stCodeList.stCodeInfo[i].strCode);
                    }
                }
                Display(ref stOutput);
                // Invalidate triggers pictureBoxDisplay_Paint, which draws the outlines from the
                // stOutput just stored.
                pictureBoxDisplay.Invalidate();
            }
            return ;
        }

        /// <summary>
        /// Grabs one frame with a 1000 ms timeout and returns its codes joined by commas, for
        /// example "A1,B2", or "" when none were read. Invoke is synchronous, so baList is filled
        /// before the join. If the PictureBox or its parent is not usable, ShowList is skipped and
        /// baList still holds the previous frame's codes.
        /// </summary>
        public string UpdateAndParsePicture()
        {
            int nRet = 0;
            nRet = MyCodeReader.MVID_CR_CAM_GetOneFrameTimeout_NET(ptr, 1000);
            if (!this.pictureBoxDisplay.IsDisposed && this.pictureBoxDisplay.IsHandleCreated && (pictureBoxDisplay.Parent != null && pictureBoxDisplay.Parent.IsHandleCreated))
                pictureBoxDisplay.Parent.Invoke(ListResult, ptr, nRet);
            return string.Join(",", baList.ToArray());
        }
    }

}
