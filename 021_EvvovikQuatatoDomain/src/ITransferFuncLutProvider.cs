/*
 * Exposes a lookup table array plus an event; covariance allows base-type use.
 */
using System;

namespace Evvovik.Quatato.Domain
{
    public interface ITransferFuncLutProvider<out TLut>
    {
        TLut[] Lut { get; }

        event EventHandler LutUpdatedEvent;
    }
}
