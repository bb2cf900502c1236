using System;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Fundamentals.UI.Controls.Common;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// A borderless control that allows you to resize a window of your choosing.
    /// </summary>
    public class WindowResizeBorder : Control
    {
        /// <summary>
        /// The original mouse click position relative to the screen.
        /// </summary>
        private Point _mouseClickOrigin;

        /// <summary>
        /// The original dimensions of the target window.
        /// </summary>
        private Rect _windowDimensions;

        /// <summary>
        /// The target window to resize.
        /// </summary>
        private Window _resizeTarget;

        /// <summary>
        /// Whether the top of the window should be moved.
        /// </summary>
        private bool _mustMoveWindowTop;

        /// <summary>
        /// Whether the left of the window should be moved.
        /// </summary>
        private bool _mustMoveWindowLeft;

        /// <summary>
        /// Initializes the static members of this class
        /// </summary>
        static WindowResizeBorder() => DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowResizeBorder), new FrameworkPropertyMetadata(typeof(WindowResizeBorder)));

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The window is looked up once the template is applied, because the control only sits
            // in a window's visual tree by then. If no window is found, every drag is ignored.
            _resizeTarget = VisualTreeTools.TryFindParent<Window>(this, null);
        }

        /// <inheritdoc />
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // Only a fresh left-button press starts a drag, so other buttons pressed while the
            // left one is held do not restart it.
            if (e.LeftButton != MouseButtonState.Pressed || e.ChangedButton != MouseButton.Left)
                return;

            if (!CheckCursorIsInBorderArea(e.GetPosition(this)))
                return;

            if (_resizeTarget is null)
                return;

            // Screen coordinates are stored because the control moves with the window during a
            // drag, so positions relative to it would drift.
            _mouseClickOrigin = this.PointToScreen(e.GetPosition(this));
            _windowDimensions = new Rect(_resizeTarget.Left, _resizeTarget.Top, _resizeTarget.ActualWidth, _resizeTarget.ActualHeight);
            // Capturing the mouse keeps move events arriving when the pointer leaves the thin
            // edge. The capture also marks a drag as in progress in OnMouseMove.
            CaptureMouse();
        }

        /// <inheritdoc />
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            ReleaseMouseCapture();
        }

        /// <inheritdoc />
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (!IsMouseCaptured)
            {
                // Without a drag, the cursor and the edges to move are only updated here, so they
                // stay fixed for the whole drag.
                SetCursorAndResizeModeByPosition(e.GetPosition(this));
                return;
            }

            if (_resizeTarget is null)
                return;

            SetDimensionsByPosition(this.PointToScreen(e.GetPosition(this)));
        }

        /// <inheritdoc />
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // The cursor override applies to the whole application, so it is cleared here or it
            // would stay on the resize shape.
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Checks if the mouse position is in the area of the border.
        /// </summary>
        /// <param name="position">The relative mouse position.</param>
        private bool CheckCursorIsInBorderArea(Point position)
        {
            // If the dimensions are not yet set, no area to check (edge case for initializing purposes only).
            if (double.IsNaN(ActualHeight) || double.IsInfinity(ActualHeight))
                return false;
            if (double.IsNaN(ActualWidth) || double.IsInfinity(ActualWidth))
                return false;

            // Side check.
            if (position.X <= BorderThickness.Left || position.X >= ActualWidth - BorderThickness.Right)
                return true;

            // Top and bottom check.
            if (position.Y <= BorderThickness.Top || position.Y >= ActualHeight - BorderThickness.Bottom)
                return true;

            return false;
        }

        /// <summary>
        /// Sets the cursor image and resize mode according to the given mouse position.
        /// </summary>
        /// <param name="position">The mouse position.</param>
        private void SetCursorAndResizeModeByPosition(Point position)
        {
            // Both flags are cleared first, so a position in the middle leaves no stale edge from
            // an earlier hover.
            _mustMoveWindowTop = false;
            _mustMoveWindowLeft = false;

            if (_resizeTarget is null)
                return;

            if (double.IsNaN(ActualHeight) || double.IsInfinity(ActualHeight))
                return;
            if (double.IsNaN(ActualWidth) || double.IsInfinity(ActualWidth))
                return;

            // The 10-unit hot zone is fixed and does not use BorderThickness, which decides where
            // a press may start.
            if (position.Y < 10)
            {
                Mouse.OverrideCursor = Cursors.SizeNS;
                _mustMoveWindowTop = true;
            }
            if (position.Y > ActualHeight - 10)
            {
                Mouse.OverrideCursor = Cursors.SizeNS;
            }

            if (position.X < 10)
            {
                if (position.Y < 10)
                {
                    Mouse.OverrideCursor = Cursors.SizeNWSE;
                    _mustMoveWindowTop = true;
                    _mustMoveWindowLeft = true;
                }
                else if (position.Y > ActualHeight - 10)
                {
                    Mouse.OverrideCursor = Cursors.SizeNESW;
                    _mustMoveWindowLeft = true;
                }
                else
                {
                    Mouse.OverrideCursor = Cursors.SizeWE;
                    _mustMoveWindowLeft = true;
                }
            }

            // Corners set both flags in the left branch, but on the right only the top flag
            // applies, since moving the right edge leaves Left unchanged.
            if (position.X > ActualWidth - 10)
            {
                if (position.Y < 10)
                {
                    Mouse.OverrideCursor = Cursors.SizeNESW;
                    _mustMoveWindowTop = true;
                }
                else if (position.Y > ActualHeight - 10)
                {
                    Mouse.OverrideCursor = Cursors.SizeNWSE;
                }
                else
                {
                    Mouse.OverrideCursor = Cursors.SizeWE;
                }
            }
        }

        /// <summary>
        /// Sets the dimensions of the target window.
        /// </summary>
        /// <param name="position">The position of the mouse.</param>
        private void SetDimensionsByPosition(Point position)
        {
            if (Mouse.OverrideCursor is null)
                return;
            if (_resizeTarget is null)
                return;

            // Check for changes if the RenderSize has already been applied to the window, else WPF will use the old dimensions of the window
            if (double.IsNaN(_resizeTarget.ActualHeight) || double.IsInfinity(_resizeTarget.ActualHeight))
                return;
            if (double.IsNaN(_resizeTarget.ActualWidth) || double.IsInfinity(_resizeTarget.ActualWidth))
                return;

            // The cursor name, such as SizeNWSE, decides which axes change. A name containing W
            // resizes horizontally, and one containing N resizes vertically, so SizeNS changes
            // only height and SizeWE only width.
            var direction = Mouse.OverrideCursor.ToString().Replace("Size", string.Empty);

            if (direction.Contains("W"))
            {
                if (_mustMoveWindowLeft)
                {
                    // The left edge is moved so the right edge stays where it started, using the
                    // window's rendered width. For example, with Left 100, width 400 at the press,
                    // and ActualWidth 380, Left becomes 100 + 400 - 380 = 120.
                    _resizeTarget.Left = _windowDimensions.Left + _windowDimensions.Width - _resizeTarget.ActualWidth;
                    // Dragging the left edge right shrinks the window. For example, a 20-unit move
                    // right from width 400 gives 380. The result is clamped at 0 so the width is
                    // never negative.
                    _resizeTarget.Width = Math.Max(_windowDimensions.Width - (position.X - _mouseClickOrigin.X), 0);
                }
                else
                {
                    // For the right edge the sign is flipped, so a 30-unit move right from width
                    // 400 gives 430.
                    _resizeTarget.Width = Math.Max(_windowDimensions.Width - (_mouseClickOrigin.X - position.X), 0);
                }
            }

            if (!direction.Contains("N"))
                return;

            if (_mustMoveWindowTop)
            {
                // The same anchoring applies vertically, keeping the bottom edge fixed while the
                // top edge follows the mouse.
                _resizeTarget.Top = _windowDimensions.Top + _windowDimensions.Height - _resizeTarget.ActualHeight;
                _resizeTarget.Height = Math.Max(_windowDimensions.Height - (position.Y - _mouseClickOrigin.Y), 0);
            }
            else
            {
                _resizeTarget.Height = Math.Max(_windowDimensions.Height - (_mouseClickOrigin.Y - position.Y), 0);
            }
        }
    }
}
