using System;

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
    }
}
