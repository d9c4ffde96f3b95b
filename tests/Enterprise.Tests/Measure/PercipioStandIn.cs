using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Enterprise.Tests.Measure
{
    /// <summary>The stand-in's own call (stubs/Percipio) that puts a box on the measuring table, and a wait helper.</summary>
    internal static class PercipioStandIn
    {
        public const string Collection = "Percipio stand-in"; // one native device: its tests run one after another

        [DllImport("PercipioPackageMeasure-Singlemt.dll", EntryPoint = "StandInSetBox")]
        public static extern void SetBox(float sizeX, float sizeY, float sizeZ, float left, float top, float right, float bottom);

        /// <summary>
        /// Polls every 50 ms until poll returns non-null, and gives null once timeoutMs has passed.
        /// A zero or negative timeout returns null without calling poll.
        /// </summary>
        public static T WaitFor<T>(Func<T> poll, int timeoutMs = 5000) where T : class
        {
            for (var end = DateTime.Now.AddMilliseconds(timeoutMs); DateTime.Now < end; Thread.Sleep(50))
            {
                T value = poll();
                if (value != null) return value;
            }
            return null;
        }
    }
}
