namespace Evvovik.Quatato.Domain
{
	using System.Windows.Media.Media3D;

    using VelnoLin.Infrastructure.Core.Weak;


	/// <summary>
	/// Notifies to remove a control point from a target.
	/// </summary>
	public class RemoveControlPointAction : ActionBase
	{
		/// <summary>
		/// The index to remove.
		/// </summary>
		private readonly int _indexToRemove;

		/// <summary>
		/// The point to remove. 
		/// Necessary for future redo.
		/// </summary>
		private readonly Point3D _pointToRemove;

		/// <summary>
		/// The target.
		/// </summary>
		private readonly OwsWeakReference<ControlPointCollection> _target;

		/// <summary>
		/// Initializes a new instance of the <see cref="RemoveControlPointAction" /> class.
		/// </summary>
		/// <param name="target">Control point collection from which to remove the control point</param>
		/// <param name="indexToRemove">Index of the control point to remove in the target.</param>
		/// <param name="pointToRemove">The point to remove. Necessary for undo and redo.</param>
		public RemoveControlPointAction(ControlPointCollection target, int indexToRemove, Point3D pointToRemove)
		{
			this._target = new OwsWeakReference<ControlPointCollection>(target);
			this._indexToRemove = indexToRemove;
			// The point is captured up front because after OnDo removes it, undo has no other way
			// to put it back.
			this._pointToRemove = pointToRemove;
		}

		/// <summary>
		/// Removes the control point <see cref="_pointToRemove"/> from the <see cref="_target" /> collection
		/// </summary>
		protected override void OnDo()
		{
			var target = this._target.Target;
			if (target != null)
			{
				// Removes by stored index; for example, removing index 1 from [A, B, C] leaves [A,
				// C], and undo inserts the saved point back at 1.
				target.RemoveAt(this._indexToRemove);
			}
		}

		/// <summary>
		/// Processes a redo by doing the action again.
		/// </summary>
		protected override void OnRedo()
		{
			// Redo repeats the removal at the same index, which assumes undo has restored the
			// collection to its prior order.
			this.OnDo();
		}

		/// <summary>
		/// Inserts the control point <see cref="_pointToRemove"/> into the <see cref="_target" /> collection
		/// </summary>
		protected override void OnUndo()
		{
			var target = this._target.Target;
			if (target != null)
			{
				// Reinserting at the original index restores the same order only if no other
				// change happened in between.
				target.Insert(this._indexToRemove, this._pointToRemove);
			}
		}
	}
}
