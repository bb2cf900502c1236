using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;

namespace VelnoLin.Business.MediaManagement.TransferFunction
{
    /// <summary>
    /// A transfer function: a titled list of control points, in the order given. A new
    /// function gets a new <see cref="Id"/>; copies of a function may take over the original's.
    /// </summary>
    public class TransferFunctionModel : ITransferFunctionModel
    {
        public TransferFunctionModel(string title, IEnumerable<IControlPointModel> controlPoints)
        {
            Id = Guid.NewGuid();
            Title = title;
            ControlPoints = (controlPoints ?? Enumerable.Empty<IControlPointModel>())
                .Where(controlPoint => controlPoint != null)
                .ToList();
        }

        public Guid Id { get; set; }

        public string Title { get; }

        public IReadOnlyList<IControlPointModel> ControlPoints { get; }

        public override string ToString() => $"{Title} ({ControlPoints.Count} control points, {Id})";
    }
}
