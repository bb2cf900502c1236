/*
 * Wraps a native DICOM tag writer. The constructor allocates unmanaged memory and constructs the
 * writer in it. Each SetTag overload forwards a group/element pair and a value to the native
 * object. Dispose destructs the writer and frees its memory.
 */
namespace DicomFileWrapper
{
    using System;
    using System.Runtime.InteropServices;
    using UnmanagedDicomFileWrapper;

    public class DicomFileWriter : IDisposable
    {
        private unsafe UnmanagedDicomFileWrapper.UnmanagedDicomFileWriter* _writer;
        public unsafe DicomFileWriter()
        {
            // If Construct throws, constructed stays false and the finally block frees this
            // memory, so the unmanaged block does not leak.
            UnmanagedDicomFileWrapper.UnmanagedDicomFileWriter* memory = (UnmanagedDicomFileWrapper.UnmanagedDicomFileWriter*)Marshal.AllocHGlobal(sizeof(UnmanagedDicomFileWrapper.UnmanagedDicomFileWriter));
            bool constructed = false;
            UnmanagedDicomFileWrapper.UnmanagedDicomFileWriter* writer;
            try
            {
                // The null check means a null block gives a null writer instead of calling
                // Construct through a null pointer.
                writer = memory != null ? memory->Construct() : null;
                constructed = true;
            }
            finally
            {
                if (!constructed) { Marshal.FreeHGlobal((IntPtr)memory); }
            }
            _writer = writer;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Nulling _writer after freeing means that calling Dispose twice releases the writer only
        /// once.
        /// </summary>
        private unsafe void ReleaseWriter()
        { UnmanagedDicomFileWrapper.UnmanagedDicomFileWriter* writer = _writer; if (writer != null) { writer->Destruct(); Marshal.FreeHGlobal((IntPtr)writer); _writer = null; } GC.KeepAlive(this); }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool SetTagEmpty(ushort group, ushort element)
        { bool result = _writer->set_tag_empty_data(group, element); GC.KeepAlive(this); return result; }
        /// <summary>
        /// All three SetTag overloads call the same native setter, so uint and short values go
        /// through whatever conversion that setter's parameter applies.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool SetTag(ushort group, ushort element, uint value)
        { bool result = _writer->set_tag_ushort_data(group, element, value); GC.KeepAlive(this); return result; }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool SetTag(ushort group, ushort element, short value)
        { bool result = _writer->set_tag_ushort_data(group, element, value); GC.KeepAlive(this); return result; }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool SetTag(ushort group, ushort element, ushort value)
        { bool result = _writer->set_tag_ushort_data(group, element, value); GC.KeepAlive(this); return result; }
    
        /// <summary>
        /// Only explicit disposal releases the native writer; when disposing is false, nothing is
        /// freed.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        { if (disposing) { this.ReleaseWriter(); } }
        public void Dispose()
        { Dispose(true); GC.SuppressFinalize(this); }
    }
}
