// Stands in for the enums and the static FreeImage / FreeImageEngine entry points of FreeImage.NET
// (FreeImageAPI), a wrapper over the native FreeImage library that no registry serves here.
// The work is done with System.Drawing (GDI+, libgdiplus under Mono).
using System;
using System.IO;

namespace FreeImageAPI
{
    public enum FREE_IMAGE_FORMAT
    {
        FIF_UNKNOWN = -1,
        FIF_BMP = 0,
        FIF_ICO = 1,
        FIF_JPEG = 2,
        FIF_PNG = 13,
        FIF_TIFF = 18,
        FIF_GIF = 25,
        FIF_J2K = 30,
        FIF_JP2 = 31
    }

    public enum FREE_IMAGE_COLOR_DEPTH
    {
        FICD_08_BPP = 8,
        FICD_16_BPP = 16,
        FICD_24_BPP = 24,
        FICD_32_BPP = 32
    }

    public enum FREE_IMAGE_FILTER
    {
        FILTER_BOX = 0,
        FILTER_BICUBIC = 1,
        FILTER_BILINEAR = 2,
        FILTER_BSPLINE = 3,
        FILTER_CATMULLROM = 4,
        FILTER_LANCZOS3 = 5
    }

    public enum FREE_IMAGE_TYPE
    {
        FIT_UNKNOWN = 0,
        FIT_BITMAP = 1,
        FIT_UINT16 = 2
    }

    /// <summary>Receives the messages the imaging engine raises while decoding or encoding.</summary>
    public delegate void OutputMessageFunction(FREE_IMAGE_FORMAT fif, string message);

    public static class FreeImageEngine
    {
        public static event OutputMessageFunction Message;

        internal static void Raise(FREE_IMAGE_FORMAT fif, string message)
        {
            Message?.Invoke(fif, message);
        }
    }

    public static class FreeImage
    {
        /// <summary>System.Drawing stands in for the native library, so the engine is always there.</summary>
        public static bool IsAvailable()
        {
            return true;
        }

        /// <summary>
        /// Detects the file format from the stream's leading bytes; the stream position is restored.
        /// </summary>
        public static FREE_IMAGE_FORMAT GetFileTypeFromStream(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            var position = stream.Position;
            var head = new byte[12];
            int read = 0, n;
            while (read < head.Length && (n = stream.Read(head, read, head.Length - read)) > 0)
                read += n;
            stream.Position = position;
            return GetFileType(head, read);
        }

        internal static FREE_IMAGE_FORMAT GetFileType(byte[] head, int length)
        {
            if (length >= 2 && head[0] == 'B' && head[1] == 'M')
                return FREE_IMAGE_FORMAT.FIF_BMP;
            if (length >= 3 && head[0] == 0xFF && head[1] == 0xD8 && head[2] == 0xFF)
                return FREE_IMAGE_FORMAT.FIF_JPEG;
            if (length >= 8 && head[0] == 0x89 && head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
                return FREE_IMAGE_FORMAT.FIF_PNG;
            if (length >= 4 && ((head[0] == 'I' && head[1] == 'I' && head[2] == 42 && head[3] == 0) ||
                                (head[0] == 'M' && head[1] == 'M' && head[2] == 0 && head[3] == 42)))
                return FREE_IMAGE_FORMAT.FIF_TIFF;
            if (length >= 3 && head[0] == 'G' && head[1] == 'I' && head[2] == 'F')
                return FREE_IMAGE_FORMAT.FIF_GIF;
            if (length >= 4 && head[0] == 0xFF && head[1] == 0x4F && head[2] == 0xFF && head[3] == 0x51)
                return FREE_IMAGE_FORMAT.FIF_J2K;
            if (length >= 12 && head[4] == 'j' && head[5] == 'P' && head[6] == ' ' && head[7] == ' ')
                return FREE_IMAGE_FORMAT.FIF_JP2;
            if (length >= 4 && head[0] == 0 && head[1] == 0 && head[2] == 1 && head[3] == 0)
                return FREE_IMAGE_FORMAT.FIF_ICO;
            return FREE_IMAGE_FORMAT.FIF_UNKNOWN;
        }
    }
}
