/*
 * Extends the generic scene model with a settable callback that takes QuatatoFilterData, and
 * passes its config straight to the base constructor.
 */
using System;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    public abstract class SceneModel2D<TScene> : SceneModel<TScene> where TScene : Scene
    {
        private Action<QuatatoFilterData> filterFunction;

        protected SceneModel2D(SceneModelConfig<TScene> config)
            : base(config)
        { }

        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        public Action<QuatatoFilterData> FilterFunction
        {
            get { return filterFunction; }
            set { filterFunction = value; }
        }
    }
}
