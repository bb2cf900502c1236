/*
 * Holds the unwrapper that turns byte arrays back into tokens; the constructor rejects null and is
 * the only setter, so the property is never null.
 */
using System;
using Evvovik.Sidexis.SlidaCore.Contracts.SerializationProtocols;
using Evvovik.Sidexis.SlidaCore.Contracts.Serializer;

namespace Evvovik.Sidexis.SlidaCore.Serializer
{
  public class SlidaBinaryDeSerializationContext : ISlidaDeSerializationContext<byte[]>
  {
    public SlidaBinaryDeSerializationContext(ISlidaProtocolUnWrapper<byte[]> proptocolUnWrapper)
    {
      if (proptocolUnWrapper == null) throw new ArgumentNullException("proptocolUnWrapper");

      ProptocolUnWrapper = proptocolUnWrapper;
    }

    public ISlidaProtocolUnWrapper<byte[]> ProptocolUnWrapper { get; private set; }
  }
}
