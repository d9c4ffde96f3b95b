// Stand-in for the parcels in front of the Hikrobot code-reader camera: a test or example puts codes here, the next frame sees them.
using System.Threading;

namespace MVIDCodeReaderNet
{
    /// <summary>What lies under the stand-in camera. Each frame sees the codes placed last; a parcel that has been seen moves on.</summary>
    public static class CodeReaderScene
    {
        private static readonly object locker = new object();
        private static string[] codes = new string[0];

        /// <summary>Puts a parcel carrying these codes under the camera.</summary>
        public static void Place(params string[] parcelCodes)
        {
            lock (locker)
            {
                codes = (string[])parcelCodes.Clone();
                Monitor.PulseAll(locker);
            }
        }

        /// <summary>Waits up to timeoutMs for a parcel and takes it away; no parcel gives no codes.</summary>
        internal static string[] Take(int timeoutMs)
        {
            lock (locker)
            {
                if (codes.Length == 0)
                    Monitor.Wait(locker, timeoutMs);
                var seen = codes;
                codes = new string[0];
                return seen;
            }
        }
    }
}
