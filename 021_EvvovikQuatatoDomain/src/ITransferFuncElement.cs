/*
 * One piece of a transfer function, mapping bounded inputs to outputs, with a two-value
 * aggregator.
 */
using System;

namespace Evvovik.Quatato.Domain
{
    public interface ITransferFuncElement<TIn, TOut>
    {
        Func<TOut, TOut, TOut> AggregatorFunc { get; }

        TIn MaxInput { get; }

        TIn MinInput { get; }

        TOut GetValue(TIn value);
    }
}
