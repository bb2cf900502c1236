using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.TransferFunction
{
    /// <summary>
    /// A transfer function mapping volume values to colors and opacity.
    /// </summary>
    public interface ITransferFunctionModel
    {
        Guid Id { get; set; }

        string Title { get; }

        /// <summary>The control points of the function.</summary>
        IReadOnlyList<IControlPointModel> ControlPoints { get; }
    }
}
