/*
 * Abstract scene model that adds no members of its own, relying entirely on SceneModel for
 * behaviour.
 */
using VelnoLin.Tools;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Evvovik.Quatato.Visualization
{
    public abstract class SceneModelEmpty<TScene> : SceneModel<TScene>
        where TScene : Scene
    {
        #region Construction

        /// <summary>
        /// Protected, so only derived classes construct it; config is passed straight to the base
        /// constructor.
        /// </summary>
        protected SceneModelEmpty(SceneModelConfig<TScene> config)
            : base(config)
        {
        }

        #endregion Construction
    }
}
