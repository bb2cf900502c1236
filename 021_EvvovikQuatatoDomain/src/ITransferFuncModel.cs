/*
 * Groups transfer-function elements, offers an Update method, and declares an event for model
 * updates.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Quatato.Domain
{
    public interface ITransferFuncModel<TIn, TOut>
    {
        event EventHandler TransferFunctionModelUpdated;

        IEnumerable<ITransferFuncElement<TIn, TOut>> Elements { get; }

        void Update();
    }
}
