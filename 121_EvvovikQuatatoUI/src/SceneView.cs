/*
 * Hosts a rendering engine's scene in a WPF element and exposes a Zoom dependency property that
 * drives the scene's zoom. Outside the designer, the constructor subscribes to the engine's
 * scene-changed event, and OnShutdown unsubscribes. Each scene change makes the new scene the
 * DataContext. Each accepted Zoom change is copied to the scene's ZoomFactor and redraws it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;

namespace Evvovik.Quatato.UI
{
    /// <summary>
    /// Lets XAML child content fill the property named Content without naming it.
    /// </summary>
    [ContentProperty("Content")]
    public class SceneView : RenderDeviceWpfDX
    {
        public static readonly DependencyProperty ZoomRangeProperty = DependencyProperty.Register("ZoomRange", typeof(Range<double>), typeof(SceneView), null);

        /// <summary>
        /// Only Zoom has a change callback, so setting ZoomRange alone never re-renders.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(SceneView), new PropertyMetadata(OnZoomChanged));

        public SceneView()
        {
            // In the designer the engine subscription is skipped, so scene changes never reach
            // DataContext.
            if (!IsInDesignMode)
            {
                Engine.SceneChangedEvent += OnSceneChangedEvent;
            }
        }

        public double Zoom
        {
            get
            {
                return (double)GetValue(ZoomProperty);
            }
            set
            {
                SetValue(ZoomProperty, value);
            }
        }

        public Range<double> ZoomRange
        {
            get
            {
                return (Range<double>)GetValue(ZoomRangeProperty);
            }
            set
            {
                SetValue(ZoomRangeProperty, value);
            }
        }

        public Scene Scene
        {
            get
            {
                var engine = this.Engine;
                // Without an engine there is no scene, and zoom changes are ignored.
                if (engine != null)
                {
                    return engine.Scene;
                }
                return null;
            }
        }

        public bool IsInDesignMode
        {
            get { return DesignerProperties.GetIsInDesignMode(this); }
        }

        public override string ToString()
        {
            return string.Format("SceneView: (Zoom:{0}, FrameBufferDim:{1}, Scene:{2})", Zoom, this.FramebufferDimension, this.Scene);
        }

        protected override void OnShutdown()
        {
            if (Engine != null)
            {
                // Pairs with the constructor's subscription, so the engine stops calling back into
                // a shut-down view.
                Engine.SceneChangedEvent -= OnSceneChangedEvent;
            }
        }

        private static void OnZoomChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            SceneView me = (SceneView)d;

            double oldValue = (double)e.OldValue;
            double newValue = (double)e.NewValue;

            // Skips a redraw when the new zoom differs from the old one only by rounding noise.
            if (oldValue.AlmostEqual(newValue))
                return;

            Range<double> zoomInterval = me.ZoomRange;

            // A rejected value stays stored in Zoom but is never applied to the scene.
            if (!zoomInterval.ContainsValue(newValue))
                return;

            Scene scene = me.Scene;

            if (scene == null)
                return;

            // ZoomFactor is set before RenderScene so the redraw uses the new zoom.
            scene.ZoomFactor = newValue;

            scene.RenderScene();
        }

        private void OnSceneChangedEvent(object sender, EventArgs e)
        {
            this.DataContext = Engine.Scene;
        }
    }
}
