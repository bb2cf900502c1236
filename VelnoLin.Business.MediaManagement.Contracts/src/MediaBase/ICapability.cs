using System;
using VelnoLin.Tools.Callbacks;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A tool that takes an input (e.g. a volume) and produces a result asynchronously.
    /// </summary>
    public interface ICapability<in TIn, TOut>
    {
        Guid Id { get; }

        string Description { get; }

        bool IsUsedAsTool { get; set; }

        bool CanExecute(TIn input);

        /// <summary>
        /// Starts the tool on <paramref name="input"/>; it reports its outcome through exactly one
        /// of the callbacks of <paramref name="token"/>.
        /// </summary>
        void Execute(TIn input, ProcessingToken<TOut> token);
    }
}
