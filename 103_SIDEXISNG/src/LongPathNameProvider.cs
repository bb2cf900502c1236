using System;
using System.Runtime.InteropServices;
using System.Text;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace SIDEXISNG
{
    /// <summary>
    /// Expands short (8.3) path names to their long form through the Windows GetLongPathName function.
    /// </summary>
    public class LongPathNameProvider
    {
        private const int MaxLongPath = 32767;

        private readonly ILogger _logger;

        public LongPathNameProvider(ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// The long form of <paramref name="path"/>; the path unchanged when it is empty, does not exist or
        /// cannot be expanded (the failure is logged).
        /// </summary>
        public string TryGetLongPathName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            try
            {
                var buffer = new StringBuilder(260);
                var length = GetLongPathName(path, buffer, buffer.Capacity);
                if (length > buffer.Capacity && length <= MaxLongPath)
                {
                    buffer = new StringBuilder(length);
                    length = GetLongPathName(path, buffer, buffer.Capacity);
                }

                if (length == 0 || length > buffer.Capacity)
                {
                    _logger.Debug($"[TryGetLongPathName] No long path name for '{path}' (error {Marshal.GetLastWin32Error()}).");
                    return path;
                }

                return buffer.ToString();
            }
            catch (Exception exception) when (exception is DllNotFoundException || exception is EntryPointNotFoundException)
            {
                _logger.Debug($"[TryGetLongPathName] Long path names are not available here: {exception.Message}");
                return path;
            }
        }

        [DllImport("kernel32", EntryPoint = "GetLongPathNameW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int GetLongPathName(string shortPath, StringBuilder longPath, int bufferLength);
    }
}
