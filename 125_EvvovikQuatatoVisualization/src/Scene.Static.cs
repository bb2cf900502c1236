/*
 * Gives the Scene class and its subclasses one shared, static log4net logger.
 */
using log4net;

namespace Evvovik.Quatato.Visualization
{
    public abstract partial class Scene
    {
        protected static readonly ILog Logger = LogManager.GetLogger(typeof (Scene));
    }
}
