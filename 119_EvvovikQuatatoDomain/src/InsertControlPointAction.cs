namespace Evvovik.Quatato.Domain
{
	using System.Windows.Media.Media3D;

    /// <summary>
	/// Notifies to insert a control point in a target.
	/// </summary>
	public class InsertControlPointAction : ActionBase
	{
		/// <summary>
		/// The index in the <see cref="_target" /> to insert the <see cref="_point" />.
		/// </summary>
		private readonly int _indexToInsert;

		/// <summary>
		/// The control point to add.
		/// </summary>
		private readonly Point3D _point;

		/// <summary>
		/// The target.
		/// </summary>
		private readonly ControlPointCollection _target;

		/// <summary>
		/// Initializes a new instance of the <see cref="InsertControlPointAction" /> class.
		/// </summary>
		/// <param name="target">Control point collection to which to add the control points</param>
		/// <param name="point">Control point to eventually add.</param>
		/// <param name="indexToInsert">The index in the target to insert the point.</param>
		public InsertControlPointAction(ControlPointCollection target, Point3D point, int indexToInsert)
		{
			// Unlike the add and remove actions, the collection is held strongly here, so this
			// action keeps it alive for as long as the action itself exists.
			this._target = target;
			this._point = point;
			this._indexToInsert = indexToInsert;
		}

		/// <summary>
		/// Adds the control point <see cref="_point" /> to the <see cref="_target" /> collection
		/// </summary>
		protected override void OnDo()
		{
			// The index is fixed when the action is created, so undo and redo are correct only
			// while earlier elements are unchanged; for example, inserting at 2 and undoing
			// removes whatever sits at 2 then.
			this._target.Insert(this._indexToInsert, this._point);
		}

		/// <summary>
		/// Processes a redo by doing the action again.
		/// </summary>
		protected override void OnRedo()
		{
			this.OnDo();
		}

		/// <summary>
		/// Removes the control point <see cref="_point" /> from the <see cref="_target" /> collection
		/// </summary>
		protected override void OnUndo()
		{
			// Removes by position, not by value, so it reverses the insert only if the collection
			// is in the state OnDo left it in.
			this._target.RemoveAt(this._indexToInsert);
		}
	}
}
