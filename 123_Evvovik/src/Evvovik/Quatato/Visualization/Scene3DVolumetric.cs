/*
 * Provides an abstract 3D scene that owns one RendererGroup3DVolumetric and registers it with the
 * scene's rendering list. The group is either passed in or created with priority 0 for this scene.
 * DefaultRenderTargetGroup forwards to the group's SceneObjectsRendererGroup. Managed disposal
 * removes and disposes the group before the base scene, while finalization only disposes the base.
 */
using System;

namespace Evvovik.Quatato.Visualization
{
public abstract class Scene3DVolumetric : Evvovik.Quatato.Visualization.Scene3D
{
public Scene3DVolumetric(Evvovik.Quatato.Visualization.RendererGroup3DVolumetric rendererGroup)
{
// If registering the group throws, the finally block disposes the base scene.
bool flag = false;
try
{
m_RendererGroup = rendererGroup;
base.Rendering.AddRenderer(rendererGroup);
flag = true;
}
finally
{
if ((!flag))
{
base.Dispose(true);
}
}
}
public Scene3DVolumetric()
{
bool flag2 = false;
try
{
Evvovik.Quatato.Visualization.RendererGroup3DVolumetric obj_RendererGroup = new Evvovik.Quatato.Visualization.RendererGroup3DVolumetric(new Evvovik.Quatato.Visualization.PriorityInfo(0d), this);
m_RendererGroup = obj_RendererGroup;
base.Rendering.AddRenderer(obj_RendererGroup);
flag2 = true;
}
finally
{
if ((!flag2))
{
base.Dispose(true);
}
}
}
private void DisposeRendererGroup()
{
Evvovik.Quatato.Visualization.RendererGroup3DVolumetric rendererGroup = m_RendererGroup;
if (rendererGroup != null)
{
// Removed from rendering before it is disposed, so the list never holds a disposed group.
base.Rendering.RemoveRenderer(rendererGroup);
((IDisposable)rendererGroup).Dispose();
}
}
public Evvovik.Quatato.Visualization.RendererGroup3DVolumetric RendererGroup
{
get
{
return m_RendererGroup;
}
}

protected Evvovik.Quatato.Visualization.RendererGroup3DVolumetric m_RendererGroup;
public override Evvovik.Quatato.Visualization.RendererGroupList DefaultRenderTargetGroup
{
get
{
// Scene objects render into the volumetric group's inner list rather than into a list of the scene
// itself.
return m_RendererGroup.SceneObjectsRendererGroup;
}
}

[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
{
if (disposing)
{
try
{
DisposeRendererGroup();
}
finally
{
base.Dispose(true);
}
}
else
{
base.Dispose(false);
}
}
}

}
