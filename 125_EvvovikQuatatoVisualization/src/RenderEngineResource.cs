using System;


namespace Evvovik.Quatato.Visualization {
  /// <summary>
  /// Represents all resources that are used by the <see cref="T:Evvovik.Quatato.Visualization.RenderEngineResource"></see> render engine.
  /// </summary>
  public abstract class RenderEngineResource : IDisposable {
    #region IDisposable Members

    /// <summary>
    /// Releases the resources of the instance.
    /// </summary>
    /// <param name="disposing"><c>true</c> to release managed resources.</param>
    protected virtual void Dispose(bool disposing) {
    }

    /// <summary>
    /// Defines the public interface to dispose the instance.
    /// </summary>
    public void Dispose() {
      // Disposal runs inside try so the finalizer is suppressed even when a derived Dispose(bool)
      // throws.
      try {
        Dispose(true);
      } finally {
        GC.SuppressFinalize(this);
      }
    }

    #endregion
  }
}
