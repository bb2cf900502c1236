/*
 * Holds the scene, the target renderer and interactor groups and their two priorities, which the
 * SceneModelBase constructor copies into a new model; each property is set once in this
 * constructor and has a private setter.
 */
namespace Evvovik.Quatato.Visualization
{
	public class SceneModelConfigBase
	{
		public RendererGroupList TargetRendererGroup { get; private set; }

		public InteractorGroup TargetInteractorGroup { get; private set; }

		public PriorityInfo RendererPriority { get; private set; }

		public PriorityInfo InteractorPriority { get; private set; }

		public Scene Scene { get; private set; }

		public SceneModelConfigBase(Scene scene, RendererGroupList targetRendererGroup, InteractorGroup targetInteractorGroup, PriorityInfo rendererPriority, PriorityInfo interactorPriority)
		{
			Scene = scene;
			TargetInteractorGroup = targetInteractorGroup;
			TargetRendererGroup = targetRendererGroup;
			RendererPriority = rendererPriority;
			InteractorPriority = interactorPriority;
		}
	}
}
