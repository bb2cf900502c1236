/*
 * Runs an x-ray effect from input through a two-state machine: holding Space enters the operating
 * state and sets the configured radius, mouse moves in either state x-ray at the cursor, and
 * releasing Space resets the radius to zero. The _activated flag records whether activation
 * changed the radius, so release only undoes its own change.
 */
using System;
using System.Windows;
using System.Windows.Input;
using log4net;

namespace Evvovik.Quatato.Visualization
{
	public class InteractorXray : Interactor
	{
		private readonly IXrayable _xrayable;
		private readonly int _radius;
		private bool _activated;

		/// <summary>
		/// Switch to turn on X-Ray on and off...
		/// </summary>
		public InteractorXray(PriorityInfo priority, Scene scene, IXrayable xrayable) : base(priority, scene)
		{
			_xrayable = xrayable;

			_delayedUpdateTime = 350;

			_radius = PresentationConfiguration.RadiusXrayMouse;

			var standby = CreateState(System.Windows.Input.Cursors.Arrow, InteractorResponse.NoInterest);
			SetInitialState(InteractionContexts.SelectContext, standby);

			var op = CreateState(System.Windows.Input.Cursors.Arrow, InteractorResponse.Responsible);

			CreateTransition<KeyEvent>(standby, op, 
				e => Equals(e.Type, KeyEventType.KeyDown) && Equals(e.Key, Key.Space), 
				ActivateXRay);

			CreateTransition<MouseEvent>(standby, standby, 
				e => e.Type == MouseEventType.Move, 
				Hover);

			CreateTransition<MouseEvent>(op, op, 
				e => e.Type == MouseEventType.Move, 
				Hover);

			CreateTransition<KeyEvent>(op, standby, 
				e => Equals(e.Type, KeyEventType.KeyUp) && Equals(e.Key, Key.Space),
				DeactivateXray);
		}
		      
		private void ActivateXRay(KeyEvent keyEvent)
		{
			if (_xrayable == null) return;

			// When the radius already equals the configured value, _activated stays false and
			// key-up leaves the radius alone.
			if (_xrayable.Radius != _radius)
			{
				_activated = true;

				_xrayable.Radius = _radius;
			}
		}

		private void Hover(MouseEvent e)
		{
			// Also runs in standby, so any positive radius, even one set elsewhere, is drawn.
			if (_xrayable.Radius <= 0) return;

			_xrayable.DoXray(new Point(e.X, e.Y));

			Scene.RenderVisibleScenes();
		}

		/// <summary>
		/// Deactivates the XRay
		/// </summary>
		private void DeactivateXray(KeyEvent e)
		{
			if (!_activated) return;

			_activated = false;

			_xrayable.Radius = 0;
			// After zeroing the radius, DoXray runs once more before rendering the scenes.
			_xrayable.DoXray(new Point(0,0));

			Scene.RenderVisibleScenes();
		}
	}
}
