using Evvovik.Quatato.Domain;
using VelnoLin.Tools.CppCliLib;
using System;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
  /// <summary>
  /// Renderer for line sets using the LineSetCLI-object
  /// </summary>
  public class RendererLineSet : Renderer<Scene>
  {
    private Pen _Pen;

    /// <summary>
    /// Gets or sets the pen
    /// </summary>
    public Pen Pen
    {
      get { return _Pen; }
      set { _Pen = value; }
    }

    readonly Func<GeometricModel<LineSetCLI>> m_LineSetSource;

    /// <summary>
    /// Creates a new Instance of RendererLineSet
    /// </summary>
    /// <param name="priority"></param>
    /// <param name="scene">the scene</param>
    /// <param name="lineSetSource">delegate for source of Linset3dWrapper</param>
    public RendererLineSet( PriorityInfo priority,  Scene scene, Func<GeometricModel<LineSetCLI>> lineSetSource) : base(priority, scene)
    {
      m_LineSetSource = lineSetSource;
    }

    /// <summary>
    /// render method
    /// </summary>
    public override void Render()
    {
      // The source delegate is called on every render, so the line set, material colour and
      // transform always reflect the model's current state rather than a copy taken at
      // construction.
      var m_mesh = m_LineSetSource();

      // The pen is built from the material's diffuse colour on each call; the Pen property is not
      // used here.
      MyScene.RenderDevice.Engine.RenderLineSet(
        m_mesh.Data,
        new Utilities.Pen(new ArgbColor(m_mesh.Material.Diffuse)),
        m_mesh.CurrentTransform.Matrix);
    }
  }
}
