/*
 * Abstract base for 2D scenes with a spline-defined region of interest, narrowing the inherited
 * RegionOfInterest property to SplineDefinedRoi.
 */
using Evvovik.Quatato.Domain;


using System.Windows.Media.Media3D;

using Evvovik.Quatato.Utilities;

using VelnoLin.Domain.Core.Interfaces;

using VelnoLin.Domain.Core;

using VelnoLin.Domain.Core.Extensions;






using Evvovik.Quatato.Domain.Interfaces;

using Evvovik.Quatato.Utilities.Extensions;



using VelnoLin.Tools.Domain.Core;

namespace Evvovik.Quatato.Visualization
{
    public abstract class Scene2DProjectionSplineRoi : Scene2D
    {
        public new SplineDefinedRoi RegionOfInterest
        {
            // The as cast yields null, rather than throwing, when the base holds another kind of
            // region.
            get => base.RegionOfInterest as SplineDefinedRoi;

            set => base.RegionOfInterest = value;
        }

        protected Scene2DProjectionSplineRoi()
        {
        }
    }
}
