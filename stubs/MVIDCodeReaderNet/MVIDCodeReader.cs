// Stand-in for Hikrobot's MVIDCodeReaderNet.MVIDCodeReader (managed wrapper of MVIDCodeReader.dll): one camera that sees what CodeReaderScene puts under it.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MVIDCodeReaderNet
{
    public class MVIDCodeReader
    {
        public const int MVID_CR_OK = 0;
        public const int MVID_CR_E_HANDLE = unchecked((int)0x80000000);
        public const int MVID_CR_E_CALLORDER = unchecked((int)0x80000003);
        public const int MVID_CR_E_PARAMETER = unchecked((int)0x80000004);
        public const int MVID_CR_E_NOT_FOUND = unchecked((int)0x80000007);
        public const int MVID_MAX_CAM_NUM = 256;
        public const int MVID_MAX_CODENUM = 64;
        public const int MVID_MAX_CODELEN = 256;

        public enum MVID_IMAGE_TYPE
        {
            MVID_IMAGE_Undefined = 0,
            MVID_IMAGE_MONO8 = 1,
            MVID_IMAGE_Mono8 = MVID_IMAGE_MONO8,
            MVID_IMAGE_JPEG = 2,
            MVID_IMAGE_BMP = 3,
            MVID_IMAGE_RGB24 = 4,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MVID_CAMERA_INFO
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string chModelName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string chSerialNumber;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MVID_CAMERA_INFO_LIST
        {
            public uint nDeviceNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MVID_MAX_CAM_NUM)]
            public IntPtr[] pstCamInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MVID_PROC_PARAM
        {
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MVID_CAM_INTVALUE_EX
        {
            public long nCurValue;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MVID_POINT_I
        {
            public int nX;
            public int nY;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MVID_CODE_INFO
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MVID_MAX_CODELEN)]
            public string strCode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public MVID_POINT_I[] stCornerPt;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MVID_CODE_INFO_LIST
        {
            public uint nCodeNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MVID_MAX_CODENUM)]
            public MVID_CODE_INFO[] stCodeInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MVID_IMAGE_INFO
        {
            public IntPtr pImageBuf;
            public uint nImageLen;
            public MVID_IMAGE_TYPE enImageType;
            public ushort nWidth;
            public ushort nHeight;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MVID_CAM_OUTPUT_INFO
        {
            public MVID_IMAGE_INFO stImage;
            public MVID_CODE_INFO_LIST stCodeList;
        }

        private const int Width = 640, Height = 480;
        private static IntPtr cameraInfo = IntPtr.Zero;

        private bool created, bound, grabbing;
        private IntPtr frame = IntPtr.Zero;

        /// <summary>Lists the one camera on this machine.</summary>
        public static int MVID_CR_CAM_EnumDevices_NET(ref MVID_CAMERA_INFO_LIST stCamList)
        {
            // Enumeration always reports exactly one invented camera, made once and shared by all
            // instances, regardless of hardware, whereas the real SDK lists the cameras actually
            // attached.
            lock (typeof(MVIDCodeReader))
            {
                if (cameraInfo == IntPtr.Zero)
                {
                    var info = new MVID_CAMERA_INFO { chModelName = "ID-StandIn", chSerialNumber = "SIM00001" };
                    cameraInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MVID_CAMERA_INFO)));
                    Marshal.StructureToPtr(info, cameraInfo, false);
                }
            }
            stCamList.pstCamInfo = new IntPtr[MVID_MAX_CAM_NUM];
            stCamList.pstCamInfo[0] = cameraInfo;
            stCamList.nDeviceNum = 1;
            return MVID_CR_OK;
        }

        public int MVID_CR_CreateHandle_NET(uint nBcrType)
        {
            if (created)
                return MVID_CR_E_CALLORDER;
            created = true;
            return MVID_CR_OK;
        }

        public int MVID_CR_CAM_BindDevice_NET(IntPtr pstCamInfo)
        {
            if (!created)
                return MVID_CR_E_HANDLE;
            if (pstCamInfo == IntPtr.Zero || pstCamInfo != cameraInfo)
                return MVID_CR_E_PARAMETER;
            bound = true;
            return MVID_CR_OK;
        }

        /// <summary>
        /// Only Width, Height and PayloadSize are answered and any other key gives
        /// MVID_CR_E_NOT_FOUND, whereas the real library reads the camera's own parameters.
        /// </summary>
        public int MVID_CR_CAM_GetIntValue_NET(string strKey, ref MVID_CAM_INTVALUE_EX pstIntValue)
        {
            if (!bound)
                return MVID_CR_E_CALLORDER;
            switch (strKey)
            {
                case "Width": pstIntValue.nCurValue = Width; break;
                case "Height": pstIntValue.nCurValue = Height; break;
                case "PayloadSize": pstIntValue.nCurValue = Width * Height; break;
                default: return MVID_CR_E_NOT_FOUND;
            }
            return MVID_CR_OK;
        }

        public int MVID_CR_CAM_StartGrabbing_NET()
        {
            if (!bound)
                return MVID_CR_E_CALLORDER;
            if (frame == IntPtr.Zero)
                frame = Marshal.AllocHGlobal(Width * Height);
            grabbing = true;
            return MVID_CR_OK;
        }

        /// <summary>
        /// Takes one picture of what lies under the camera (a Mono8 frame with one bar band per code) and fills
        /// the MVID_CAM_OUTPUT_INFO at pstOutput with the picture and the codes read from it.
        /// </summary>
        public int MVID_CR_CAM_GetOneFrameTimeout_NET(IntPtr pstOutput, int nTimeout)
        {
            if (!grabbing)
                return MVID_CR_E_CALLORDER;
            if (pstOutput == IntPtr.Zero)
                return MVID_CR_E_PARAMETER;
            // Instead of capturing and decoding a camera image, the stub draws whatever codes
            // CodeReaderScene hands over within nTimeout. It starts from a grey 640 x 480 frame
            // and draws one band per code, 2 px per bit and 16 px per character. For example, two
            // codes give 240-px bands with bars at rows 60–180 and 300–420. "SF1234567890" spans
            // columns 16–208.
            string[] codes = CodeReaderScene.Take(nTimeout);
            var pixels = new byte[Width * Height];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = 200;
            var output = new MVID_CAM_OUTPUT_INFO();
            output.stCodeList.stCodeInfo = new MVID_CODE_INFO[MVID_MAX_CODENUM];
            int bandHeight = Height / Math.Max(1, Math.Min(codes.Length, MVID_MAX_CODENUM));
            for (int c = 0; c < codes.Length && c < MVID_MAX_CODENUM; c++)
            {
                // one module (2 px) per bit of the code's bytes, black for 1
                byte[] bits = Encoding.ASCII.GetBytes(codes[c]);
                int left = 16, top = c * bandHeight + bandHeight / 4, bottom = (c + 1) * bandHeight - bandHeight / 4;
                int right = Math.Min(Width - 16, left + bits.Length * 16);
                for (int x = left; x < right; x++)
                {
                    int bit = (x - left) / 2;
                    bool black = (bits[bit / 8] & (0x80 >> (bit % 8))) != 0;
                    for (int y = top; y < bottom; y++)
                        pixels[y * Width + x] = black ? (byte)0 : (byte)255;
                }
                output.stCodeList.stCodeInfo[c] = new MVID_CODE_INFO
                {
                    strCode = codes[c],
                    stCornerPt = new[]
                    {
                        new MVID_POINT_I { nX = left, nY = top }, new MVID_POINT_I { nX = right, nY = top },
                        new MVID_POINT_I { nX = right, nY = bottom }, new MVID_POINT_I { nX = left, nY = bottom },
                    },
                };
                output.stCodeList.nCodeNum++;
            }
            for (int c = (int)output.stCodeList.nCodeNum; c < MVID_MAX_CODENUM; c++)
                output.stCodeList.stCodeInfo[c] = new MVID_CODE_INFO { strCode = "", stCornerPt = new MVID_POINT_I[4] };
            Marshal.Copy(pixels, 0, frame, pixels.Length);
            output.stImage = new MVID_IMAGE_INFO
            {
                pImageBuf = frame,
                nImageLen = (uint)pixels.Length,
                enImageType = MVID_IMAGE_TYPE.MVID_IMAGE_MONO8,
                nWidth = Width,
                nHeight = Height,
            };
            Marshal.StructureToPtr(output, pstOutput, false);
            return MVID_CR_OK;
        }

        public int MVID_CR_DestroyHandle_NET()
        {
            if (!created)
                return MVID_CR_E_HANDLE;
            created = bound = grabbing = false;
            if (frame != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(frame);
                frame = IntPtr.Zero;
            }
            return MVID_CR_OK;
        }
    }
}
