namespace Evvovik.Quatato.Visualization {
  using System.Collections.Generic;

  /// <summary>
  /// Provides a base for a custom <see cref="T:Evvovik.Quatato.Visualization.RendererBase" /> implementation
  /// which groups different renderers.
  /// </summary>
  public abstract class RendererGroupBase : RendererBase {
    /// <summary>
    /// Gets the <see cref="T:RendererBase" />s currently in the group.
    /// </summary>
    /// <value>The <see cref="T:RendererBase" />s currently in the group.</value>
    public abstract IEnumerable<RendererBase> Renderers { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="T:RendererGroupBase"/> class.
    /// </summary>
    /// <param name="priority">The priority.</param>
    /// <param name="scene">The scene.</param>
    protected RendererGroupBase(PriorityInfo priority, Scene scene)
      : base(priority, scene) {
    }
  }

  /// <summary>
  /// A simple wrapper class.
  /// </summary>
  /// <typeparam name="TScene">The type of the scene.</typeparam>
  public class RendererGroupList<TScene> : RendererGroupList, ISceneType<TScene> where TScene : Scene {
    /// <summary>
    /// A reference to the scene.
    /// </summary>
    protected internal readonly TScene m_Scene;

    /// <summary>
    /// Initializes a new instance of the <see cref="T:RendererGroupList"/> class.
    /// </summary>
    /// <param name="priority">The priority.</param>
    /// <param name="scene">The scene.</param>
    public RendererGroupList(PriorityInfo priority, TScene scene)
      : base(priority, scene) {
      // The scene is kept again as TScene so MyScene can return it typed without a cast; it is the
      // same instance as the base scene.
      m_Scene = scene;
    }

    /// <summary>
    /// Returns a strongly typed <typeparamref name="TScene"/>
    /// </summary>
    public TScene MyScene {
      // This hides the untyped base MyScene; code holding a base reference still gets the
      // Scene-typed value.
      get {
        return m_Scene;
      }
    }
  }

  /// <summary>
  /// Represents a base class for all renderer which are of the type Group.
  /// </summary>
  /// <typeparam name="TScene">The type of the scene.</typeparam>
  public abstract class RendererGroupBase<TScene> : RendererGroupBase, ISceneType<TScene> where TScene : Scene {

    /// <summary>
    /// A reference to the scene.
    /// </summary>
    protected internal readonly TScene m_Scene;

    /// <summary>
    /// Initializes a new instance of RendererGroupBase.
    /// </summary>
    /// <param name="priority">The priority.</param>
    /// <param name="scene">The scene.</param>
    public RendererGroupBase(PriorityInfo priority, TScene scene)
      : base(priority, scene) {
      // Stores the same scene the base class holds, typed as TScene, so derived groups avoid
      // casting.
      m_Scene = scene;
    }

    /// <summary>
    /// Gets the scene in a strongly typed fashion.
    /// </summary>
    public TScene MyScene {
      // Hides RendererBase.MyScene; which property is used depends on the static type of the
      // reference.
      get {
        return m_Scene;
      }
    }
  }
}
