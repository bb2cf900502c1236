using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// Defines a single-step operation that a user can perform on an object that supports printing.
    /// </summary>
    public interface IPrintAction
    {
        string DisplayName { get; }
        string Tooltip { get; }
        string Icon { get; }
        string IconBrushResourceKey { get; }
        /// <summary>
        /// Type of object this action accepts; CanExecute still decides for each individual
        /// instance.
        /// </summary>
        Type SupportedType { get; }

        bool CanExecute(object toPrint);
        void Execute(object toPrint);
    }
}
