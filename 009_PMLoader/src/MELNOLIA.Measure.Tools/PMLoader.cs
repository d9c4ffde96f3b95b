/*
 * Wraps a native measurement library loaded through P/Invoke, configures it by writing and reading
 * numbered properties, starts it, and collects what it reports into the shared static gdata. The
 * library calls back into localDataFun and localEventFun: the data path reads a block header,
 * picks a handler by block type, copies depth or color bytes into reusable buffers or records a
 * measured box size and corner points, then raises the matching static events. loadPM and
 * loadInstall configure and start the library, then block their caller in a loop until gdata.exit
 * becomes true, stop the library and signal mPmEvent. unloadPM, destroyPM and unloadInstall set
 * that flag and wait on mPmEvent, so they only return once the loop has finished. initPM runs
 * TYAppInit and destroyPM ends with TYAppDeinit, and the typed read/write helpers pass the address
 * of a stack local as the property buffer.
 */
using MELNOLIA.SDK.Measure.Percipio;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace MELNOLIA.Measure.Tools
{
    public class PMLoader
    {
        #region  导入PercipioPackageMeasure-Singlemt.dll中的相关方法说明
        /// <summary>
        /// Both callback shapes take a header pointer, a payload pointer and the user_data pointer
        /// that was registered with them.
        /// </summary>
        public delegate void TYAppData_CallBack(IntPtr head, IntPtr data, IntPtr user_data);
        public delegate void TYAppEvent_CallBack(IntPtr head, IntPtr data, IntPtr user_data);
        /// <summary>
        /// Arguments follow the C argc/argv convention, and each argv entry must point to a
        /// NUL-terminated byte string such as those built by StringToByteArray.
        /// </summary>
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CharSet = CharSet.Unicode, EntryPoint = "TYAppInit", CallingConvention = CallingConvention.StdCall)]
        public static extern int TYAppInit(int argc, IntPtr[] argv);
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CharSet = CharSet.Unicode, EntryPoint = "TYAppDeinit", CallingConvention = CallingConvention.StdCall)]
        public static extern int TYAppDeinit();
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CharSet = CharSet.Ansi, EntryPoint = "TYAppSetDataCallback", CallingConvention = CallingConvention.StdCall)]
        public static extern int TYAppSetDataCallback(TYAppData_CallBack callback, IntPtr user_data);
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CharSet = CharSet.Ansi, EntryPoint = "TYAppSetEventCallback", CallingConvention = CallingConvention.StdCall)]
        public static extern int TYAppSetEventCallback(TYAppEvent_CallBack callback, IntPtr user_data);
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CharSet = CharSet.Ansi, EntryPoint = "TYAppStart", CallingConvention = CallingConvention.StdCall)]
        public static extern int TYAppStart();
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CharSet = CharSet.Ansi, EntryPoint = "TYAppStop", CallingConvention = CallingConvention.StdCall)]
        public static extern int TYAppStop();
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CharSet = CharSet.Ansi, EntryPoint = "TYAppCalcOnce", CallingConvention = CallingConvention.StdCall)]
        public static extern int TYAppCalcOnce();
        /// <summary>
        /// The library fills buff, which holds up to buflen bytes, and writes a count through
        /// pfilled. A nonzero return marks failure, and every helper below treats it that way.
        /// </summary>
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CharSet = CharSet.Ansi, EntryPoint = "TYAppReadProperty", CallingConvention = CallingConvention.StdCall)]
        public static extern int TYAppReadProperty(int prop_id, IntPtr buff, int buflen, IntPtr pfilled);
        /// <summary>
        /// buff must hold at least buflen bytes for the given prop_id. The helpers in this class
        /// point it at a stack local that lives only for the duration of the call.
        /// </summary>
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CharSet = CharSet.Ansi, EntryPoint = "TYAppWriteProperty", CallingConvention = CallingConvention.StdCall)]
        public static extern int TYAppWriteProperty(int prop_id, IntPtr buff, int buflen);
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CharSet = CharSet.Ansi, EntryPoint = "TYAppWriteCmd", CallingConvention = CallingConvention.StdCall)]
        public static extern int TYAppWriteCmd(int cmd_id);

        /// <summary>
        /// The library writes a status int through pStatus and a message of at most size bytes into
        /// pMsg.
        /// </summary>
        [DllImport("PercipioPackageMeasure-Singlemt.dll", CharSet = CharSet.Ansi, EntryPoint = "TYAppLastError", CallingConvention = CallingConvention.StdCall)]
        public static extern void TYAppLastError(IntPtr pStatus, IntPtr pMsg, int size);
        #endregion

        /// <summary>
        /// Builds a NUL-terminated single-byte string in CoTaskMem for native argv use. Each char
        /// is cast to byte, which keeps only its low 8 bits, so only characters below 256 come
        /// through unchanged. For example "-logL" gives 6 bytes: five characters and a trailing 0.
        /// The caller owns the returned block.
        /// </summary>
        public static IntPtr StringToByteArray(String s)
        {
            IntPtr ptrStr = new IntPtr();
            // One extra byte holds the terminating zero.
            byte[] bytes = new byte[s.Length + 1];
            for (int i = 0; i < s.Length; i++)
            {
                bytes[i] = (byte)s.ToCharArray()[i];
            }
            bytes[s.Length] = 0;
            ptrStr = Marshal.AllocCoTaskMem(s.Length + 1);
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, ptrStr, s.Length + 1);
            return ptrStr;
        }

        /// <summary>
        /// Marshals structObj into a temporary HGlobal block and copies size bytes back into a
        /// managed array. StructureToPtr writes the full marshalled size of the object, so size is
        /// expected to be at least that large. The temporary block is freed before the method
        /// returns.
        /// </summary>
        public static byte[] StructureToByteArray(object structObj, int size)
        {
            byte[] bytes = new byte[size];
            IntPtr structPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            System.Runtime.InteropServices.Marshal.StructureToPtr(structObj, structPtr, false);
            System.Runtime.InteropServices.Marshal.Copy(structPtr, bytes, 0, size);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(structPtr);
            return bytes;
        }

        /// <summary>
        /// byte数组转任意结构体
        /// </summary>
        public static object BytesToStruct(byte[] bytes, Type type)
        {
            //得到结构体的大小
            int size = System.Runtime.InteropServices.Marshal.SizeOf(type);
            //byte数组长度小于结构体的大小
            if (size > bytes.Length)
            {
                //返回空
                return null;
            }
            //分配结构体大小的内存空间
            IntPtr structPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            //将byte数组拷到分配好的内存空间
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, structPtr, size);
            //将内存空间转换为目标结构体
            object obj = System.Runtime.InteropServices.Marshal.PtrToStructure(structPtr, type);
            //释放内存空间
            System.Runtime.InteropServices.Marshal.FreeHGlobal(structPtr);
            //返回结构体
            return obj;
        }

        /// <summary>
        /// Guards the exit flag inside setGDataExit and getGDataExit.
        /// </summary>
        private static object gdatalocker = new object();
        /// <summary>
        /// The state shared by the callbacks, the load loops and the public control methods.
        /// initPM, loadPM and loadInstall each replace it with a fresh instance.
        /// </summary>
        private static AllData gdata;

        /// <summary>
        /// Raised with the depth buffer whenever a setup or depth block arrives, and raised again
        /// after each accepted PM result.
        /// </summary>
        public static event UpdateDepthDelegate UpdateDepthEvent;
        public static void CsharpCall_localSetupper_Callback(IntPtr result, int blockSize, IntPtr user_data)
        {
            // result points to an ImageHeader, and header.size payload bytes follow it directly.
            Object obj = Marshal.PtrToStructure(result, typeof(ImageHeader));
            ImageHeader header = (ImageHeader)obj;
            // This repeats the type check made by localDataFun, so a call with any other block
            // type returns without touching gdata.
            if (header.blk.dataType == (int)BLOCK_TYPE_INDEX.BLOCK_TYPE_SETUP)
            {
                // Only RAW and ZIP frames are taken. The payload bytes are copied as they are,
                // with no decoding here.
                if (header.format == (int)IMAGE_FROMAT_INDEX.IMAGE_FORMAT_RAW || header.format == (int)IMAGE_FROMAT_INDEX.IMAGE_FORMAT_ZIP)
                {
                    // do depth data update
                    gdata.depth_width = header.width;
                    gdata.depth_height = header.height;
                    // The buffer is reused across frames and reallocated only when the size
                    // changes. If the first frame has 1000 bytes, a second 1000-byte frame reuses
                    // the array and a 1200-byte frame resizes it. Subscribers therefore keep
                    // getting the same array, which later frames overwrite in place.
                    if (gdata.depth_data == null)
                        gdata.depth_data = new byte[header.size];
                    else if (gdata.depth_data.Length != header.size)
                        Array.Resize(ref gdata.depth_data, header.size);
                    // Steps past the marshalled size of ImageHeader to reach the pixel payload.
                    result = IntPtr.Add(result, Marshal.SizeOf(header));
                    Marshal.Copy(result, gdata.depth_data, 0, header.size);
                    if (UpdateDepthEvent != null)
                    {
                        UpdateDepthEvent(gdata.depth_data);
                    }
                    // This flag is never cleared by the callbacks. Once any frame has arrived,
                    // every later PM result raises the depth event again.
                    gdata.newDepth = true;
                }
            }
        }

        // 回调，将数据copy到gdata中
        public static void CsharpCall_localDepth_Callback(IntPtr result, int blockSize, IntPtr user_data)
        {
            // Handles depth blocks exactly as the setup handler does. It shares gdata.depth_data
            // with that handler, so the last block of either type wins.
            Object obj = Marshal.PtrToStructure(result, typeof(ImageHeader));
            ImageHeader header = (ImageHeader)obj;
            if (header.blk.dataType == (int)BLOCK_TYPE_INDEX.BLOCK_TYPE_DEPTH)
            {
                if (header.format == (int)IMAGE_FROMAT_INDEX.IMAGE_FORMAT_RAW || header.format == (int)IMAGE_FROMAT_INDEX.IMAGE_FORMAT_ZIP)
                {
                    // do depth data update
                    gdata.depth_width = header.width;
                    gdata.depth_height = header.height;
                    if (gdata.depth_data == null)
                        gdata.depth_data = new byte[header.size];
                    else if (gdata.depth_data.Length != header.size)
                        Array.Resize(ref gdata.depth_data, header.size);
                    result = IntPtr.Add(result, Marshal.SizeOf(header));
                    // Copies header.size bytes from just past the header into the depth buffer.
                    Marshal.Copy(result, gdata.depth_data, 0, header.size);
                    if (UpdateDepthEvent != null)
                    {
                        UpdateDepthEvent(gdata.depth_data);
                    }
                    gdata.newDepth = true;
                }
            }
        }
        /// <summary>
        /// Raised with the color buffer for each BMP color block, and again after each accepted PM
        /// result.
        /// </summary>
        public static event UpdateColorDelegate UpdateColorEvent;
        // 回调，将数据copy到gdata中
        public static void CsharpCall_localColor_Callback(IntPtr result, int blockSize, IntPtr user_data)
        {
            // Handles color blocks, with the same header-then-payload layout as the depth handler.
            Object obj = Marshal.PtrToStructure(result, typeof(ImageHeader));
            ImageHeader header = (ImageHeader)obj;
            if (header.blk.dataType == (int)BLOCK_TYPE_INDEX.BLOCK_TYPE_COLOR)
            {
                // Only BMP frames are stored. Other color formats are ignored and leave color_data
                // and newColor unchanged.
                if ( header.format == (int)IMAGE_FROMAT_INDEX.IMAGE_FORMAT_BMP)
                {
                    gdata.color_width = header.width;
                    gdata.color_height = header.height;
                    // The buffer is reused across frames and resized only when header.size
                    // changes, so subscribers see it overwritten in place.
                    if(gdata.color_data == null)
                        gdata.color_data = new byte[header.size];
                    else if (gdata.color_data.Length != header.size)
                        Array.Resize(ref gdata.color_data, header.size);
                    int imageOffset = Marshal.SizeOf(header);
                    result = IntPtr.Add(result, Marshal.SizeOf(header));
                    Marshal.Copy(result, gdata.color_data, 0, header.size);

                    if (UpdateColorEvent != null)
                    {
                        UpdateColorEvent(gdata.color_data);
                    }
                    // Stays true after the first frame, so the PM handler raises the color event
                    // again with the latest buffer.
                    gdata.newColor = true;
                }
            }
        }

        /// <summary>
        /// Raised with gdata after a measurement passes the edge checks.
        /// </summary>
        public static event UpdatePMDelegate UpdatePMEvent;


        /// <summary>
        /// Bit 0 enables the left-edge check, bit 1 top, bit 2 right and bit 3 bottom. With mask 5
        /// (binary 0101), only the left and right distances can reject a result. It is written
        /// under masklocker and read here without it.
        /// </summary>
        private static byte PersonStandingPositionMask = 0;
        private static  object masklocker = new object();

        // 回调，将数据copy到gdata中
        public static void CsharpCall_localPM_Callback(IntPtr result, int blockSize, IntPtr user_data)
        {
            // Handles a measurement result. A result in which any enabled edge distance is
            // negative is rejected and another measurement is requested; otherwise the size and
            // corner points are stored and the events are raised.
            Object obj = Marshal.PtrToStructure(result, typeof(PackageInfo));
            PackageInfo resInfo = (PackageInfo)obj;
            String szMessage;
            if (resInfo.blk.dataType == (int)BLOCK_TYPE_INDEX.BLOCK_TYPE_PM)
            {
                {
                    // Logs each edge distance next to whether its check is enabled, which makes
                    // the rejection decision below traceable.
                    Logs.WriteLogs("WARNING", "m_resInfo.distanceLeft:" + resInfo.distanceLeft + ", " + ((PersonStandingPositionMask & (1 << 0)) != 0)
                        + ",m_resInfo.distanceTop:" + resInfo.distanceTop + ", " + ((PersonStandingPositionMask & (1 << 1)) != 0)
                        + ",m_resInfo.distanceRight:" + resInfo.distanceRight + ", " + ((PersonStandingPositionMask & (1 << 2)) != 0)
                        + ",m_resInfo.distanceBottom:" + resInfo.distanceBottom + ", " + ((PersonStandingPositionMask & (1 << 3)) != 0));
                    // With mask 1 and distanceLeft = -3, this branch is taken. With mask 2 and
                    // only distanceLeft negative, it is not, because the left check is disabled.
                    if ((PersonStandingPositionMask & (1 << 0)) != 0 && resInfo.distanceLeft < 0 ||
                        (PersonStandingPositionMask & (1 << 1)) != 0 && resInfo.distanceTop < 0 ||
                        (PersonStandingPositionMask & (1 << 2)) != 0 && resInfo.distanceRight < 0 ||
                        (PersonStandingPositionMask & (1 << 3)) != 0 && resInfo.distanceBottom < 0)
                    {
                        // When several edges fail, only the first is reported, in the order left,
                        // top, right, bottom.
                        szMessage = "";
                        if ((PersonStandingPositionMask & (1 << 0)) != 0 && resInfo.distanceLeft < 0)
                            szMessage = "有物品超出检测区左侧边缘或人体影响...";
                        else if ((PersonStandingPositionMask & (1 << 1)) != 0 && resInfo.distanceTop < 0)
                            szMessage = "有物品超出检测区上侧边缘或人体影响...";
                        else if ((PersonStandingPositionMask & (1 << 2)) != 0 && resInfo.distanceRight < 0)
                            szMessage = "有物品超出检测区右侧边缘或人体影响...";
                        else if ((PersonStandingPositionMask & (1 << 3)) != 0 && resInfo.distanceBottom < 0)
                            szMessage = "有物品超出检测区下侧边缘或人体影响...";
                        // UpdateStatusEvent is invoked without a null check, so a subscriber must
                        // be attached before results arrive.
                        UpdateStatusEvent(szMessage);
                        // Requests a new single measurement and returns, leaving the previous box
                        // size, corner points and newData untouched.
                        TYAppCalcOnce();
                        Logs.WriteLogs("WARNING", "Call TYAppCalcOnce ... ");
                        return;
                    }
                    else
                    {
                        Logs.WriteLogs("WARNING", String.Format("######PM: type({0}), size({1},{2},{3})", (int)resInfo.type, resInfo.sizeX, resInfo.sizeY, resInfo.sizeZ));
                        // The size fields are stored as ints in the shared result.
                        gdata.boxSize.sizeX = (int)resInfo.sizeX;
                        gdata.boxSize.sizeY = (int)resInfo.sizeY;
                        gdata.boxSize.sizeZ = (int)resInfo.sizeZ;
                        // Each array of four corner points is allocated once and then overwritten
                        // by every later result.
                        if (gdata.bounding == null)
                            gdata.bounding = new pmPoint[4];
                        if (gdata.boundingRGB == null) gdata.boundingRGB = new pmPoint[4];
                        // pixelPoints holds four corners as interleaved pairs: index 2k is the x
                        // and index 2k+1 the y of corner k. For example, corner 2 comes from
                        // indices 4 and 5.
                        gdata.bounding[0].x = (int)resInfo.pixelPoints[0];
                        gdata.bounding[0].y = (int)resInfo.pixelPoints[1];
                        gdata.bounding[1].x = (int)resInfo.pixelPoints[2];
                        gdata.bounding[1].y = (int)resInfo.pixelPoints[3];
                        gdata.bounding[2].x = (int)resInfo.pixelPoints[4];
                        gdata.bounding[2].y = (int)resInfo.pixelPoints[5];
                        gdata.bounding[3].x = (int)resInfo.pixelPoints[6];
                        gdata.bounding[3].y = (int)resInfo.pixelPoints[7];
                        // The same interleaved layout applies to the corners in the color image.
                        gdata.boundingRGB[0].x = (int)resInfo.pixelPointsRGB[0];
                        gdata.boundingRGB[0].y = (int)resInfo.pixelPointsRGB[1];
                        gdata.boundingRGB[1].x = (int)resInfo.pixelPointsRGB[2];
                        gdata.boundingRGB[1].y = (int)resInfo.pixelPointsRGB[3];
                        gdata.boundingRGB[2].x = (int)resInfo.pixelPointsRGB[4];
                        gdata.boundingRGB[2].y = (int)resInfo.pixelPointsRGB[5];
                        gdata.boundingRGB[3].x = (int)resInfo.pixelPointsRGB[6];
                        gdata.boundingRGB[3].y = (int)resInfo.pixelPointsRGB[7];
                        // CalcOnce clears this flag before each trigger, so it marks that a result
                        // has arrived since the last request.
                        gdata.newData = true;
                        if (UpdatePMEvent != null)
                        {
                            // Subscribers get gdata itself, so a later result overwrites what they
                            // hold.
                            UpdatePMEvent(gdata);
                        }
                        UpdateStatusEvent("检测到物品体积..");
                        Logs.WriteLogs("WARNING", string.Format("!!!!!!!!!!!!!!!!!!!!!!!!!!!!{0}!!!{1}!!!!!!!!!!!!!!\n", gdata.newColor, gdata.newDepth));
                        // Raises the latest stored images again right after the result, so
                        // listeners can pair them with it. Because the flags stay set, the images
                        // may come from earlier frames.
                        if (gdata.newColor)
                        {
                            if (UpdateColorEvent != null)
                            {
                                UpdateColorEvent(gdata.color_data);
                            }
                        }
                        if (gdata.newDepth)
                        {
                            if (UpdateDepthEvent != null)
                            {
                                UpdateDepthEvent(gdata.depth_data);
                            }
                        }
                    }
                }
            }
            else
            {
                // A call for any block other than PM is only logged.
                Logs.WriteLogs("WARNING", "localPM_Callback data type err!");
                return;
            }
        }

        public static event ResetBgImageOverDelegate ResetBgImageOverEvent;
        // 回调，将数据copy到gdata中
        public static void localEventFun(IntPtr head, IntPtr data, IntPtr user_data)
        {
            // head points to an XData record, and data holds a payload of the kind described by
            // its ids.
            Object obj = Marshal.PtrToStructure(head, typeof(XData));
            XData resInfo = (XData)obj;

            string xdata;
            // On any nonzero error_id, data is read as an ANSI C string and logged, and no event
            // is raised.
            if (resInfo.error_id != 0)
            {
                xdata = Marshal.PtrToStringAnsi(data);
                Logs.WriteLogs("WARNING", "!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!\n");
                Logs.WriteLogs("WARNING", string.Format("####MSG:{0} {1}", resInfo.error_id,xdata));
                Logs.WriteLogs("WARNING", "!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!\n");
                return;
            }
            Logs.WriteLogs("WARNING", String.Format("got event: act({0}) tar({1}) uid({2}) len({3})", resInfo.action_id, resInfo.target_id, resInfo.uid, resInfo.length));
            // Only this target id is acted on. Its payload is read as one 32-bit int and forwarded
            // to ResetBgImageOverEvent; every other event is just logged.
            if (resInfo.target_id == 0x30040001)
            {
                obj = Marshal.PtrToStructure(data, typeof(Int32));
                int bgcnt = (int)obj;
                Logs.WriteLogs("WARNING", String.Format("Reset bg need {0} images more\n", bgcnt));
                if (ResetBgImageOverEvent != null)
                {
                    ResetBgImageOverEvent(bgcnt);
                }
            }
        }
        // 回调，将数据copy到gdata中
        public static void localDataFun(IntPtr head, IntPtr data, IntPtr user_data)
        {
            // Reads only the common block header to choose a handler. Each handler then reads its
            // own larger header from the same head pointer and expects the payload to follow it
            // directly, so the data argument is not passed on.
            Object obj = Marshal.PtrToStructure(head, typeof(BlockHeader));
            BlockHeader blk = (BlockHeader)obj;

            switch (blk.dataType)
            {
                case (int)BLOCK_TYPE_INDEX.BLOCK_TYPE_SETUP:
                    CsharpCall_localSetupper_Callback(head, 0, user_data);
                    break;
                case (int)BLOCK_TYPE_INDEX.BLOCK_TYPE_DEPTH:
                    CsharpCall_localDepth_Callback(head, 0, user_data);
                    break;
                case (int)BLOCK_TYPE_INDEX.BLOCK_TYPE_COLOR:
                    CsharpCall_localColor_Callback(head, 0, user_data);
                    break;
                case (int)BLOCK_TYPE_INDEX.BLOCK_TYPE_PM:
                    CsharpCall_localPM_Callback(head, 0, user_data);
                    break;
                // Block types without a handler are dropped silently.
                default:
                    break;
            }
        }

        /// <summary>
        /// These static fields keep the delegates reachable, so the garbage collector cannot
        /// reclaim them while the native library still holds their function pointers.
        /// </summary>
        public static TYAppData_CallBack AppDataFunc;
        public static TYAppEvent_CallBack AppEventFunc;

        /// <summary>
        /// Copies the array into a new HGlobal block, which the caller must free with FreeHGlobal.
        /// </summary>
        public static IntPtr BytesToIntptr(byte[] bytes)
        {
            int size = bytes.Length;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.Copy(bytes, 0, buffer, size);
            return buffer;
        }

        /// <summary>
        /// An auto-reset event signalled when a load loop ends. Each Set releases one waiting
        /// unload or destroy call.
        /// </summary>
        private static AutoResetEvent mPmEvent = new AutoResetEvent(false);
        /// <summary>
        /// The native side writes the status into the stack int through its address, and writes the
        /// message into a zeroed 1024-byte HGlobal buffer.
        /// </summary>
        public static void GetLastError()
        {
            int bufSize = 1024;
            int state = 0;
            byte[] msg = new byte[bufSize];
            unsafe
            {
                IntPtr szStatus = new IntPtr(&state);
                IntPtr szMsg = BytesToIntptr(msg);
                TYAppLastError(szStatus, szMsg, bufSize);
                // Reads the message as an ANSI string up to its first zero byte, before the buffer
                // is freed.
                Logs.WriteLogs("WARNING", String.Format("ERR:{0}  {1}", state, Marshal.PtrToStringAnsi(szMsg)));
                Marshal.FreeHGlobal(szMsg);
            }
        }

        /// <summary>
        /// This is an instance method, unlike the rest of the class. It takes the same lock as
        /// getGDataExit.
        /// </summary>
        public void setGDataExit(bool ex)
        {
            lock (gdatalocker)
            {
                gdata.exit = ex;
            }
        }

        public static bool getGDataExit()
        {
            lock (gdatalocker)
            {
                return gdata.exit;
            }
        }


        /// <summary>
        /// Resets gdata to a not-running state, then initializes the native library. destroyPM
        /// undoes this with TYAppDeinit.
        /// </summary>
        public static void initPM()
        {
            gdata = new AllData();
            gdata.exit = true;
            initLib();
        }
        /// <summary>
        /// When loadPM is running, this sets exit and blocks until loadPM signals mPmEvent. loadPM
        /// only checks the flag after Console.ReadLine returns, so the wait lasts until the next
        /// input line arrives. If loadPM gave up before starting, exit is still true and no wait
        /// happens.
        /// </summary>
        public static void unloadPM()
        {
            if (!gdata.exit)
            {
                gdata.exit = true;
                mPmEvent.WaitOne();
            }
            Logs.WriteLogs("WARNING", "   loadPM thread reactivated, now exiting...");
        }
        /// <summary>
        /// Performs the same stop-and-wait as unloadPM, then shuts the native library down.
        /// </summary>
        public static void destroyPM()
        {
            if (!gdata.exit)
            {
                gdata.exit = true;
                mPmEvent.WaitOne();
            }
            Logs.WriteLogs("WARNING", "   loadPM thread reactivated, now exiting...");
            uninitLib();
        }
        /// <summary>
        /// True while no load loop is running, both before loadPM sets exit to false and after it
        /// stops.
        /// </summary>
        public static bool isExit()
        {
            if (gdata.exit)
                return true;
            return false;
        }
        /// <summary>
        /// Takes effect on the next PM result, because the PM callback reads the mask on each call.
        /// </summary>
        public static void setPersonStandingPositionMask(Byte mask)
        {
            lock (masklocker)
            {
                PersonStandingPositionMask = mask;
            }
        }
        private Byte getPersonStandingPositionMask()
        {
            lock (masklocker)
            {
                return PersonStandingPositionMask;
            }
        }
        /// <summary>
        /// loadInstall saves the library's trigger and registration settings here, and
        /// unloadInstall writes them back. lastTrigger_Time starts at type initialization, so a
        /// CalcOnce within half a second of that is dropped.
        /// </summary>
        private static Boolean oldTriggerMode = false, oldRgbdRegisterMode = false;
        private static DateTime lastTrigger_Time = DateTime.Now;
        /// <summary>
        /// Invoked without null checks in several places, so a subscriber must be attached before
        /// those paths run.
        /// </summary>
        public static event UpdateStatusMessageDelegate UpdateStatusEvent;

        /// <summary>
        /// Configures the library for measurement, starts it and blocks the caller in a console
        /// command loop until exit is set. Any configuration failure logs and returns with exit
        /// still true.
        /// </summary>
        public static void loadPM()
        {
            Logs.WriteLogs("WARNING", "======================================");
            Logs.WriteLogs("WARNING", "#############Demo start.##############");
            Logs.WriteLogs("WARNING", "======================================");
            gdata = new AllData();
            gdata.exit = true;
            gdata.newData = false;
            gdata.newDepth=gdata.newColor =false;
            // Places a marshalled copy of gdata in unmanaged memory and registers it as user_data
            // for both callbacks. The callbacks work on the static gdata rather than on this
            // block.
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(gdata));
            Marshal.StructureToPtr(gdata, ptr, false);
            AppDataFunc = localDataFun;
            TYAppSetDataCallback(AppDataFunc, ptr);
            AppEventFunc = localEventFun;
            TYAppSetEventCallback(AppEventFunc, ptr);
            int res=(int)0;
            unsafe
            {
                // f is a stack local, so its address stays valid only within this method. The same
                // true value is written to the depth, color and PM grab properties in turn.
                bool f = true;
                bool* ptr_bgrab_rgb = &f;
                IntPtr szData;
                // Both branches produce the same address.
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_bgrab_rgb);

                }
                else
                {
                    szData = new IntPtr((int)ptr_bgrab_rgb);
                }
                // The first failed write stops startup, and later properties are never written.
                res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_GRAB_DEPTH, szData, Marshal.SizeOf(f));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty I_PROPERTY_bool_GRAB_DEPTH error : {0}", res));
                    return;
                }

                ptr_bgrab_rgb = &f;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_bgrab_rgb);

                }
                else
                {
                    szData = new IntPtr((int)ptr_bgrab_rgb);
                }
                res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_GRAB_COLOR, szData, Marshal.SizeOf(f));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty I_PROPERTY_bool_GRAB_COLOR error : {0}", res));
                    return;
                }

                ptr_bgrab_rgb = &f;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_bgrab_rgb);

                }
                else
                {
                    szData = new IntPtr((int)ptr_bgrab_rgb);
                }
                res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_GRAB_PM, szData, Marshal.SizeOf(f));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty I_PROPERTY_bool_GRAB_PM error : {0}", res));
                    return;
                }

                int triggermode = (int)CAM_TRIGGER_TYPE.TRIGGER_SOFTWARE;//设置为软触发后，需要发起触发的4种情况：进入PM功能时，按'd'设置，通过配置文件设置，PersonStandingPositionMask改变时，位于右边这四种情况，都需要写之前设置的感兴趣区域ROI
                int* ptr_trogge_mode = &triggermode;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_trogge_mode);
                }
                else
                {
                    szData = new IntPtr((int)ptr_trogge_mode);
                }
                // Selects software triggering, so frames and results arrive only after
                // TYAppCalcOnce.
                res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_INT_TRIGGER_MODE, szData, Marshal.SizeOf(triggermode));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty error : {0}", res));
                    return;
                }
                ptr_trogge_mode = &triggermode;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_trogge_mode);

                }
                else
                {
                    szData = new IntPtr((int)ptr_trogge_mode);
                }
                // The same int, the software-trigger constant, is written to the single-frame
                // trigger property.
                res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_INT_TRIGGER_SINGLE_FRAME, szData, Marshal.SizeOf(triggermode));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty error : {0}", res));
                    return;
                }
            
                // Reads the single-frame rectangle and then the RGB ROI. A failed read aborts
                // startup before TYAppStart.
                CvRect rectSensor = new CvRect(); 
                CvRect* ptr_cvrect = &rectSensor;
                res = 0;
                // res first receives the fill count through its address and is then overwritten by
                // the return code.
                int *ptrInt = &res;
                szData = IntPtr.Zero;
                IntPtr szData1 = IntPtr.Zero;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_cvrect);
                    szData1 = new IntPtr(ptrInt);
                }
                else
                {
                    szData = new IntPtr(ptr_cvrect);
                    szData1 = new IntPtr(ptrInt);
                }
                res = TYAppReadProperty((int)PROPERTY_INDEX.I_PROPERTY_RECT_SINGLE_FRAME, szData, Marshal.SizeOf(rectSensor), szData1);
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppReadProperty error : {0}", res));
                    return;

                }
                CvRect rectSensor_RGB = new CvRect();

                res = 0;
                ptrInt = &res;
                ptr_cvrect = &rectSensor_RGB;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_cvrect);
                    szData1 = new IntPtr(ptrInt);
                }
                else
                {
                    szData = new IntPtr(ptr_cvrect);
                    szData1 = new IntPtr(ptrInt);
                }
                res = TYAppReadProperty((int)PROPERTY_INDEX.I_PROPERTY_RECT_ROI_RGB, szData, Marshal.SizeOf(rectSensor_RGB), szData1);
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppReadProperty error : {0}", res));
                    return;
                }
               
                // On failure, GetLastError logs the native status and message before returning.
                res = TYAppStart();
                if (0 != res)
                {
                    GetLastError();
                    Logs.WriteLogs("WARNING", string.Format("TYAppStart error : {0}", res));
                    return;
                }
                UpdateStatusEvent("体积模块已启动..");
                Logs.WriteLogs("WARNING", "====================================");
                Logs.WriteLogs("WARNING", ">>> press keys to");
                Logs.WriteLogs("WARNING", " 'c' : reset bg images");
                Logs.WriteLogs("WARNING", " 'd' : calculate once");
                Logs.WriteLogs("WARNING", " 'q' : quit");
                Logs.WriteLogs("WARNING", "====================================");
                // After a short pause, one measurement is triggered right away, but only when
                // software triggering and RGBD registration are both on.
                Thread.Sleep(200);
                int triggerMode = 0;
                bool rgbdRegisterMode = false;
                if (readInt32Property((int)PROPERTY_INDEX.I_PROPERTY_INT_TRIGGER_MODE, ref triggerMode) == true
                    && readBoolProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_RGBD_REGISTER, ref rgbdRegisterMode) == true)
                {
                    if (triggerMode == (int)CAM_TRIGGER_TYPE.TRIGGER_SOFTWARE && rgbdRegisterMode == true)
                    {
                        TYAppCalcOnce();
                    }
                }
                // From here on the loop counts as running, and unloadPM waits for it.
                gdata.exit = false;
                while (!gdata.exit)
                {
                    // Blocks for each line: "c" resets the background images, "d" triggers one
                    // measurement and "q" ends the loop. Any other line, including null at end of
                    // input, is ignored.
                    String key = Console.ReadLine();
                    switch (key)
                    {
                        case "c":
                            res = TYAppWriteCmd((int)CMD_INDEX.I_CMD_RESET_BG_IMAGE);
                            if (0 != res)
                                Logs.WriteLogs("WARNING", string.Format("TYAppWriteCmd error : {0}", res));
                            break;
                        case "d":
                            res = TYAppCalcOnce();
                            if (0 != res)
                                Logs.WriteLogs("WARNING", string.Format("TYAppCalcOnce error : {0}", res));
                            break;
                        case "q":
                            gdata.exit = true;
                            break;
                    }
                    Thread.Sleep(100);
                }

                // On a stop failure, mPmEvent is still set so that a waiting unload call returns,
                // but the user_data block is not freed.
                res = TYAppStop();
                if (0 != res)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppStop error : {0}", res));
                    mPmEvent.Set();
                    return;
                }
                Marshal.FreeHGlobal(ptr);
                gdata.exit = true;
                Logs.WriteLogs("WARNING", "pm thread exit ...");
                mPmEvent.Set();

            }
        }

        /// <summary>
        /// Configures the library for setup capture only, starts it and waits for unloadInstall. It
        /// turns on setup grabbing, turns off depth, color and PM grabbing, selects software
        /// triggering, and saves and then clears the boolean trigger mode and RGBD registration.
        /// </summary>
        public static void loadInstall()
        {
            gdata = new AllData();
            gdata.exit = true;
            gdata.newData = false;
            gdata.newDepth = gdata.newColor = false;
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(gdata));
            Marshal.StructureToPtr(gdata, ptr, false);
            AppDataFunc = localDataFun;
            TYAppSetDataCallback(AppDataFunc, ptr);
            AppEventFunc = localEventFun;
            TYAppSetEventCallback(AppEventFunc, ptr);
            int res = (int)0;
            unsafe
            {
                bool f = true;
                bool* ptr_bgrab_setup = &f;
                IntPtr szData;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_bgrab_setup);

                }
                else
                {
                    szData = new IntPtr((int)ptr_bgrab_setup);
                }
                // Setup grabbing is enabled first, while f is still true.
                res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_GRAB_SETUPPER, szData, Marshal.SizeOf(f));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty I_PROPERTY_bool_GRAB_SETUPPER error : {0}", res));
                    return;
                }

                // From here f stays false and is written to the depth, color and PM grab
                // properties.
                f = false;
                bool* ptr_bgrab_rgb = &f;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_bgrab_rgb);

                }
                else
                {
                    szData = new IntPtr((int)ptr_bgrab_rgb);
                }
                res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_GRAB_DEPTH, szData, Marshal.SizeOf(f));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty I_PROPERTY_bool_GRAB_DEPTH error : {0}", res));
                    return;
                }

                ptr_bgrab_rgb = &f;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_bgrab_rgb);

                }
                else
                {
                    szData = new IntPtr((int)ptr_bgrab_rgb);
                }
                res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_GRAB_COLOR, szData, Marshal.SizeOf(f));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty I_PROPERTY_bool_GRAB_COLOR error : {0}", res));
                    return;
                }

                ptr_bgrab_rgb = &f;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_bgrab_rgb);

                }
                else
                {
                    szData = new IntPtr((int)ptr_bgrab_rgb);
                }
                res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_GRAB_PM, szData, Marshal.SizeOf(f));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty I_PROPERTY_bool_GRAB_PM error : {0}", res));
                    return;
                }

                int triggermode = (int)CAM_TRIGGER_TYPE.TRIGGER_SOFTWARE;
                int* ptr_trogge_mode = &triggermode;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_trogge_mode);
                }
                else
                {
                    szData = new IntPtr((int)ptr_trogge_mode);
                }
                res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_INT_TRIGGER_MODE, szData, Marshal.SizeOf(triggermode));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty error : {0}", res));
                    return;
                }
                ptr_trogge_mode = &triggermode;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_trogge_mode);

                }
                else
                {
                    szData = new IntPtr((int)ptr_trogge_mode);
                }
                res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_INT_TRIGGER_SINGLE_FRAME, szData, Marshal.SizeOf(triggermode));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty error : {0}", res));
                    return;
                }

                //预读触发模式及标定模式，在结束时恢复...

                f = false;
                // The buffer points at f, which is false, so the boolean trigger mode is written
                // as false.
                bool* ptr_trigger_mode = &f;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_trigger_mode);

                }
                else
                {
                    szData = new IntPtr((int)ptr_trigger_mode);
                }
                // Saves the current value before overwriting it. If the read fails, oldTriggerMode
                // keeps its earlier value, which starts out false.
                readBoolProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_TRIGGER_MODE, ref oldTriggerMode);
                res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_TRIGGER_MODE, szData, Marshal.SizeOf(f));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty I_PROPERTY_bool_TRIGGER_MODE error : {0}", res));
                    return;
                }

                ptr_trigger_mode = &f;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_trigger_mode);

                }
                else
                {
                    szData = new IntPtr((int)ptr_trigger_mode);
                }
                // Saves the registration setting the same way before clearing it.
                readBoolProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_RGBD_REGISTER, ref oldRgbdRegisterMode);
                res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_RGBD_REGISTER, szData, Marshal.SizeOf(f));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty I_PROPERTY_bool_RGBD_REGISTER error : {0}", res));
                    return;
                }
                res = TYAppStart();
                if (0 != res)
                {
                    GetLastError();
                    Logs.WriteLogs("WARNING", string.Format("TYAppStart error : {0}", res));
                    return;
                }
                // From here unloadInstall waits for this loop, which polls the flag every 10 ms.
                gdata.exit = false;
                while (!gdata.exit)
                {
                    Thread.Sleep(10);
                }

                // As in loadPM, a stop failure still signals the waiter.
                res = TYAppStop();
                if (0 != res)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppStop error : {0}", res));
                    mPmEvent.Set();
                    return;
                }
                Marshal.FreeHGlobal(ptr);
                gdata.exit = true;

                f = false;
                ptr_bgrab_setup = &f;

                if (Environment.Is64BitProcess)
                    szData = new IntPtr(ptr_bgrab_setup);
                else
                    szData = new IntPtr((int)ptr_bgrab_setup);
                // Turns setup grabbing back off after stopping. A failure here returns before
                // mPmEvent is set.
                res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_GRAB_SETUPPER, szData, Marshal.SizeOf(f));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty I_PROPERTY_bool_GRAB_SETUPPER error : {0}", res));
                    return;
                }
                Logs.WriteLogs("WARNING", "intall thread exit ...");
                mPmEvent.Set();
            }
        }

        /// <summary>
        /// Stops the setup loop if it is running, then writes back the setup grab flag, the saved
        /// trigger mode and the saved registration setting. A failure returns at once and skips the
        /// remaining restores.
        /// </summary>
        public static unsafe void unloadInstall()
        {
            if (!gdata.exit)
            {
                gdata.exit = true;
                mPmEvent.WaitOne();
            }
            Logs.WriteLogs("WARNING", " intall thread reactivated, now exiting...");
            //回复GRAB_SETUP状态
            bool f = false;
            bool* ptr_bgrab_setup = &f;
            IntPtr szData;
            if (Environment.Is64BitProcess)
            {
                szData = new IntPtr(ptr_bgrab_setup);
            }
            else
            {
                szData = new IntPtr((int)ptr_bgrab_setup);
            }
            int res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_GRAB_SETUPPER, szData, Marshal.SizeOf(f));
            if (res != 0)
            {
                Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty I_PROPERTY_bool_GRAB_SETUPPER error : {0}", res));
                return;
            }

            // Writes back the value that loadInstall saved before clearing it.
            f = oldTriggerMode;
            ptr_bgrab_setup = &f;
            if (Environment.Is64BitProcess)
                szData = new IntPtr(ptr_bgrab_setup);
            else
                szData = new IntPtr((int)ptr_bgrab_setup);
            res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_TRIGGER_MODE, szData, Marshal.SizeOf(f));
            if (res != 0)
            {
                Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty I_PROPERTY_bool_TRIGGER_MODE error : {0}", res));
                return;
            }

            f = oldRgbdRegisterMode;
            ptr_bgrab_setup = &f;
            if (Environment.Is64BitProcess)
                szData = new IntPtr(ptr_bgrab_setup);
            else
                szData = new IntPtr((int)ptr_bgrab_setup);
            res = TYAppWriteProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_RGBD_REGISTER, szData, Marshal.SizeOf(f));
            if (res != 0)
            {
                Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty I_PROPERTY_bool_RGBD_REGISTER error : {0}", res));
                return;
            }


        }

        /// <summary>
        /// Triggers one measurement while a loop is running, and drops calls that come less than
        /// half a second after the last accepted one. With the last trigger at 10.0 s, a call at
        /// 10.3 s is dropped and a call at 10.6 s goes ahead. Dropped calls do not move the
        /// timestamp.
        /// </summary>
        public static void CalcOnce()
        {
            if (!gdata.exit)
            {
                TimeSpan _timeSpan;
                _timeSpan = DateTime.Now.Subtract(lastTrigger_Time);
                if (_timeSpan.TotalSeconds < 0.5)
                {
                    //频繁发起在半秒内可能导致工控机缓冲区溢出，丢掉故障
                     return;
                }

                // Cleared first, so newData shows whether this request has produced a result.
                gdata.newData = false; 
                TYAppCalcOnce();
                UpdateStatusEvent(DateTime.Now.ToString() + "发起测量一次..");
                Logs.WriteLogs("WARNING", "Call TYAppCalcOnce ... ");
                // The time is taken after the trigger and the status update, so the half-second
                // window counts from then.
                lastTrigger_Time = DateTime.Now;
            }
            else
            {
                Logs.WriteLogs("WARNING", "PM thread not working ... ");
            }
        }
        /// <summary>
        /// Sends the background-reset command. In software-trigger mode with registration on, it
        /// then triggers one measurement per configured background image, 500 ms apart. A failed
        /// command is logged, but the triggers still run.
        /// </summary>
        public static void ResetBgImage()
        {
            if (!gdata.exit)
            {
                int data = TYAppWriteCmd((int)CMD_INDEX.I_CMD_RESET_BG_IMAGE);
                if (0 != data)
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteCmd error : {0}", data));
                UpdateStatusEvent(DateTime.Now.ToString() + "开始重建背景..");
                Logs.WriteLogs("WARNING", "Call Cmd I_CMD_RESET_BG_IMAGE ... ");
                //读取触发模式，重建背景后，立即触发一次

                int triggerMode = 0;
                bool rgbdRegisterMode = false;
                if (readInt32Property((int)PROPERTY_INDEX.I_PROPERTY_INT_TRIGGER_MODE, ref triggerMode) == true
                   && readBoolProperty((int)PROPERTY_INDEX.I_PROPERTY_bool_RGBD_REGISTER, ref rgbdRegisterMode) == true)
                {
                    if (triggerMode == (int)CAM_TRIGGER_TYPE.TRIGGER_SOFTWARE && rgbdRegisterMode == true)
                    {
                        int cnt = 1;
            
                        // cnt starts at 1, but triggering only happens when the read succeeds, and
                        // then the value read replaces it. With cnt = 3, three triggers are sent
                        // and the caller blocks for about 1.5 s; cnt of 0 or less sends none.
                        if (readInt32Property((int)PROPERTY_INDEX.I_PROPERTY_INT_NUM_BGK_IMAGE, ref cnt) == true)
                        {
                            if (cnt > 0)
                            {
                                {
                                    while (cnt-- > 0)
                                    {
                                        TYAppCalcOnce();
                                        Thread.Sleep(500);
                                    }

                                }
                            }


                        }

                    }
                }

            }
            else
            {
                Logs.WriteLogs("WARNING", "PM thread not working ... ");
            }

        }
 
        /// <summary>
        /// Builds a four-entry argv for TYAppInit. Entry 0 is an empty program name, and the rest
        /// set the log level to 2 and turn on logging to a file. A failure is only logged.
        /// </summary>
        private static void initLib()
        {

            //初始化
            IntPtr[] intPtr = new IntPtr[4];
            intPtr[0] = StringToByteArray("");
            intPtr[1] = StringToByteArray("-logL");//系统log等级: 0(none), 1(err), 2(info), 3(debug) 
            intPtr[2] = StringToByteArray("2");
            intPtr[3] = StringToByteArray("-log2file");
          
            int res = TYAppInit(4, intPtr);
            
            if (0 != res)
            {
                Logs.WriteLogs("WARNING", String.Format("TYAppInit error : {0}", res));
            }
        }

        /// <summary>
        /// Shuts the native library down, and a failure is only logged. destroyPM calls it after
        /// the load loop has stopped.
        /// </summary>
        private static void uninitLib()
        {
            int res = TYAppDeinit();
            if (0 != res)
            {
                Logs.WriteLogs("WARNING", String.Format("TYAppDeinit error : {0}", res));
            }

        }
    
        /// <summary>
        /// Reads a resolution into a stack local. cvResolu is assigned only on success, so the
        /// caller's value stays unchanged after a failure.
        /// </summary>
        public static bool getCamResolution(int propertyID, ref CvResolution cvResolu)
        {
            CvResolution imageResolution = new CvResolution();


            unsafe
            {
                CvResolution* ptr_cvrect = &imageResolution;
                int res = 0;
                // res first receives the fill count through its address and is then replaced by
                // the return code.
                int *ptrInt = &res;
                IntPtr szData = IntPtr.Zero;
                IntPtr szData1 = IntPtr.Zero;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_cvrect);
                    szData1 = new IntPtr(ptrInt);

                }
                else
                {
                    szData = new IntPtr(ptr_cvrect);
                    szData1 = new IntPtr(ptrInt);
                }
                res = TYAppReadProperty(propertyID, szData, Marshal.SizeOf(imageResolution), szData1);
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", String.Format("TYAppReadProperty {0} error : {1}", propertyID, res));
                    return false;
                }

                cvResolu = imageResolution;
                return true;
            }

        }

        /// <summary>
        /// rect is a by-value copy, and its address is valid for the native call. The byte length
        /// passed is the marshalled size of CvRect.
        /// </summary>
        public static bool writeRoiRect(int propertyID, CvRect rect)
        {
            unsafe
            {
                CvRect* ptr_cvrect = &rect;//在采集单频ROI之前，需要先写采集单频的感兴趣区域...
                IntPtr szData;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_cvrect);

                }
                else
                {
                    szData = new IntPtr((int)ptr_cvrect);
                }

                int res = TYAppWriteProperty(propertyID, szData, Marshal.SizeOf(rect));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty {0} error : {1}", propertyID, res));
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// On failure the caller's rect is left untouched and false is returned.
        /// </summary>
        public static bool readRoiRect(int propertyID, ref CvRect rect)
        {
            unsafe
            {
                CvRect rectSensor = new CvRect();
                CvRect* ptr_cvrect = &rectSensor;
                int res = 0;
                int *ptrInt = &res;
                IntPtr szData = IntPtr.Zero;
                IntPtr szData1 = IntPtr.Zero;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_cvrect);
                    szData1 = new IntPtr(ptrInt);

                }
                else
                {
                    szData = new IntPtr(ptr_cvrect);
                    szData1 = new IntPtr(ptrInt);
                }
                res = TYAppReadProperty(propertyID, szData, Marshal.SizeOf(rectSensor), szData1);
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", String.Format("TYAppReadProperty {0} error : {1}", propertyID, res));
                    return false;
                }

                rect = rectSensor;
                return true;
            }
        }

        /// <summary>
        /// sizeComp is a by-value copy, and the library reads it through its address during the
        /// call.
        /// </summary>
        public static bool writeFixedSizeComp(int propertyID, FixedSizeComp sizeComp)
        {
            unsafe
            {
                FixedSizeComp* ptr_Comp = &sizeComp;//设置定长过滤阈值前，需要预先设置过滤点数阈值 
                IntPtr szData;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_Comp);

                }
                else
                {
                    szData = new IntPtr((int)ptr_Comp);
                }
                int res = TYAppWriteProperty(propertyID, szData, Marshal.SizeOf(sizeComp));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty {0} error : {1}", propertyID, res));
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The caller's value is assigned only when the read succeeds.
        /// </summary>
        public static bool readFixedSizeComp(int propertyID, ref FixedSizeComp sizeComp)
        {
            unsafe
            {
                FixedSizeComp szCompGet = new FixedSizeComp();
                FixedSizeComp* ptr_Comp = &szCompGet;
                int res = 0;
                int *ptrInt = &res;
                IntPtr szData = IntPtr.Zero;
                IntPtr szData1 = IntPtr.Zero;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptr_Comp);
                    szData1 = new IntPtr(ptrInt);

                }
                else
                {
                    szData = new IntPtr(ptr_Comp);
                    szData1 = new IntPtr(ptrInt);
                }
                res = TYAppReadProperty(propertyID, szData, Marshal.SizeOf(szCompGet), szData1);
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", String.Format("TYAppReadProperty {0} error : {1}", propertyID, res));
                    return false;
                }

                sizeComp = szCompGet;
                return true;
            }
        }

        /// <summary>
        /// Passes the address of the parameter copy, with a length of 4 bytes.
        /// </summary>
        public static bool writeInt32Property(int propertyID, int propertyValue)
        {
            unsafe
            {
                int* ptrInt = &propertyValue;

                IntPtr szData;
                if (Environment.Is64BitProcess)
                {
                    szData = new IntPtr(ptrInt);

                }
                else
                {
                    szData = new IntPtr((int)ptrInt);
                }
                int res = TYAppWriteProperty(propertyID, szData, Marshal.SizeOf(propertyValue));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty {0} error : {1}", propertyID, res));
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The fourth argument receives the library's fill output, which is not checked. value
        /// changes only on success.
        /// </summary>
        public static bool readInt32Property(int propertyID, ref int value)
        {
            unsafe
            {
                int valueTmp = 0;
                int* ptrInt_value = &valueTmp;
                int status = 0;
                int* ptrInt_status = &status;
                IntPtr szKeyValue = IntPtr.Zero;
                IntPtr szStatus = IntPtr.Zero;
                if (Environment.Is64BitProcess)
                {
                    szKeyValue = new IntPtr(ptrInt_value);
                    szStatus = new IntPtr(ptrInt_status);
                }
                else
                {
                    szKeyValue = new IntPtr(ptrInt_value);
                    szStatus = new IntPtr(ptrInt_status);
                }
                int res = TYAppReadProperty(propertyID, szKeyValue, Marshal.SizeOf(valueTmp), szStatus);
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", String.Format("TYAppReadProperty {0} error : {1}", propertyID, res));
                    return false;
                }
                value = valueTmp;
                return true;
            }
        }

        /// <summary>
        /// The value itself is included in the failure log.
        /// </summary>
        public static bool writeFloatProperty(int propertyID, float propertyValue)
        {
            unsafe
            {
                float* ptrFloat = &propertyValue;
                IntPtr szKeyValue;
                if (Environment.Is64BitProcess)
                {
                    szKeyValue = new IntPtr(ptrFloat);

                }
                else
                {
                    szKeyValue = new IntPtr((int)ptrFloat);
                }
                int res = TYAppWriteProperty(propertyID, szKeyValue, Marshal.SizeOf(propertyValue));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty {0} = {1} error : {2}", propertyID, propertyValue, res));
                    return false;
                }
                return true;
            }
        }


        /// <summary>
        /// On failure the log shows valueTmp, which is still 0 unless the library wrote to it.
        /// </summary>
        public static bool readFloatProperty(int propertyID, ref float value)
        {
            unsafe
            {
                float valueTmp = 0.0f;
                float* ptrfloat_value = &valueTmp;
                int status = 0;
                int* ptrInt_status = &status;
                IntPtr szKeyValue = IntPtr.Zero;
                IntPtr szStatus = IntPtr.Zero;
                if (Environment.Is64BitProcess)
                {
                    szKeyValue = new IntPtr(ptrfloat_value);
                    szStatus = new IntPtr(ptrInt_status);
                }
                else
                {
                    szKeyValue = new IntPtr(ptrfloat_value);
                    szStatus = new IntPtr(ptrInt_status);
                }
                int res = TYAppReadProperty(propertyID, szKeyValue, Marshal.SizeOf(valueTmp), szStatus);
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", String.Format("TYAppReadProperty {0} = {1} error : {2}", propertyID, valueTmp, res));
                    return false;
                }
                value = valueTmp;
                return true;
            }
        }

        /// <summary>
        /// Sends the flag as a 4-byte int of 0 or 1. Marshal.SizeOf on a bool also gives 4, so the
        /// length matches the buffer.
        /// </summary>
        public static bool writeBoolProperty(int propertyID, bool propertyValue)
        {
            unsafe
            {
                int valueTmp = propertyValue ? 1 : 0;
                int* ptrBool = &valueTmp;
                IntPtr szKeyValue;
                if (Environment.Is64BitProcess)
                {
                    szKeyValue = new IntPtr(ptrBool);

                }
                else
                {
                    szKeyValue = new IntPtr((int)ptrBool);
                }

                int res = TYAppWriteProperty(propertyID, szKeyValue, Marshal.SizeOf(propertyValue));
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", string.Format("TYAppWriteProperty {0} error : {1}", propertyID, res));
                    return false;
                }
                return true;
            }
        }


        /// <summary>
        /// Reads a 4-byte int. Any nonzero value becomes true, and value changes only on success.
        /// </summary>
        public static bool readBoolProperty(int propertyID, ref bool value)
        {
            unsafe
            {
                int valueTmp = 0;
                int* ptrbool_value = &valueTmp;
                int status = 0;
                int* ptrInt_status = &status;
                IntPtr szKeyValue = IntPtr.Zero;
                IntPtr szStatus = IntPtr.Zero;
                if (Environment.Is64BitProcess)
                {
                    szKeyValue = new IntPtr(ptrbool_value);
                    szStatus = new IntPtr(ptrInt_status);
                }
                else
                {
                    szKeyValue = new IntPtr(ptrbool_value);
                    szStatus = new IntPtr(ptrInt_status);
                }
                int res = TYAppReadProperty(propertyID, szKeyValue, Marshal.SizeOf(valueTmp), szStatus);
                if (res != 0)
                {
                    Logs.WriteLogs("WARNING", String.Format("TYAppReadProperty {0} error : {1}", propertyID, res));
                    return false;
                }
                value = valueTmp != 0;
                return true;
            }
        }
    }
}
