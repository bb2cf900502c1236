using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Scene model wating free hand drawn lines
    /// </summary>
    public abstract class SceneModelFreeHand<TScene> : SceneModelLineBase<TScene> where TScene : Scene
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="config">The <see cref="SceneModelConfig{TScene}"/> object containing the settings for free hand drawn line scene model</param>
        /// <param name="linePen">Pen for drawing lines</param>
        protected SceneModelFreeHand(SceneModelConfig<TScene> config, Pen linePen)
            : base(config, linePen)
        {
        }

        /// <summary>
        /// Points of cloned <see cref="SceneModelFreeHand{TScene}"/> 
        /// </summary>
        public IList<Point3D> Points { get; set; }

        /// <summary>
        /// Provides all points from <see cref="Points"/> and transforms them with the <see cref="Scene.PatientToProjection"/>
        /// </summary>
        /// <returns></returns>
        protected Point3D[] GetPoints()
        {
            // Returns null rather than an empty array when not visible, so callers must check for
            // null. Points are mapped from patient space to projection space on every call.
            return IsVisible ? Points.Select(p => Scene.PatientToProjection(p)).ToArray() : null;
        }
    }
}
