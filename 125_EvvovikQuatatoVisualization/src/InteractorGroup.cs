using System.Collections.Generic;

namespace Evvovik.Quatato.Visualization {
    /// <summary>
    /// A group of interactors, which only group events based on priority
    /// inside the group, but other classes treat as a single interactor
    /// </summary>
    public class InteractorGroup : InteractorBase, IPrioritizedPromotableNode<Interactor> {
        private readonly List<InteractorBase> _interactorList;

        public List<IPrioritizedPromotableItem> Children {
            get {
                // Returns a copy taken under the lock, so callers can iterate it while the group
                // is being changed.
                lock(_interactorList) return _interactorList.ConvertAll(interactor => (IPrioritizedPromotableItem)interactor);
            }
        }

        public InteractorGroup(PriorityInfo priority, Scene scene)
            : base(priority, scene) {
            _interactorList = new List<InteractorBase>();
        }

        /// <summary>
        /// This method sorts all interactors according to their
        /// priority lists.
        /// <remarks>Only call after all Interactors have been added</remarks>
        /// </summary>
        public virtual void SortInteractors() {
            lock (_interactorList) {
                // Uses the items' default ordering, so it relies on the interactor type being
                // comparable; otherwise Sort throws.
                _interactorList.Sort();
            }
        }

        /// <summary>
        /// Add an interactor to this group and keep the group sorted
        /// </summary>
        public virtual void AddInteractor(InteractorBase interactor) {
            lock (_interactorList){
                _interactorList.Add(interactor);
                // Sorting on every add keeps the list ordered at all times, at the cost of a full
                // sort per insertion.
                _interactorList.Sort();
            }
            // Runs outside the lock; the interactor is already visible in the list before its
            // promotion handler is set.
            PrioritizedPromotableNodeExtensions.SetPromotionCheckHandler( interactor, PromotionCheckHandler);
            var inter = interactor as Interactor;
            // Plain InteractorBase items, such as nested groups, get no interaction context.
            if(inter == null) return;
            MyScene.Interaction.SetCurrentInteractionContextForInteractor(inter);
        }

        /// <summary>
        /// Remove an interactor from this group
        /// </summary>
        public virtual void RemoveInteractor(InteractorBase interactor) {
            // Removing an interactor that is not present does nothing; its promotion handler is
            // left in place.
            lock (_interactorList)
                _interactorList.Remove(interactor);
        }
    }

    /// <summary>
    /// A group of interactors bound to a specific scene type
    /// </summary>
    public class InteractorGroup<TScene> : InteractorGroup, ISceneType<TScene> where TScene : Scene {
        /// <summary>
        /// Same scene as the base class, kept typed as TScene for callers of this group.
        /// </summary>
        private readonly TScene _scene;

        public InteractorGroup(PriorityInfo priority, TScene scene)
            : base(priority, scene) {
            _scene = scene;
        }

        public TScene MyScene {
            get { return _scene; }
        }
    }
}
