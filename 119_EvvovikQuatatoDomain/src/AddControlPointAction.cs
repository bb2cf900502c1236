namespace Evvovik.Quatato.Domain
{
	using System.Windows.Media.Media3D;

    using VelnoLin.Infrastructure.Core.Weak;


	/// <summary>
	/// Notifies to add a control point in a target.
	/// </summary>
	public class AddControlPointAction : ActionBase
	{
		/// <summary>
		/// The target.
		/// </summary>
		private readonly OwsWeakReference<ControlPointCollection> _target;

		/// <summary>
		/// The point to add.
		/// </summary>
		private readonly Point3D _point;

		/// <summary>
		/// Initializes a new instance of the <see cref="AddControlPointAction" /> class.
		/// </summary>
		/// <param name="target">Control point collection to which to add the control points</param>
		/// <param name="point">Control point to eventually add.</param>
		public AddControlPointAction(ControlPointCollection target, Point3D point)
		{
			// The collection is held weakly, so this action does not keep it alive; once it is
			// collected, do and undo do nothing.
			this._target = new OwsWeakReference<ControlPointCollection>(target);
			this._point = point;
		}

		/// <summary>
		/// Adds the control point _point to the <see cref="_target" /> collection
		/// </summary>
		protected override void OnDo()
		{
			var target = this._target.Target;
			if (target != null)
			{
				target.Add(this._point);
			}
		}

		/// <summary>
		/// Processes a redo by doing the action again.
		/// </summary>
		protected override void OnRedo()
		{
			// Redo appends the same point again at the end, matching the index that undo removed.
			this.OnDo();
		}

		/// <summary>
		/// Removes the control point _point from the <see cref="_target" /> collection
		/// </summary>
		protected override void OnUndo()
		{
			var target = this._target.Target;
			if (target != null)
			{
				// Undo removes the last element rather than searching for _point, so it relies on
				// nothing else having been appended since the add; an empty collection here would
				// give index -1.
				target.RemoveAt(target.Count - 1);
			}
		}
	}
}
