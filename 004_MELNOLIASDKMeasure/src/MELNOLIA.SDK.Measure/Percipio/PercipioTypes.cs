// The data blocks of the Percipio package-measuring SDK (PercipioPackageMeasure-Singlemt.dll), whose C# header is not in the tree: shapes as DRPMEASUREC_.cs reads them, layout as stubs/Percipio/percipio.c writes them.
using System;
using System.Runtime.InteropServices;

namespace MELNOLIA.SDK.Measure.Percipio
{
    //包裹长宽高
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct vec3i_box_size
    {
        /// <summary>
        /// Pack = 1 on every struct here means no padding. This one is exactly 12 bytes, and field
        /// order and types must match the native layout.
        /// </summary>
        public int sizeX;
        public int sizeY;
        public int sizeZ;
    }

    //像素坐标点
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct pmPoint
    {
        public int x;
        public int y;
    }

    //图像数据头，图像数据紧随其后
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ImageHeader
    {
        /// <summary>
        /// The image data starts right after these sizeof(BlockHeader) + 16 bytes.
        /// </summary>
        public BlockHeader blk;
        public Int32 format;
        public Int32 width;
        public Int32 height;
        public Int32 size;
    }

    //包裹测量结果：距检测区四边的距离（负数为超出），长宽高（mm），深度图与彩色图上的四个角点
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PackageInfo
    {
        public BlockHeader blk;
        public Int32 type;
        public float distanceLeft;
        public float distanceTop;
        public float distanceRight;
        public float distanceBottom;
        public float sizeX;
        public float sizeY;
        public float sizeZ;
        /// <summary>
        /// Both arrays are fixed at eight floats for the four corner points. Changing SizeConst
        /// changes the struct size the native side expects.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public float[] pixelPoints;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public float[] pixelPointsRGB;
    }

    //事件头
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct XData
    {
        /// <summary>
        /// Five Int32 values back to back, 20 bytes.
        /// </summary>
        public Int32 error_id;
        public Int32 action_id;
        public Int32 target_id;
        public Int32 uid;
        public Int32 length;
    }
}
