/*
 * Starts at most one background thread, which compares the serial port names every two seconds and
 * logs each name that appears or disappears. The lock and the static thread field make any later
 * RunDeviceMonitor call return without starting another thread.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using MELNOLIA.SDK.Log;

namespace MELNOLIA.SDK
{
    /// <summary>
    /// 设备监听：后台线程定时查看本机串口，串口接入或拔出时写日志。各管理器构造时调用，只启动一次。
    /// </summary>
    public static class DeviceMonitor
    {
        private static readonly object locker = new object();
        private static Thread monitorThread = null;

        public static void RunDeviceMonitor()
        {
            lock (locker)
            {
                if (monitorThread != null)
                    return;
                monitorThread = new Thread(Monitor) { IsBackground = true, Name = "DeviceMonitor" };
                monitorThread.Start();
            }
        }

        private static void Monitor()
        {
            // Starts empty, so every port already present at the first poll is logged as
            // connected.
            var known = new HashSet<string>();
            while (true)
            {
                try
                {
                    var ports = new HashSet<string>(SerialPort.GetPortNames());
                    foreach (var port in ports.Except(known))
                        Logger.LOG_INFO.InfoFormat("设备接入:{0}", port);
                    foreach (var port in known.Except(ports))
                        Logger.LOG_INFO.InfoFormat("设备拔出:{0}", port);
                    known = ports;
                }
                catch (Exception ex)
                {
                    // An error raised while logging the failure is swallowed so the polling loop
                    // keeps running.
                    try { Logger.LOG_ERROR.Error(ex); } catch { }
                }
                Thread.Sleep(2000);
            }
        }
    }
}
