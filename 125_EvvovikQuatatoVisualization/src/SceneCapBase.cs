/*
 * Holds the scene list shared by scene caps. The list starts empty in the constructor. AddScene
 * rejects null scenes and scenes already in the list, and RemoveScene rejects null. Subclasses
 * implement activation and deactivation and can use the m_bActive flag.
 */
namespace Evvovik.Quatato.Visualization
{
    public abstract class SceneCapBase<TScene> : ISceneCap<TScene>
    {
        protected bool m_bActive;

        #region ISceneCap<TScene> Members

        public abstract void Activate();
        public abstract void Deactivate();

        /// <summary>
        /// Adds a Scene to the SceneCap
        /// </summary>
        public virtual void AddScene(TScene scene)
        {
            if (scene == null)
                throw new System.ArgumentNullException("scene");
            else if (m_Scenes.Contains(scene))
                throw new System.InvalidOperationException("scene is already contained in SceneCap");
            m_Scenes.Add(scene);
        }

        /// <summary>
        /// Removes a Scene from the SceneCap
        /// </summary>
        public virtual void RemoveScene(TScene scene)
        {
            if (scene == null)
                throw new System.ArgumentNullException("scene");
            // Removing a scene that is not in the list does nothing, since List.Remove then just
            // returns false.
            m_Scenes.Remove(scene);
        }

        #endregion ISceneCap<TScene> Members

        protected System.Collections.Generic.List<TScene> m_Scenes;

        protected SceneCapBase()
        {
            m_Scenes = new System.Collections.Generic.List<TScene>();
        }
    }
}
