/*
 * Drives a native package-measurement DLL through P/Invoke and keeps the latest box sizes and
 * color frame for callers. OpenDevice creates the shared MeasureData and starts a worker thread.
 * That thread initializes the library, registers the data and event callbacks, enables the streams
 * through property writes and starts capture. It then polls IsRun until CloseDevice clears it, and
 * stops and deinitializes. The data callback dispatches each block by dataType; the measurement
 * handler writes sizes under measureDataObj and GetData copies them out under the same lock.
 * OpenDevice must run first, since measureData is null until then.
 */
using log4net;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace MELNOLIA.SDK.Measure.Percipio
{
    /// <summary>
    /// Plain holder for one result: three dimensions, the encoded color image bytes and two point
    /// arrays. GetData hands out a new instance whose array properties refer to the same arrays as
    /// the shared one.
    /// </summary>
    public class MeasureData
    {
        private double x; //长
        private double y; //宽
        private double z; //高
        private Byte[] imageData;
        private float[] pixelPoints;
        private float[] pixelPointsRGB;

        public double SizeX { set{x = value;} get { return x; } }
        public double SizeY { set{y = value;} get { return y; } }
        public double SizeZ { set{z = value;} get { return z; } }
        public Byte[] ImageData { set{imageData = value;} get { return imageData; } }
        public float[] PixelPoints { set{pixelPoints = value;} get { return pixelPoints; } }
        public float[] PixelPointsRGB { set { pixelPointsRGB = value; } get { return pixelPointsRGB; } }
    }

    /// <summary>
    /// ResetBackgroundImage sends this value through TYAppWriteCmd, and localEventFun compares an
    /// event's target_id with the same number to log how many more images the reset needs.
    /// </summary>
    public enum I_CMD_LIST
    {
        //复位背景
        I_CMD_RESET_BG_IMAGE = 0x30040001
    }

    /// <summary>
    /// Only the first member has an explicit value, so the rest count up from it: depth 1, color 2,
    /// package measure 4, and so on up to calib data 9. localDataFun and the handlers compare these
    /// with the Int16 dataType of each block header, so they must match the numbers the DLL sends.
    /// </summary>
    public enum I_DATA_TYPE_LIST
    {
        //DEPTH_DATA
        I_DATA_DEPTH_IMAGE = 0x01,
        //COLOR_DATA
        I_DATA_COLOR_IMAGE,
        //预览图
        I_DATA_SETUPPER_IMAGE,
        //包裹集成测量
        I_DATA_PACKAGE_MEASURE,
        //箱小面检测
        I_DATA_BOX_CUTTER,
        //空托盘识别
        I_DATA_EMPTY_PALLET,
        //异形编织袋计算
        I_DATA_BAG_CUTTER,
        //标定图像
        I_DATA_CALIB_IMAGE,
        //标定数据
        I_DATA_CALIB_DATA,
    }

    /// <summary>
    /// Numbered from 1 like the data types: RAW 1, PNG 2, JPG 3. The depth handler accepts RAW or
    /// JPG blocks, and the color handler accepts only JPG.
    /// </summary>
    public enum I_IMG_FORMAT_LIST
    {
        //RAW图
        I_IMG_FORMAT_RAW = 0x01,
        //PNG图
        I_IMG_FORMAT_PNG,
        //JPG图
        I_IMG_FORMAT_JPG,
        //图片格式还需往后方添加
        I_IMG_FORMAT_MAX
    }
    /// <summary>
    /// Four ints packed with no padding make 16 bytes, the buffer length Init passes when it reads
    /// rect properties.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CvRect
    {
        public int x;
        public int y;
        public int w;
        public int  h;
    }


    public class MeasureManager
    {
        /// <summary>
        /// Property ids for TYAppWriteProperty. Init writes true to each of the three bool ids
        /// before starting capture, and reads I_PROPERTY_rect_ROI back into a CvRect.
        /// </summary>
        const int I_PROPERTY_bool_GRAB_DEPTH = 0x40010101;
        //RGB穿透
        const int I_PROPERTY_bool_GRAB_COLOR = 0x40010102;
        //集成测量
        const int I_PROPERTY_bool_GRAB_PM = 0x40010104;
        //感兴趣区域
        const int I_PROPERTY_rect_ROI = 0x30040103;

        /// <summary>
        /// Every import is a StdCall entry point in the same DLL and returns an Int32 status, which
        /// callers treat as success only when it is 0. TYAppInit takes an argv-style array of
        /// pointers to NUL-terminated byte strings, as built by StringToByteArray.
        /// </summary>
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern Int32 TYAppInit(Int32 argc, IntPtr[] argv);

        [DllImport("PercipioPackageMeasure-Singlemt.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern Int32 TYAppDeinit();
        
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern Int32 TYAppSetDataCallback(TYAppData_CallBack callback, IntPtr user_data);

        [DllImport("PercipioPackageMeasure-Singlemt.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern Int32 TYAppSetEventCallback(TYAppEvent_CallBack callback, IntPtr user_data);

        [DllImport("PercipioPackageMeasure-Singlemt.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern Int32 TYAppStart();
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern Int32 TYAppStop();

        [DllImport("PercipioPackageMeasure-Singlemt.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern Int32 TYAppCalcOnce();

        /// <summary>
        /// buff must point to at least buflen writable bytes; Init passes the address of a local
        /// int as pfilled.
        /// </summary>
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern Int32 TYAppReadProperty(Int32 prop_id, IntPtr buff, Int32 buflen, IntPtr pfilled);
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern Int32 TYAppWriteProperty(Int32 prop_id, IntPtr buff, Int32 buflen);
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern Int32 TYAppWriteCmd(Int32 cmd_id);
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void TYAppLastError(IntPtr pStatus, IntPtr pMsg, Int32 size);
        /// <summary>
        /// Both callback types receive a header pointer, a data pointer and the user_data pointer
        /// given at registration; localDataFun parses everything from head.
        /// </summary>
        public delegate  void TYAppData_CallBack(IntPtr head, IntPtr data, IntPtr user_data);
        public delegate void TYAppEvent_CallBack(IntPtr head, IntPtr data, IntPtr user_data);


        /// <summary>
        /// The DLL keeps only the function pointer made from this delegate. The field must
        /// therefore keep referencing the same delegate while callbacks can arrive; clearing or
        /// replacing it during capture lets the GC collect the delegate behind that pointer.
        /// </summary>
        public static TYAppData_CallBack AppDataFunc = null;// 保存指针，防止被引擎释放
        public static TYAppEvent_CallBack AppEventFunc = null;


        /// <summary>
        /// Set by OpenDevice and cleared by CloseDevice. The worker thread checks it every 100 ms,
        /// and only after seeing false does it go on to TYAppStop and TYAppDeinit.
        /// </summary>
        private static Boolean IsRun =  false;
        /// <summary>
        /// Created by OpenDevice and shared by the callbacks and GetData; the measurement handler
        /// and GetData hold measureDataObj around the sizes and point arrays.
        /// </summary>
        private static MeasureData measureData = null;
        private static Thread thread = null;
        private static object measureDataObj = new object();
        private static object triggerDataObj = new object();

        // 定义delegate类型，和事件类型
        // 弹窗提示
        public delegate void PopupMessageDelegate(string messageStr);
        /// <summary>
        /// Raised from the measurement handler when a flagged edge distance is negative. Handlers
        /// run synchronously inside the native data callback, so a slow handler delays that
        /// callback's return to the DLL.
        /// </summary>
        static private PopupMessageDelegate popupMessageEvent;
        public static event PopupMessageDelegate PopupMessageEvent
        {
            add
            {
                popupMessageEvent += value;
            }
            remove
            {
                popupMessageEvent -= value;
            }
        }
        // 取消弹窗提示
        public delegate void HidePopupMessageDelegate();
        /// <summary>
        /// Raised after every accepted measurement so that a popup on screen can be dismissed; it
        /// fires even when no popup was shown.
        /// </summary>
        static private HidePopupMessageDelegate hidePopupMessageEvent;
        public static event HidePopupMessageDelegate HidePopupMessageEvent
        {
            add
            {
                hidePopupMessageEvent += value;
            }
            remove
            {
                hidePopupMessageEvent -= value;
            }
        }

        /// <summary>
        /// Copies s into a NUL-terminated block of s.Length + 1 bytes from AllocCoTaskMem, keeping
        /// only the low 8 bits of each char; for example, "2" becomes 0x32 0x00. The block is
        /// released only by Marshal.FreeCoTaskMem, and a null s throws.
        /// </summary>
        static public IntPtr StringToByteArray(string s)
        {
            IntPtr intPtr1 = new IntPtr();
            byte[] byteBuf = new byte[s.Length + 1];
            for (int index1 = 0; index1 < s.Length; ++index1)
                byteBuf[index1] = (byte)s.ToCharArray()[index1];
            byteBuf[s.Length] = (byte)0;
            intPtr1 = Marshal.AllocCoTaskMem(s.Length + 1);
            Marshal.Copy(byteBuf, 0, intPtr1, s.Length + 1);
            return intPtr1;
        }

        /// <summary>
        /// size should be at least Marshal.SizeOf of the structure, because StructureToPtr writes
        /// the full marshaled size into the size-byte block. The method returns exactly size bytes
        /// and frees the temporary block before returning.
        /// </summary>
        static public byte[] StructureToByteArray(object structObj, int size)
        {
            byte[] bytes = new byte[size];
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            // 将结构体拷到分配好的内存空间
            Marshal.StructureToPtr(structObj, structPtr, false);
            // 从内存空间拷到byte数组
            Marshal.Copy(structPtr, bytes, 0, size);
            // 释放内存空间
            Marshal.FreeHGlobal(structPtr);
            // 返回byte数组
            return bytes;
        }

        /// <summary>
        /// Returns null when bytes is shorter than the marshaled size of type, and ignores any
        /// extra bytes. For CvRect, which needs 16 bytes, a 12-byte array gives null and a 20-byte
        /// array uses its first 16.
        /// </summary>
        static public object BytesToStruct(byte[] bytes,Type type)
        {
            int size = Marshal.SizeOf(type);
            if (size > bytes.Length)
            {
                return null;
            }
            //分配结构体大小的内存空间
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            //将byte数组拷到分配好的内存空间
            Marshal.Copy(bytes, 0, structPtr, size);
            //将内存空间转换为目标结构体
            object obj = Marshal.PtrToStructure(structPtr, type);
            //释放内存空间
            Marshal.FreeHGlobal(structPtr);
            //返回结构体
            return obj;
        }




        /// <summary>
        /// localDataFun passes the block's head pointer as result and 0 as blockSize, so the header
        /// is parsed from the start of the block and blockSize is not used. The pixel payload is
        /// taken as the imgHeader.size bytes that directly follow the header.
        /// </summary>
        static public void CsharpCall_localDepth_Callback(IntPtr result, int blockSize, IntPtr user_data)
        {

            ImageHeader imgHeader = (ImageHeader)Marshal.PtrToStructure(result, typeof(ImageHeader));
            if (imgHeader.blk.dataType == Convert.ToInt32(I_DATA_TYPE_LIST.I_DATA_DEPTH_IMAGE)
                && (imgHeader.format == Convert.ToInt32(I_IMG_FORMAT_LIST.I_IMG_FORMAT_RAW) || imgHeader.format == Convert.ToInt32(I_IMG_FORMAT_LIST.I_IMG_FORMAT_JPG)))
            {
                AllData alldata = (AllData)Marshal.PtrToStructure(user_data, typeof(AllData));
                int width = imgHeader.width;
                int height = imgHeader.height;
                byte[] dataArray = new byte[imgHeader.size];
                //获取DEPTH数据
                result = IntPtr.Add(result, Marshal.SizeOf(imgHeader));
                // The offset is the header's marshaled size, so this depends on the DLL placing
                // the payload immediately after a header of exactly that size.
                Marshal.Copy(result, dataArray, 0, imgHeader.size);

                alldata.newDepth = true;
            }       

        }
        /// <summary>
        /// Accepts only JPG color blocks. It copies imgHeader.size encoded bytes from right after
        /// the header and stores that array as measureData.ImageData, replacing the previous frame.
        /// </summary>
        static public void CsharpCall_localColor_Callback(IntPtr result, int blockSize, IntPtr user_data)
        {
            ImageHeader imgHeader = (ImageHeader)Marshal.PtrToStructure(result, typeof(ImageHeader));
            if (imgHeader.blk.dataType == Convert.ToInt32(I_DATA_TYPE_LIST.I_DATA_COLOR_IMAGE)
                && (imgHeader.format == Convert.ToInt32(I_IMG_FORMAT_LIST.I_IMG_FORMAT_JPG)))
            {
                AllData alldata = (AllData)Marshal.PtrToStructure(user_data, typeof(AllData));
                int width = imgHeader.width;
                int height = imgHeader.height;
                byte[] dataArray = new byte[imgHeader.size];

                //获取COLOR数据
                int len = Marshal.SizeOf(imgHeader);
                result = IntPtr.Add(result, Marshal.SizeOf(imgHeader));
                Marshal.Copy(result, dataArray, 0, imgHeader.size);

                measureData.ImageData = dataArray;

                alldata.newColor = true;
            }
        }
        /// <summary>
        /// Handles one package measurement block. Blocks of any other type are dropped with an
        /// error log; otherwise the result is either rejected because the item lies past a flagged
        /// edge, or its rounded-up sizes and point arrays are stored.
        /// </summary>
        static public void CsharpCall_localPM_Callback(IntPtr result, int blockSize, IntPtr user_data)
        {
            PackageInfo PInfo = (PackageInfo)Marshal.PtrToStructure(result, typeof(PackageInfo));
            if (PInfo.blk.dataType != Convert.ToInt32(I_DATA_TYPE_LIST.I_DATA_PACKAGE_MEASURE))
            {
                Log.Logger.LOG_ERROR.ErrorFormat("localPM_Callback data type err!");
                return;
            }
           
            // && binds tighter than ||, so each line pairs one bit of OPERATIOR_POSITION with one
            // edge: 1 left, 2 top, 4 right, 8 bottom. With position 0x05 only left and right are
            // checked, so a negative distanceTop on its own still leaves the result accepted.
            if ((OPERATIOR_POSITION & 0x0001) != 0 && PInfo.distanceLeft < 0
                || (OPERATIOR_POSITION & 0x0002) != 0 && PInfo.distanceTop < 0
                || (OPERATIOR_POSITION & 0x0004) != 0 && PInfo.distanceRight < 0
                || (OPERATIOR_POSITION & 0x0008) != 0 && PInfo.distanceBottom < 0)
            {
                lock (measureDataObj)
                {
                    // A value of -1 in all three sizes marks a rejected result, and GetData
                    // returns null while it holds.
                    measureData.SizeX = -1;
                    measureData.SizeY = -1;
                    measureData.SizeZ = -1;
                }
                // 物品超出称台或人手未离开称台，请靠里面放置物品！
                Log.Logger.LOG_ERROR.ErrorFormat("物品超出称台或人手未离开称台，请靠里面放置物品!\n");
                if (popupMessageEvent != null)
                    popupMessageEvent("物品超出称台或人手未离开称台，请靠里面放置物品!");
                // Asks for another calculation at once, so a further measurement block follows
                // without an outside trigger; its status is ignored.
                MeasureManager.TYAppCalcOnce();
            }
            else
            {
                // Math.Ceiling rounds each size up to a whole number: 12.1 becomes 13, and 12.0
                // stays 12.
                lock (measureDataObj)
                {
                    // 获取长宽高信息
                    measureData.SizeX = Math.Ceiling(PInfo.sizeX);
                    measureData.SizeY = Math.Ceiling(PInfo.sizeY);
                    measureData.SizeZ = Math.Ceiling(PInfo.sizeZ);
                    // The point arrays are stored by reference, so measureData shares them with
                    // the PInfo value just marshaled.
                    measureData.PixelPoints = PInfo.pixelPoints;
                    measureData.PixelPointsRGB = PInfo.pixelPointsRGB;
                }

                if (hidePopupMessageEvent!=null)
                    hidePopupMessageEvent();
            }
            // Logs after both branches. The (int) cast truncates toward zero, so a rejected result
            // logs -1 for each size.
            Log.Logger.LOG_ERROR.ErrorFormat(String.Format("SizeX:{0}, SizeY:{1}, SizeZ:{2}\n", (int)measureData.SizeX, (int)measureData.SizeY, (int)measureData.SizeZ));
        }
        /// <summary>
        /// Handles library events. When error_id is nonzero, data is read as an ANSI NUL-terminated
        /// message, logged, and the handler returns; otherwise the action, target, uid and length
        /// are logged.
        /// </summary>
        static public void localEventFun(IntPtr head, IntPtr data, IntPtr user_data)
        {
            XData xdata = (XData)Marshal.PtrToStructure(head, typeof(XData));

            if (0 != xdata.error_id)
            {
                // 上位机写的属性值非法的错误处理
                string msg = Marshal.PtrToStringAnsi(data);
                Log.Logger.LOG_ERROR.ErrorFormat("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!{0}", "\n");
                Log.Logger.LOG_ERROR.ErrorFormat("####MSG:{0} {1}", xdata.error_id, msg);
                Log.Logger.LOG_ERROR.ErrorFormat("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!{0}", "\n");
                return;
            }

            Log.Logger.LOG_ERROR.ErrorFormat("got event: act({0}) tar({1}) uid({2}) len({3})", xdata.action_id, xdata.target_id, xdata.uid, xdata.length);
            //0x30040001, 需要 trg asm 的校正背景图片
            if (805568513 == xdata.target_id)  
            {
                // For this target, data points to a single int: the number of further images the
                // background reset still needs.
                int need = (int)Marshal.PtrToStructure(data, typeof(int));
                Log.Logger.LOG_ERROR.ErrorFormat("Reset bg need {0} images more{1}", need, "\n");
            }
        }
        /// <summary>
        /// Reads only the leading BlockHeader to get dataType, then passes the same head pointer to
        /// the matching handler. That handler re-reads it as its own header type and checks
        /// blk.dataType again. Any other type, such as calibration data, is ignored.
        /// </summary>
        static public void localDataFun(IntPtr head, IntPtr data, IntPtr user_data)
        {
            BlockHeader blk = (BlockHeader)Marshal.PtrToStructure(head, typeof(BlockHeader));
            switch (blk.dataType)
            {
                case (int)I_DATA_TYPE_LIST.I_DATA_DEPTH_IMAGE:
                    CsharpCall_localDepth_Callback(head, 0, user_data);
                    break;
                case (int)I_DATA_TYPE_LIST.I_DATA_COLOR_IMAGE:
                    CsharpCall_localColor_Callback(head, 0, user_data);
                    break;
                case (int)I_DATA_TYPE_LIST.I_DATA_PACKAGE_MEASURE:
                    CsharpCall_localPM_Callback(head, 0, user_data);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Copies bytes into a new AllocHGlobal block of the same length, which is released only by
        /// Marshal.FreeHGlobal.
        /// </summary>
        public static IntPtr BytesToIntptr(Byte[] bytes)
        {
            int size = bytes.Length;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.Copy(bytes, 0, buffer, size);
            return buffer;
        }
        /// <summary>
        /// An instance method that sets a static field, so every MeasureManager shares the value.
        /// The measurement handler reads it for each result, so a change applies from the next
        /// result onward; only the low four bits are tested.
        /// </summary>
        public void setOperatorPosition(Byte position)
        {
            OPERATIOR_POSITION = position;
        }
        //
        // 打开相机
        //
        static private byte OPERATIOR_POSITION = 0; //操作台位置
        /// <summary>
        /// measureData is assigned before the thread starts, so it already exists when the
        /// callbacks registered in Init first run. The method returns at once, and initialization
        /// failures appear only in the error log. Calling it a second time creates a new
        /// MeasureData and another worker thread.
        /// </summary>
        public  void OpenDevice()
        {
            IsRun = true;
            measureData = new MeasureData();

            thread = new Thread(new ThreadStart(Init));
            
            thread.Start();
        }

        /// <summary>
        /// Runs on the worker thread in this order: init, callbacks, property writes and reads,
        /// start, wait, stop, deinit. On any nonzero status the step is logged and the thread ends
        /// there, skipping every later step, including TYAppStop and TYAppDeinit.
        /// </summary>
        private unsafe void Init()
        {
            Int32 ret = 0;

            //
            //  TYAppInit
            //

            IntPtr[]  paramArray = new IntPtr[4];
            // argv holds four NUL-terminated single-byte strings, matching the count 4 passed as
            // argc.
            paramArray[0] = StringToByteArray("mypathname");
            paramArray[1] = StringToByteArray("-logL");
            paramArray[2] = StringToByteArray("2");
            paramArray[3] = StringToByteArray("-log2file");

           

            // paramArrayLen：1 对用paramArray的长度，若不包含逗号则为1，有n个逗号则为n+1。
            ret = TYAppInit(4, paramArray);
            if (0 != ret) {
                Log.Logger.LOG_ERROR.ErrorFormat( "TYAppInit error : {0}", ret);
                return;
            }

            //
            //  TYAppSetDataCallback, TYAppSetEventCallback 设置读数据回调，事件回调。
            //

            AllData alldata = new AllData();
            // alldata is marshaled into an AllocHGlobal block, and that one pointer is registered
            // as user_data for both callbacks, so every callback receives the same address.
            alldata.exit = false;
            alldata.newDepth = false;
            alldata.newColor = false;

            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(alldata));
            Marshal.StructureToPtr(alldata, ptr, false);


            // Each delegate is stored in its static field before registration, so it is already
            // referenced when the DLL can first call it.
            AppDataFunc = new TYAppData_CallBack(localDataFun);
            TYAppSetDataCallback(AppDataFunc,ptr); 

            AppEventFunc = new TYAppEvent_CallBack(localEventFun);
            TYAppSetEventCallback(AppEventFunc, ptr);

            //
            //  TYAppWriteProperty 写属性 启动相机流中的数据项
            //

            bool t = true;
            //设置属性代码，ref的效果
            bool * p = & t;
            // t is a stack local of this unsafe method, and its address is passed to the DLL only
            // for the duration of each TYAppWriteProperty call. Is64BitProcess selects Int64 or
            // Int32 for the conversion so that the whole address fits in the IntPtr.
            IntPtr buff = new IntPtr();
            if (Environment.Is64BitProcess)
            {
                buff = new IntPtr((Int64)p);
            }
            else
            {
                buff = new IntPtr((Int32)p);
            }
            ret = TYAppWriteProperty(I_PROPERTY_bool_GRAB_DEPTH, buff, Marshal.SizeOf(t));
            if (0 != ret)
            {
                Log.Logger.LOG_ERROR.ErrorFormat(String.Format("TYAppWriteProperty I_PROPERTY_bool_GRAB_DEPTH error : {0}", ret));
                return;
            }
            // The same true value is reused for the color and measurement grab properties; only
            // the property id changes.
            p = &t;
            buff = new IntPtr();
            if (Environment.Is64BitProcess)
            {
                buff = new IntPtr((Int64)p);
            }
            else
            {
                buff = new IntPtr((Int32)p);
            }
            ret = TYAppWriteProperty(I_PROPERTY_bool_GRAB_COLOR, buff, Marshal.SizeOf(t));
            if (0 != ret)
            {
                Log.Logger.LOG_ERROR.ErrorFormat(String.Format( "TYAppWriteProperty I_PROPERTY_bool_GRAB_COLOR error : {0}", ret));
                return;
            }
            p = &t;
            buff = new IntPtr();
            if (Environment.Is64BitProcess)
            {
                buff = new IntPtr((Int64)p);
            }
            else
            {
                buff = new IntPtr((Int32)p);
            }
            ret = TYAppWriteProperty(I_PROPERTY_bool_GRAB_PM, buff, Marshal.SizeOf(t));
            if (0 != ret)
            {
                Log.Logger.LOG_ERROR.ErrorFormat(String.Format("TYAppWriteProperty I_PROPERTY_bool_GRAB_PM error : {0}", ret));
                return;
            }

            // Integer properties follow the same pattern as the bool ones, with buflen
            // Marshal.SizeOf(int), which is 4.
            int mode2 = 3;
            //导航模式： 0：无导航上传；1：SLAM导航模式； 2：集成测量模式上传； 3：操作台测量模式
            int* p2 = &mode2;
            buff = new IntPtr();
            if (Environment.Is64BitProcess)
            {
                buff = new IntPtr((Int64)p2);
            }
            else
            {
                buff = new IntPtr((Int32)p2);
            }
            ret = TYAppWriteProperty(805437697, buff, Marshal.SizeOf(mode2));
            if (0 != ret)
            {
                Log.Logger.LOG_ERROR.ErrorFormat(String.Format("TYAppWriteProperty error : {0}", ret));
                return;
            }
            int flexibleBagType = 3;
            p2 = &flexibleBagType;
            buff = new IntPtr();
            if (Environment.Is64BitProcess)
            {
                buff = new IntPtr((Int64)p2);
            }
            else
            {
                buff = new IntPtr((Int32)p2);
            }
            ret = TYAppWriteProperty(805372161, buff, Marshal.SizeOf(flexibleBagType));
            if (0 != ret)
            {
                Log.Logger.LOG_ERROR.ErrorFormat(String.Format("TYAppWriteProperty error : {0}", ret));
                return;
            }


            //
            //  TYAppWriteProperty 写ROI区域属性 启动相机流中的数据项  rectROI是以240x320为例。
            //

            CvRect rectROI = new CvRect();
            rectROI.x = 170;
            rectROI.y = 130;
            rectROI.w = 300;
            rectROI.h = 220;
            CvRect* p3 = &rectROI;
            buff = new IntPtr((Int32)p3);
            if (0 != ret)
            {
                Log.Logger.LOG_ERROR.ErrorFormat(String.Format("TYAppWriteProperty error : {0}", ret));
                return;
            }

            CvRect rectOneshotROI = new CvRect();
            rectOneshotROI.x = 160;
            rectOneshotROI.y = 120;
            rectOneshotROI.w = 320;
            rectOneshotROI.h = 240;
            p3 = &rectOneshotROI;
            buff = new IntPtr((Int32)p3);
            if (0 != ret)
            {
                Log.Logger.LOG_ERROR.ErrorFormat(String.Format("TYAppWriteProperty error : {0}", ret));
                return;
            }

            //
            //  TYAppReadProperty 读ROI区域属性 启动相机流中的数据项
            //

            CvRect rectROI2 = new CvRect();
            // Reads the current ROI back into rectROI2. buflen is Marshal.SizeOf(CvRect), 16
            // bytes, and the address of filled2 is passed as pfilled.
            int filled2 = 0;
            p3 = &rectROI2;
            int * p4 = & filled2;
            buff = new IntPtr();
            IntPtr buff2 = new IntPtr();
            if (Environment.Is64BitProcess)
            {
                buff = new IntPtr((Int64)p3);
                buff2 = new IntPtr((Int64)p4);
            }
            else
            {
                buff = new IntPtr((Int32)p3);
                buff2 = new IntPtr((Int32)p4);
            }
            ret = TYAppReadProperty(I_PROPERTY_rect_ROI, buff, Marshal.SizeOf(rectROI2), buff2);
            if (0 != ret)
            {
                Log.Logger.LOG_ERROR.ErrorFormat(String.Format("TYAppReadProperty error : {0}", ret));
                return;
            }

            // The same read pattern for a second rect-sized property, into rectOneshotROIG and
            // filled3.
            CvRect rectOneshotROIG = new CvRect();
            int filled3 = 0;
            p3 = &rectOneshotROIG;
            p4 = &filled3;
            buff = new IntPtr();
            buff2 = new IntPtr();
            if (Environment.Is64BitProcess)
            {
                buff = new IntPtr((Int64)p3);
                buff2 = new IntPtr((Int64)p4);
            }
            else
            {
                buff = new IntPtr((Int32)p3);
                buff2 = new IntPtr((Int32)p4);
            }
            ret = TYAppReadProperty(805568780, buff, Marshal.SizeOf(rectOneshotROIG), buff2);
            if (0 != ret)
            {
                Log.Logger.LOG_ERROR.ErrorFormat(String.Format("TYAppReadProperty error : {0}", ret));
                return;
            }
            // Capture starts only after the callbacks and stream properties are set, so the first
            // blocks reach localDataFun with depth, color and measurement already enabled.
            ret = TYAppStart();
            if (0 != ret)
            {
                Log.Logger.LOG_ERROR.ErrorFormat("TYAppStart error : {0}", ret);
                return;
            }

            // Keeps the thread, and with it the library session, alive until CloseDevice clears
            // IsRun; the 100 ms sleep bounds how long stopping takes to begin.
            while (true)
            {
                if (!IsRun)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

           
            //
            // TYAppStop 停相机
            //
                ret = TYAppStop();
                // TYAppDeinit runs only after a successful stop; if stop fails, the code logs and
                // returns without deinitializing.
                if (0 != ret)
                {
                    Log.Logger.LOG_ERROR.ErrorFormat("TYAppStop error : {0}", ret);
                    return;
                }

            //
            //  TYAppDeinit 释放资源
            //
            ret = TYAppDeinit();
            if (0 != ret) {
                Log.Logger.LOG_ERROR.ErrorFormat("TYAppDeinit error : {0}", ret);
                return;
            }
        }
        /// <summary>
        /// Only clears IsRun and returns. The worker thread notices within about 100 ms and then
        /// stops and deinitializes, so the device may still be running when this method returns.
        /// </summary>
        public void CloseDevice()
        {
            IsRun = false;
        }
        /// <summary>
        /// Returns true when the DLL accepts the reset command with status 0. Progress is reported
        /// later through localEventFun, which logs how many more images are needed.
        /// </summary>
        public bool ResetBackgroundImage()
        {
            int rc = TYAppWriteCmd(Convert.ToInt32(I_CMD_LIST.I_CMD_RESET_BG_IMAGE));
            if (0 != rc)
            {
                Log.Logger.LOG_ERROR.ErrorFormat("TYAppWriteCmd error : {0}", rc);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Copies the result under measureDataObj and returns null only when all three sizes are
        /// negative, as after a rejected result. Before any measurement arrives, the fresh
        /// MeasureData holds 0, 0, 0, so a copy with zero sizes is returned. The arrays are shared
        /// with the stored result, not duplicated.
        /// </summary>
        public MeasureData GetData()
        {
            MeasureData md = null;
            lock(measureDataObj)
            {
                if(measureData.SizeX >= 0 || measureData.SizeY >= 0 || measureData.SizeZ >=0)
                {
                    MeasureData my = new MeasureData();
                    my.SizeX = measureData.SizeX;
                    my.SizeY = measureData.SizeY;
                    my.SizeZ = measureData.SizeZ;
                    my.ImageData = measureData.ImageData;
                    my.PixelPoints = measureData.PixelPoints;
                    my.PixelPointsRGB = measureData.PixelPointsRGB;
                    md = my;
                }
            }
            return md;
        }
        /// <summary>
        /// Asks the DLL for one calculation and ignores its status. The result arrives
        /// asynchronously through the measurement handler, so GetData called right after may still
        /// return the previous result.
        /// </summary>
        public void TriggerOnce()
        {
            TYAppCalcOnce();
        }
    }
    /// <summary>
    /// Marshaled once into unmanaged memory in Init and passed as user_data; the depth and color
    /// handlers read a copy of it back with PtrToStructure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct AllData
    {
        public bool exit;
        public bool newDepth;
        public bool newColor;
        public vec3i_box_size boxSize;
        public int depth_width;
        public int depth_height;
        public UInt16[] depth_data;
        public int color_width;
        public int color_height;
        public Byte[] color_data;
        /// <summary>
        /// ByValArray with SizeConst 8 stores exactly eight pmPoint values inline in the structure.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public pmPoint[] bounding;
    };
    //图像数据段信息头
    [StructLayout(LayoutKind.Sequential,Pack=1)]
    public struct BlockHeader
    {
        /// <summary>
        /// With Pack = 1 the header is 4 + 2 + 2 + 24 = 32 bytes: the timestamp, two Int16 fields
        /// and six reserved Int32s. localDataFun reads only dataType from it.
        /// </summary>
        public Int32 timestamp;

        public Int16 err;//图像数据有效位
        public Int16 dataType;//不同数据类型，如深度图，彩色图等

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]//进程间预留
        public Int32[] __rsvd;
    }
}
