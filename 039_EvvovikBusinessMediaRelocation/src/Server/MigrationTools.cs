/*
 * Binary layouts packed to one byte so marshalling reads their fields back to back with no
 * padding, plus helpers that copy a stream into memory and read one of these structs from a byte
 * offset.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Evvovik.Business.MediaRelocation.Server
{
    public static class MigrationTools
    {
        #region StructDefinition

        /// <summary>
        /// With Pack = 1 and the default ANSI char set this is 7 + 2 + 2 + 15 + 2 = 28 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MacroHead
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
            public string SzVersion;

            public ushort CuwMakros;
            public ushort UwLastMakroID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string RgchReserved;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2)]
            public string RgchHeadEnd;
        }

        /// <summary>
        /// Laid out as 2 + 32 + 4 + 4 = 42 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MacroItem
        {
            public ushort UwMakroID;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string SzTitle;

            public uint UdwOffset;
            public uint UdwLen;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MacroPosition
        {
            public uint MacroPos;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TiffHeader
        {
            public ushort UwByteorder;
            public ushort UwVersion;
            public uint UdwIFDOffset;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TiffIFD
        {
            public ushort CuwTags;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TiffTag
        {
            public ushort Identifier;
            public ushort Type;
            public uint Count;
            public uint Offset;
        }

        #endregion

        /// <summary>
        /// Reads in 32 KB chunks until Read returns 0. It then rewinds the copy to position 0 so
        /// callers read from the start. The input stream is neither rewound nor disposed.
        /// </summary>
        internal static MemoryStream LoadIntoMemoryStream(this Stream inputStream)
        {
            var memoryStream = new MemoryStream(32768);
            byte[] buffer = new byte[32768];
            int bytesRead;
            while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                memoryStream.Write(buffer, 0, bytesRead);
            }

            memoryStream.Position = 0;
            return memoryStream;
        }

        /// <summary>
        /// The caller must make sure position plus the struct's size stays inside the buffer.
        /// </summary>
        internal static TStruct PtrToStructure<TStruct>(byte[] buffer, int position)
        {
            // Pinning keeps the array from moving while its address is used; the finally block
            // frees the handle even if marshalling throws.
            var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return
                    (TStruct) Marshal.PtrToStructure(Marshal.UnsafeAddrOfPinnedArrayElement(buffer, position),
                        typeof(TStruct));
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
