using System;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// A transfer function element that covers the inputs from MinInput to MaxInput (both
    /// inclusive); inputs outside that range map to OutOfRangeValue, those inside to
    /// GetValueInternal.
    /// </summary>
    public abstract class TransferFuncElementBase<TIn, TOut> : ITransferFuncElement<TIn, TOut>
        where TIn : IComparable<TIn>
    {
        protected TransferFuncElementBase(TIn minValue, TIn maxValue)
        {
            MinInput = minValue;
            MaxInput = maxValue;
        }

        public Func<TOut, TOut, TOut> AggregatorFunc { get; set; }

        public TIn MinInput { get; set; }

        public TIn MaxInput { get; set; }

        public TOut OutOfRangeValue { get; set; }

        public TOut GetValue(TIn value)
        {
            if (value.CompareTo(MinInput) < 0 || value.CompareTo(MaxInput) > 0)
                return OutOfRangeValue;

            return GetValueInternal(value);
        }

        protected abstract TOut GetValueInternal(TIn value);
    }
}
