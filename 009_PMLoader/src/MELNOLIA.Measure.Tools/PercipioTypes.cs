// The types of the Percipio package-measuring SDK (PercipioPackageMeasure-Singlemt.dll) that PMLoader and FrmSetting use, whose C# header is not in the tree:
// shapes as the callers read them, device values where the tree gives them (DRPMEASUREC_.cs, FrmSetting.cs), layout as stubs/Percipio/percipio.c writes them.
using MELNOLIA.SDK.Measure.Percipio;
using System;
using System.Runtime.InteropServices;

namespace MELNOLIA.Measure.Tools
{
    public delegate void UpdateDepthDelegate(byte[] depth);
    public delegate void UpdateColorDelegate(byte[] color);
    public delegate void UpdatePMDelegate(AllData data);
    public delegate void ResetBgImageOverDelegate(int bgImagesNeeded);
    public delegate void UpdateStatusMessageDelegate(string message);

    //数据块类型
    public enum BLOCK_TYPE_INDEX
    {
        BLOCK_TYPE_DEPTH = 1,
        BLOCK_TYPE_COLOR = 2,
        BLOCK_TYPE_SETUP = 3,
        BLOCK_TYPE_PM = 4
    }

    //图像格式（只有RAW的值见于DRPMEASUREC_.cs）
    public enum IMAGE_FROMAT_INDEX
    {
        IMAGE_FORMAT_RAW = 1,
        IMAGE_FORMAT_ZIP,
        IMAGE_FORMAT_BMP
    }

    //属性ID。GRAB_DEPTH/COLOR/PM 见于DRPMEASUREC_.cs；bool_TRIGGER_MODE、RGBD_REGISTER、NUM_BGK_IMAGE 见于FrmSetting.cs；
    //GRAB_SETUPPER 按数据块类型3推得，RECT_SINGLE_FRAME 是DRPMEASUREC_.cs读的单帧ROI，INT_TRIGGER_MODE 是FrmSetting的“工作模式”（1:触发拍照）；
    //INT_TRIGGER_SINGLE_FRAME 与 RECT_ROI_RGB 的值树中没有，这里取未被占用的值。
    public enum PROPERTY_INDEX
    {
        I_PROPERTY_bool_GRAB_DEPTH = 0x40010101,
        I_PROPERTY_bool_GRAB_COLOR = 0x40010102,
        I_PROPERTY_bool_GRAB_SETUPPER = 0x40010103,
        I_PROPERTY_bool_GRAB_PM = 0x40010104,
        I_PROPERTY_INT_TRIGGER_MODE = 0x20000102,
        I_PROPERTY_INT_TRIGGER_SINGLE_FRAME = 0x30040101,
        I_PROPERTY_RECT_SINGLE_FRAME = 0x3004010C,
        I_PROPERTY_RECT_ROI_RGB = 0x3004010D,
        I_PROPERTY_bool_TRIGGER_MODE = 0x20010108,
        I_PROPERTY_bool_RGBD_REGISTER = 0x2001010B,
        I_PROPERTY_INT_NUM_BGK_IMAGE = 0x30040102
    }

    public enum CAM_TRIGGER_TYPE
    {
        TRIGGER_SOFTWARE = 1
    }

    public enum CMD_INDEX
    {
        //复位背景
        I_CMD_RESET_BG_IMAGE = 0x30040001
    }

    //回调间共享的测量数据
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AllData
    {
        public bool exit;
        public bool newData;
        public bool newDepth;
        public bool newColor;
        public vec3i_box_size boxSize;
        public int depth_width;
        public int depth_height;
        public byte[] depth_data;
        public int color_width;
        public int color_height;
        public byte[] color_data;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public pmPoint[] bounding;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public pmPoint[] boundingRGB;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CvResolution
    {
        public int width;
        public int height;
    }

    //定长补偿（mm）
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FixedSizeComp
    {
        public float xDirection;
        public float yDirection;
        public float zDirection;
    }
}
