/*
 * Wraps a natively allocated DICOM reader behind a disposable class: queries go through the
 * _reader pointer, and Dispose destructs the native object and frees its memory. GC.KeepAlive
 * keeps the wrapper reachable until each native call returns. DicomDirReader holds no state.
 */
namespace DicomFileWrapper
{
    using System;
    using System.Runtime.InteropServices;

    public class DicomFileReader : IDisposable
    {
        /// <summary>
        /// Setting _reader to null after freeing makes repeat calls, such as a second Dispose, do
        /// nothing.
        /// </summary>
        private unsafe void ReleaseReader()
        { UnmanagedDicomFileWrapper.UnmanagedDicomFileReader* reader = _reader; if (reader != null) { reader->Destruct(); Marshal.FreeHGlobal((IntPtr)reader); _reader = null; } GC.KeepAlive(this); }
        /// <summary>
        /// Reads the native object's first byte as the flag, so any nonzero value yields true.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool IsDicomFile()
        { bool isDicom = *(byte*)_reader != 0; GC.KeepAlive(this); return isDicom; }
        public unsafe byte[] GetImageSlices(uint startSlice, uint numberOfSlices, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool fullWindow)
        { byte[] slices = _reader->get_slices_from_dicom_file(startSlice, numberOfSlices, fullWindow); GC.KeepAlive(this); return slices; }
        protected unsafe UnmanagedDicomFileWrapper.UnmanagedDicomFileReader* _reader;
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        { if (disposing) { this.ReleaseReader(); } }
        public void Dispose()
        { Dispose(true); GC.SuppressFinalize(this); }
    }
}
namespace DicomFileWrapper
{
    using System;
    using System.Runtime.InteropServices;

    public class DicomDirReader
    {
        public DicomDirReader() {  }
    }
}
