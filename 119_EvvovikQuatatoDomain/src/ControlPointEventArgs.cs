namespace Evvovik.Quatato.Domain
{
	using System;

	/// <summary>
	/// Event args of control points.
	/// </summary>
	public class ControlPointEventArgs : EventArgs
	{
		/// <summary>
		/// The added control point.
		/// </summary>
		private ControlPoint addedControlPoint;

		/// <summary>
		/// The added index.
		/// </summary>
		private int addedIndex;

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlPointEventArgs" /> class.
		/// </summary>
		/// <param name="addedControlPoint">The added control point.</param>
		/// <param name="index">The index of the added control point.</param>
		public ControlPointEventArgs(ControlPoint addedControlPoint, int index)
		{
			// Values are set once through private setters, so the arguments cannot change after
			// construction.
			this.AddedControlPoint = addedControlPoint;
			// The index is stored as given and is not checked against any collection here.
			this.AddedIndex = index;
		}

		/// <summary>
		/// Gets the added control point.
		/// </summary>
		/// <value>The added control point.</value>
		public ControlPoint AddedControlPoint
		{
			get
			{
				return this.addedControlPoint;
			}

			private set
			{
				this.addedControlPoint = value;
			}
		}

		/// <summary>
		/// Gets the index of the added control point.
		/// </summary>
		/// <value>The index of the added control point.</value>
		public int AddedIndex
		{
			get
			{
				return this.addedIndex;
			}

			private set
			{
				this.addedIndex = value;
			}
		}
	}
}
