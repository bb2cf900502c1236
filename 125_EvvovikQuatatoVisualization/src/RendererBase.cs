using System;

namespace Evvovik.Quatato.Visualization {
  /// <summary>
  /// Represents a base class for a renderer which renders a graphic into
  /// a <see cref="IRenderDevice"/>.
  /// </summary>
  public abstract class RendererBase : PrioritizedPromotableItem, IDisposable {
    /// <summary>
    /// device to draw to
    /// </summary>
    protected IRenderDevice m_Device;
    private readonly Scene m_Scene;

    /// <summary>
    /// Gets the scene.
    /// </summary>
    /// <value>
    /// The scene.
    /// </value>
    public Scene MyScene { get { return m_Scene; } }

    /// <summary>
    /// Sets the render device.
    /// </summary>
    /// <value>The render device.</value>
    public virtual IRenderDevice RenderDevice {
      // Assigning any value, including null or the same device, always raises
      // OnRenderDeviceChanged after the field is updated.
      set {
        m_Device = value;
        OnRenderDeviceChanged();
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="T:RendererBase"/> class.
    /// </summary>
    /// <param name="priority">The priority.</param>
    /// <param name="scene">The scene.</param>
    protected RendererBase(PriorityInfo priority, Scene scene)
      : base(priority) {
      // The scene is required because Enable and Disable reach the rendering group through it.
      if (scene == null)
        throw new ArgumentNullException("scene");
      m_Scene = scene;
    }

    /// <summary>
    /// Registers the renderer at the rendering group of the scene.
    /// </summary>
    public void Enable() {
      MyScene.Rendering.AddRenderer(this);
    }

    /// <summary>
    /// called after all renderers have been processed.
    /// </summary>
    public virtual void Finish() {
    }

    /// <summary>
    /// must call when renderer is added
    /// </summary>
    public virtual void Initialize() {
    }

    /// <summary>
    /// Called when the device changes.
    /// </summary>
    public virtual void OnRenderDeviceChanged() {
    }

    /// <summary>
    /// Renders the promoted items only or the rest.
    /// </summary>
    /// <param name="promoted"><c>true</c> , if is promoted. otherwise, <c>false</c>.</param>
    internal virtual void ConditionallyRender(bool promoted) {
      // Each pass renders only the matching renderers, so one renderer draws exactly once across a
      // promoted and a normal pass.
      if (promoted && IsPromoted()) {
        Render();
      }

      if (!promoted && !IsPromoted()) {
        Render();
      }
    }

    /// <summary>
    /// Releases the resources of the instance.
    /// </summary>
    /// <param name="disposing"><c>true</c> to release managed resources.</param>
    protected virtual void Dispose(bool disposing) {
      // Only explicit disposal unregisters from the scene; the finalizer path must not touch other
      // managed objects.
      if (disposing) {
        Disable();
      }
    }

    /// <summary>
    /// Disables this instance.
    /// </summary>
    internal void Disable() {
      // The device is cleared before removal so a renderer taken out of the group holds no device
      // reference.
      m_Device = null;
      MyScene.Rendering.RemoveRenderer(this);
    }

    #region IDisposable Members

    /// <summary>
    /// Renders this instance.
    /// </summary>
    public abstract void Render();

    /// <summary>
    /// Defines the public interface to dispose the instance.
    /// </summary>
    public void Dispose() {
      // GC.SuppressFinalize runs in finally so it happens even if Dispose(bool) throws.
      try {
        Dispose(true);
      } finally {
        GC.SuppressFinalize(this);
      }
    }
    #endregion
  }
}
