/*
 * Holds the wrapper that turns tokens into byte arrays; the constructor rejects null and is the
 * only place the readonly field is assigned, so PropocolWrapper never returns null.
 */
using System;
using Evvovik.Sidexis.SlidaCore.Contracts.SerializationProtocols;
using Evvovik.Sidexis.SlidaCore.Contracts.Serializer;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Sidexis.SlidaCore.Serializer
{
  public class SlidaBinarySerializationContext : ISlidaSerializationContext<byte[]>
  {
    private readonly ISlidaProtocolWrapper<byte[]> _propocolWrapper;

    public SlidaBinarySerializationContext(ISlidaProtocolWrapper<byte[]> propocolWrapper)
    {
      if (propocolWrapper == null) throw new ArgumentNullException("propocolWrapper");

      _propocolWrapper = propocolWrapper;
    }

    public ISlidaProtocolWrapper<byte[]> PropocolWrapper
    {
      get { return _propocolWrapper; }
    }
  }
}
