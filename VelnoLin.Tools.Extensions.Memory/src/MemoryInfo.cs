using System;
using System.IO;
using System.Runtime.InteropServices;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Memory.Contracts;

namespace VelnoLin.Tools.Extensions.Memory
{
    /// <summary>
    /// The physical memory of the machine that is free right now. Read from the operating system
    /// each time it is asked for: on Windows the available physical memory, elsewhere the
    /// "MemAvailable" line of /proc/meminfo. When neither can be read, the failure is logged and
    /// <see cref="long.MaxValue"/> is given, so callers do not hold back for lack of a figure.
    /// </summary>
    public sealed class MemoryInfo : IMemoryInfo
    {
        private readonly ILogger _logger;

        public MemoryInfo(ILoggerService loggerService)
        {
            _logger = loggerService?.GetLogger(typeof(MemoryInfo).FullName);
        }

        public long FreeMemoryInBytes
        {
            get
            {
                try
                {
                    if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    {
                        var status = new MemoryStatusEx { Length = (uint)Marshal.SizeOf(typeof(MemoryStatusEx)) };
                        if (GlobalMemoryStatusEx(ref status))
                        {
                            return (long)Math.Min(status.AvailablePhysical, (ulong)long.MaxValue);
                        }
                    }
                    else if (File.Exists("/proc/meminfo"))
                    {
                        foreach (string line in File.ReadLines("/proc/meminfo"))
                        {
                            // e.g. "MemAvailable:    8123456 kB"
                            if (line.StartsWith("MemAvailable:", StringComparison.Ordinal))
                            {
                                string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                return long.Parse(parts[1]) * 1024;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger?.Warn("The free memory could not be read.", e);
                }

                return long.MaxValue;
            }
        }

        public bool IsMemoryAvailable(ulong requiredBytes)
        {
            var free = FreeMemoryInBytes;
            return free >= 0 && (ulong)free >= requiredBytes;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MemoryStatusEx
        {
            public uint Length;
            public uint MemoryLoad;
            public ulong TotalPhysical;
            public ulong AvailablePhysical;
            public ulong TotalPageFile;
            public ulong AvailablePageFile;
            public ulong TotalVirtual;
            public ulong AvailableVirtual;
            public ulong AvailableExtendedVirtual;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalMemoryStatusEx(ref MemoryStatusEx buffer);
    }
}
