using System.IO;

namespace Evvovik.PatientManagement.Internal
{
    /// <summary>
    /// The bytes of a patient's photo as kept in its <see cref="MemoryStream"/>.
    /// </summary>
    internal static class PatientImageStreamExtensions
    {
        extension(MemoryStream image)
        {
            /// <summary>
            /// A copy of the whole content of the stream, whatever its position; null for no stream.
            /// </summary>
            public byte[] Data => image?.ToArray();
        }
    }
}
