namespace Evvovik.Quatato.Domain
{
	#region Using Directives

	using System;
	using System.ComponentModel;
	using System.Windows.Media.Media3D;

	using VelnoLin.Tools.Weak;

	#endregion

	/// <summary>
	/// Point of control
	/// </summary>
	public class ControlPoint : IPosition3D, INotifyPropertyChanged
	{
		#region Fields

		/// <summary>
		/// The position.
		/// </summary>
		private Point3D _position;
		
		/// <summary>
		/// The event delegate for the Property changed event
		/// </summary>
		private OwsWeakMulticastDelegate _propertyChanged;

		#endregion
		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlPoint" /> class.
		/// </summary>
		/// <param name="pos">The position.</param>
		public ControlPoint(Point3D pos)
		{
			this._position = pos;
		}

		#endregion
		#region Public Properties

		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		/// <value>
		/// The position.
		/// </value>
		public virtual Point3D Position
		{
			get
			{
				return this._position;
			}
			set
			{
				// Every assignment raises the event, even when the new value equals the current
				// one.
				this._position = value;
				this.RaiseOnPropertyChanged("Position");
			}
		}

		#endregion
		#region Public Events

		/// <summary> Called when a property of this object changed.</summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Listeners are held through a weak multicast delegate so subscribers are not kept
				// alive by this point; CombineUnique keeps the same handler from being registered
				// twice.
				this._propertyChanged = OwsWeakMulticastDelegate.CombineUnique(this._propertyChanged, value);
			}

			remove
			{
				this._propertyChanged = OwsWeakMulticastDelegate.Remove(this._propertyChanged, value);
			}
		}

		#endregion
		#region Public Methods and Operators

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// The text comes from the Position property, so a subclass override of Position
			// changes it as well.
			return this.Position.ToString();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Raises property changed on the specified property name.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		private void RaiseOnPropertyChanged(string propertyName)
		{
			// A local copy is taken so a handler removed during this call does not affect the
			// delegate being invoked.
			var handler = this._propertyChanged;
			if (handler != null)
			{
				// InvokeSafe is called on the weak delegate, not a plain invoke, so listeners that
				// have been collected are not called directly.
				handler.InvokeSafe(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
