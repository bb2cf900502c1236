using System;

namespace Evvovik.Quatato.Visualization {
    /// <summary>
    /// An abstract base class for all interactors
    /// </summary>
    public abstract class Interactor<TScene> : Interactor, ISceneType<TScene> where TScene : Scene
    { 
        /// <summary>
        /// Holds the same scene object as the base class, typed as TScene so subclasses can use
        /// scene members without casting.
        /// </summary>
        protected internal readonly TScene m_Scene;

        protected Interactor(PriorityInfo priority, TScene scene)
            : base(priority, scene)
        {
            m_Scene = scene;
        }

        /// <summary>
        /// Hides the base MyScene; callers holding an InteractorBase reference get the untyped
        /// Scene.
        /// </summary>
        public TScene MyScene
        {
            get { return m_Scene; }
        }
    }

    /// <summary>
    /// An abstract base class for all Interactors.
    /// </summary>
    /// <remarks>
    /// Interactors
    /// <list type="number">
    /// <item>An interactor should only interpret 2D inputs, i.e. mouse clicks.</item>
    /// <item>Any interaction logic should be in it's own class, allowing interaction logic to be reused.</item>
    /// </list>
    /// </remarks>
    public abstract class InteractorBase : PrioritizedPromotableItem, IDisposable {

        private readonly Scene m_Scene;
        public Scene MyScene {
            get { return m_Scene; }
        }

        protected InteractorBase(PriorityInfo priority, Scene scene)
            : base(priority) {
            // Every interactor must belong to a scene; a null scene fails here rather than on
            // first use.
            if(scene == null) throw new ArgumentNullException("scene");
            m_Scene = scene;
        }

        /// <summary>
        /// Nothing to release here; subclasses override this to free resources when disposing is
        /// true.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }

        public void Dispose() {
            Dispose(true);
            // Suppresses finalization even though no finalizer is declared here, so a subclass
            // that adds one still skips it after an explicit Dispose.
            GC.SuppressFinalize(this);
        }
    }
}
