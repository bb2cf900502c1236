using System;

namespace VelnoLin.Business.MediaManagement.Contracts.TransferFunction
{
    /// <summary>
    /// A transfer function mapping volume values to colors and opacity.
    /// </summary>
    public interface ITransferFunctionModel
    {
        Guid Id { get; }

        string Title { get; }
    }
}
