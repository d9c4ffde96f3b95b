using System;
using Common.Model;

namespace Common
{
    /// <summary>
    /// 称重/量方设备插件的 MEF 契约（[Export(typeof(ScanWeight))]）：宿主导入后可设 IP/Port，Start 开始接收，Send 回复设备，Stop 停止。
    /// </summary>
    public interface ScanWeight
    {
        string Name { get; }

        string IP { get; set; }

        int Port { get; set; }

        void Start(Action<WeightData> dataReceived);

        void Stop();

        void Send(string isSuccess);

        void Sorting(SortingParameter parameter);
    }
}
