/*
 * Wraps a code-reader camera library to open a device, grab single frames, collect the decoded
 * code strings and draw frames and code outlines in a WinForms PictureBox. OpenDevice retries
 * OpenCamera, which creates and binds the handle, sizes the image buffer, starts grabbing and
 * allocates the unmanaged output block. UpdateAndParsePicture then grabs a frame into that block
 * and marshals ShowList onto the UI thread, which fills the code list and the shared output struct
 * that Display and the Paint handler read. CloseDevice retries handle destruction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;
using MVIDCodeReaderNet;
using log4net;
using MELNOLIA.SDK.Log;


namespace MELNOLIA.SDK.ScanMgr
{
    public class ScanManager
    {
        /// <summary>
        /// ShowList's signature, so UpdateAndParsePicture can run it through Control.Invoke with
        /// the output pointer and the grab result code.
        /// </summary>
        private delegate void listresult(IntPtr ptr, int ErrorCode);

        listresult ListResult;
        List<string> ParamList;
        private MVIDCodeReader.MVID_CAMERA_INFO_LIST stDevList = new MVIDCodeReader.MVID_CAMERA_INFO_LIST();
        private MVIDCodeReader MyCodeReader = new MVIDCodeReader();
        private MVIDCodeReader.MVID_PROC_PARAM stProcParam = new MVIDCodeReader.MVID_PROC_PARAM();
        /// <summary>
        /// Last frame result, written by ShowList and read by the Paint handler to draw code
        /// corners.
        /// </summary>
        private MVIDCodeReader.MVID_CAM_OUTPUT_INFO stOutput = new MVIDCodeReader.MVID_CAM_OUTPUT_INFO();
        private Thread hCamProcessThreadHandle = null;
        private bool bProcess = false;
        private int m_nDeviceIndex = -1;
        private int m_nListNum = 0;
        private string filepath = null;
        private DateTime CurrentTime = new DateTime();
        /// <summary>
        /// Receives raw pixel data for formats other than BMP and JPEG and is pinned while a Bitmap
        /// is built over it.
        /// </summary>
        private byte[] ImageBuffer = null;
        /// <summary>
        /// Largest buffer size allocated so far, so a reopen never shrinks ImageBuffer.
        /// </summary>
        private Int32 nLastImageLen = 0;
        private PictureBox pictureBoxDisplay = null;
        private Bitmap bmp = null;
        private Bitmap bmpImage = null;
        private Graphics gra = null;
        private Pen pen = new Pen(Color.Blue,3);
        private Point[] stPointList = new Point[4];
        /// <summary>
        /// Unmanaged block of one output struct's size, allocated in OpenCamera and filled by each
        /// frame grab.
        /// </summary>
        private IntPtr ptr = IntPtr.Zero;

        /// <summary>
        /// Codes from the latest grab, cleared at the start of each UpdateAndParsePicture call.
        /// </summary>
        List<string> baList = new List<string>();

        Dictionary<string, int> ParamDictionary = new Dictionary<string, int>();
        private int nCurrentParamValue = 0;
        private int nLCID = 0;

        public ScanManager()
        {
            DeviceMonitor.RunDeviceMonitor();
        }

        //扫描枪启动检测
        public string OpenDevice(PictureBox picturebox)
        {
            // Calls OpenCamera up to 101 times, 300 ms apart, until it returns "0". It returns
            // "Open Success" on success, or the last error text once the attempts are used up.
            int count = 0;
            string result = null;
            while (true)
            {
                result = OpenCamera(picturebox);
                if(result.Equals("0"))
                {
                    break;
                }

                if(count >= 100)
                {
                    return result;
                }

                count++;
                System.Threading.Thread.Sleep(300);
            }

          
            return "Open Success";
        }

        //打开扫描枪
        public string OpenCamera(PictureBox pbCamera)
        {
            
            // Returns "0" on success, or an error string with the library code in hex. Each call
            // adds another Paint handler to the box and sets pbCamera as the target for all later
            // drawing.
            pictureBoxDisplay = pbCamera;
            ListResult = new listresult(ShowList);
            pictureBoxDisplay.Show();
            pictureBoxDisplay.Paint += new PaintEventHandler(pictureBoxDisplay_Paint);
            gra = pictureBoxDisplay.CreateGraphics();

            this.nLCID = CultureInfo.CurrentCulture.LCID;

            int nRet = 0;
            GC.Collect();
            nRet = MVIDCodeReader.MVID_CR_CAM_EnumDevices_NET(ref this.stDevList);
            if (0 != nRet)
            {
                return "enum device failed 0x" + string.Format("{0:X}", nRet);
            }

            // Stops when no device is enumerated or when m_nDeviceIndex is still -1.
            if (0 == this.stDevList.nDeviceNum || -1 == m_nDeviceIndex)
            {
                return "No device, please select";
            }
            MVIDCodeReader.MVID_CAMERA_INFO stDevInfo = (MVIDCodeReader.MVID_CAMERA_INFO)Marshal.PtrToStructure(this.stDevList.pstCamInfo[0], typeof(MVIDCodeReader.MVID_CAMERA_INFO));

            int nIndex = m_nDeviceIndex;
            if (nIndex >= 256)
            {
                return "device num beyond limit";
            }
            // ch:创建设备句柄 | en:create handle

            nRet = MyCodeReader.MVID_CR_CreateHandle_NET(3u);
            if (0 != nRet)
            {
                return "MVID_CR_CreateHandle failed: 0x" + string.Format("{0:X}", nRet);
            }

            // ch:绑定到设备句柄 | en:attach to handle
            nRet = MyCodeReader.MVID_CR_CAM_BindDevice_NET(stDevList.pstCamInfo[nIndex]);
            if (0 != nRet)
            {
                return "MVID_CR_CAM_BindDevice failed: 0x" + string.Format("{0:X}", nRet);
            }

            int nOutImageWidth = 0;
            int nOutImageHeigth = 0;
            MVIDCodeReader.MVID_CAM_INTVALUE_EX stIntValue = new MVIDCodeReader.MVID_CAM_INTVALUE_EX();

            // ch:获取IntValue信息 | en:get int value info
            nRet = MyCodeReader.MVID_CR_CAM_GetIntValue_NET("Width", ref stIntValue);
            if (0 != nRet)
            {
                return "MVID_CR_CAM_GetIntValue failed: 0x" + string.Format("{0:X}", nRet);
            }
            nOutImageWidth = (int)stIntValue.nCurValue;
            nRet = MyCodeReader.MVID_CR_CAM_GetIntValue_NET("Height", ref stIntValue);
            if (0 != nRet)
            {
                return "MVID_CR_CAM_GetIntValue failed: 0x" + string.Format("{0:X}", nRet);
            }
            nOutImageHeigth = (int)stIntValue.nCurValue;
            GC.Collect();
            // ch:获取数据包大小 | Get Payload Size
            if (nLastImageLen > (nOutImageWidth * nOutImageHeigth * 3 + 4096))
            {
                // The buffer holds width × height × 3 bytes plus 4096. Example: 1280 × 1024 gives
                // 3,936,256 bytes. A larger size from an earlier open is kept.
                ImageBuffer = new byte[nLastImageLen];
            }
            else
            {
                ImageBuffer = new byte[nOutImageWidth * nOutImageHeigth * 3 + 4096];
                nLastImageLen = nOutImageWidth * nOutImageHeigth * 3 + 4096;
            }

            // ch:开启码证抓图 | en:Start grabbing
            nRet = MyCodeReader.MVID_CR_CAM_StartGrabbing_NET();
            if (0 != nRet)
            {
                return "MVID_CR_CAM_StartGrabbing failed: 0x" + string.Format("{0:X}", nRet);
            }

            int nUser = 0; // 留作回调函数扩展，取任意值均可
            int stOutputSize = Marshal.SizeOf(typeof(MVIDCodeReader.MVID_CAM_OUTPUT_INFO));
            // The output block must exist before UpdateAndParsePicture passes ptr to the grab
            // call.
            ptr = Marshal.AllocHGlobal(stOutputSize);

            return "0";
        }

        //扫描枪获取扫描条码回调函数
        private void ShowList(IntPtr ptr, int ErrorCode)
        {
            //如果回调前有数据那就显示结果，否则不显示
            if (0 == ErrorCode)
            {
                // Runs on the UI thread. Only a zero error code copies the native result into
                // stOutput and appends its codes. Display and Invalidate run in every case, so a
                // failed grab redraws the previous result.
                stOutput = (MVIDCodeReader.MVID_CAM_OUTPUT_INFO)Marshal.PtrToStructure(ptr, typeof(MVIDCodeReader.MVID_CAM_OUTPUT_INFO));
                if (stOutput.stCodeList.nCodeNum != 0)
                {
                    for (int i = 0; i < stOutput.stCodeList.nCodeNum; i++)
                    {
                        baList.Add(stOutput.stCodeList.stCodeInfo[i].strCode);
                    }
                }
            }
            // Invalidate raises Paint, which draws outlines from the stOutput just stored.
            Display(ref stOutput);
            pictureBoxDisplay.Invalidate();
        }

        //如果是图像就显示
        private void Display(ref MVIDCodeReader.MVID_CAM_OUTPUT_INFO stImageInfo)
        {
            // ch:先显示图像 | en:Display Picture
            if (0 == stImageInfo.stImage.nWidth || 0 == stImageInfo.stImage.nHeight)
            {
                return;
            }

            // A frame with zero width or height is not shown. BMP results show the bmpImage field
            // and JPEG results load the file at filepath, while other formats are rebuilt from raw
            // pixels.
            if (MVIDCodeReader.MVID_IMAGE_TYPE.MVID_IMAGE_BMP == stImageInfo.stImage.enImageType)
            {
                pictureBoxDisplay.Image = this.bmpImage;
            }
            else if (MVIDCodeReader.MVID_IMAGE_TYPE.MVID_IMAGE_JPEG == stImageInfo.stImage.enImageType)
            {
                Image image = Image.FromFile(filepath);
                pictureBoxDisplay.Image = image;
            }
            else
            {
                // Pins ImageBuffer so its address stays fixed while the Bitmap is constructed over
                // it.
                GCHandle bitmapHandle = GCHandle.Alloc(this.ImageBuffer, GCHandleType.Pinned);
                Marshal.Copy(stImageInfo.stImage.pImageBuf, this.ImageBuffer, 0, (Int32)stImageInfo.stImage.nImageLen);

                IntPtr intptrBufAddr = bitmapHandle.AddrOfPinnedObject();

                if (MVIDCodeReader.MVID_IMAGE_TYPE.MVID_IMAGE_MONO8 == stImageInfo.stImage.enImageType)
                {
                    bmp = new Bitmap(
                                    (Int32)(stImageInfo.stImage.nWidth),
                                    (Int32)(stImageInfo.stImage.nHeight),
                                    (Int32)(stImageInfo.stImage.nWidth),
                                    System.Drawing.Imaging.PixelFormat.Format8bppIndexed,
                                    intptrBufAddr);
                    System.Drawing.Imaging.ColorPalette pal = bmp.Palette;
                    // An 8-bit indexed bitmap needs a palette, so each index i is mapped to the
                    // gray (i, i, i).
                    for (int i = 0; i < 256; i++)
                    {
                        pal.Entries[i] = System.Drawing.Color.FromArgb(i, i, i);
                    }
                    bmp.Palette = pal;
                }
                else
                {
                    // Other raw frames are treated as 24-bit RGB with a stride of three bytes per
                    // pixel.
                    bmp = new Bitmap(
                                    (Int32)(stImageInfo.stImage.nWidth),
                                    (Int32)(stImageInfo.stImage.nHeight),
                                    (Int32)(stImageInfo.stImage.nWidth) * 3,
                                    System.Drawing.Imaging.PixelFormat.Format24bppRgb,
                                    intptrBufAddr);
                }

                pictureBoxDisplay.Image = bmp;
                if (bitmapHandle.IsAllocated)
                {
                    bitmapHandle.Free();
                }
            }
        }

        private void pictureBoxDisplay_Paint(object sender, PaintEventArgs e)
        {

            // Scales each code's four corners from image pixels to the box size. Example: nX 640
            // in a 1280-wide image on a 400-wide box gives X = 200.
            for (int i = 0; i < stOutput.stCodeList.nCodeNum; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    stPointList[j].X = (Int32)((float)stOutput.stCodeList.stCodeInfo[i].stCornerPt[j].nX * (float)pictureBoxDisplay.Size.Width / stOutput.stImage.nWidth);
                    stPointList[j].Y = (Int32)((float)stOutput.stCodeList.stCodeInfo[i].stCornerPt[j].nY * (float)pictureBoxDisplay.Size.Height / stOutput.stImage.nHeight);
                }
                e.Graphics.DrawPolygon(this.pen, stPointList);
            }
        }

        //每次点击编码读取时执行， 取条码id
        public string UpdateAndParsePicture()
        {
            // Grabs one frame with a 1000 ms timeout and returns the decoded codes joined by
            // commas. It returns an empty string when nothing was decoded or the box cannot be
            // invoked.
            int nRet = 0;
            baList.Clear();
            nRet = MyCodeReader.MVID_CR_CAM_GetOneFrameTimeout_NET(ptr, 1000);

            if (pictureBoxDisplay.IsDisposed == false &&
                pictureBoxDisplay.IsHandleCreated == true &&
                pictureBoxDisplay.Parent != null &&
                pictureBoxDisplay.Parent.IsHandleCreated == true)
            {
                // Invoke blocks until ShowList has run, so baList is filled before the join below.
                pictureBoxDisplay.Parent.Invoke(ListResult, new object[] { ptr, nRet });
            }
           

            return string.Join(",", baList.ToArray());

        }

        //取消数据采集
        public void CloseDevice()
        {
            // Tries to destroy the handle up to 101 times, 300 ms apart. It returns without
            // signalling whether it succeeded.
            int count = 0;
            while (true)
            {
                int nRet = MyCodeReader.MVID_CR_DestroyHandle_NET();

                if (0 == nRet)
                {
                    return;
                }
                if(count >= 100)
                {
                    return;
                }

                count++;
                System.Threading.Thread.Sleep(300);
            }
            
        }
    }
}
