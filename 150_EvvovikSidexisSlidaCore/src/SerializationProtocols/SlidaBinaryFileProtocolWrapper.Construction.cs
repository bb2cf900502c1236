using System;
using System.Text;

namespace Evvovik.Sidexis.SlidaCore.SerializationProtocols
{
    public partial class SlidaBinaryFileProtocolWrapper
    {
        /// <summary>
        /// Writes tokens with the given text encoding.
        /// </summary>
        public SlidaBinaryFileProtocolWrapper(Encoding encoding)
        {
            _encoding = encoding ?? throw new ArgumentNullException(nameof(encoding));
        }
    }
}
