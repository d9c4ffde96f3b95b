// Stands in for a serial cable: a Linux pseudo-terminal pair. The device simulators own the master end; the slave's path (/dev/pts/N) is the port name a SerialPort opens.
using System;
using System.Runtime.InteropServices;

namespace SerialDevices
{
    public sealed class PseudoTerminal : IDisposable
    {
        private const int O_RDWR = 2, O_NOCTTY = 0x100, POLLIN = 1, FIONREAD = 0x541B;

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd { public int fd; public short events; public short revents; }

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")] private static extern int poll([In, Out] PollFd[] fds, uint nfds, int timeout);
        [DllImport("libc")] private static extern int ioctl(int fd, IntPtr request, out int value);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);

        private readonly int master, slave;

        /// <summary>The slave end's path, to be opened as a serial port.</summary>
        public string PortName { get; }

        public PseudoTerminal()
        {
            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
                throw new InvalidOperationException("no pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            PortName = Marshal.PtrToStringAnsi(ptsname(master));
            // keep one slave descriptor open: the line stays up while a port is closed and reopened, and raw from the start
            slave = open(PortName, O_RDWR | O_NOCTTY);
            var termios = new byte[256];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
        }

        /// <summary>Waits up to timeoutMs for bytes from the port and returns them (empty when none came).</summary>
        public byte[] Read(int timeoutMs)
        {
            var fds = new[] { new PollFd { fd = master, events = POLLIN } };
            if (poll(fds, 1, timeoutMs) <= 0 || (fds[0].revents & POLLIN) == 0)
                return new byte[0];
            var buffer = new byte[4096];
            long n = (long)read(master, buffer, (IntPtr)buffer.Length);
            if (n <= 0)
                return new byte[0];
            Array.Resize(ref buffer, (int)n);
            return buffer;
        }

        /// <summary>Sends bytes to the port in one piece.</summary>
        public void Write(byte[] data)
        {
            write(master, data, (IntPtr)data.Length);
        }

        /// <summary>Bytes sent to the port that it has not read yet.</summary>
        public int Unread
        {
            get { return ioctl(slave, (IntPtr)FIONREAD, out int n) == 0 ? n : 0; }
        }

        public void Dispose()
        {
            close(slave);
            close(master);
        }
    }
}
