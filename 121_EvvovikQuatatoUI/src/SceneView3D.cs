/*
 * Exposes rotation and clipping-plane dependency properties on a scene view, pushes each new value
 * into the attached Scene3D and re-renders it. Rotation first passes a coercion step that wraps
 * large angles. Both callbacks do nothing while no scene is attached.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;

namespace Evvovik.Quatato.UI
{
    public class SceneView3D : SceneView
    {
        /// <summary>
        /// Defaults to zero on every axis; coercion runs before the change callback, so the scene
        /// receives the wrapped angles.
        /// </summary>
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register(nameof(Rotation), typeof(Vector3D), typeof(SceneView3D), new FrameworkPropertyMetadata(new Vector3D(0, 0, 0), OnRotationChanged, OnCoerceRotation));

        /// <summary>
        /// Binds two-way by default, so changes made through this property flow back to a bound
        /// source.
        /// </summary>
        public static readonly DependencyProperty ClippingPlaneProperty = DependencyProperty.Register(nameof(ClippingPlane), typeof(OrientedPlane), typeof(SceneView3D), new FrameworkPropertyMetadata((OrientedPlane) default, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnClippingPlaneChanged));

        public Vector3D Rotation
        {
            get => (Vector3D) GetValue(RotationProperty);
            set => SetValue(RotationProperty, value);
        }


        public OrientedPlane ClippingPlane
        {
            get => (OrientedPlane) GetValue(ClippingPlaneProperty);
            set => SetValue(ClippingPlaneProperty, value);
        }

        private static object OnCoerceRotation(DependencyObject sender, object data)
        {
            var newRotation = (Vector3D) data;

            // C# remainder keeps the sign, so 725 becomes 5 and -400 becomes -40; magnitudes under
            // 360 pass unchanged.
            if (Math.Abs(newRotation.X) >= 360)
                newRotation.X %= 360;

            if (Math.Abs(newRotation.Y) >= 360)
                newRotation.Y %= 360;

            if (Math.Abs(newRotation.Z) >= 360)
                newRotation.Z %= 360;

            return newRotation;
        }

        private static void OnRotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sceneView = d as SceneView3D;

            if (sceneView?.Scene == null)
                return;

            // The cast throws if the attached scene is not a Scene3D.
            var scene = (Scene3D) sceneView.Scene;

            scene.Rotation = (Vector3D) e.NewValue;

            scene.RenderScene();
        }

        private static void OnClippingPlaneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sceneView = d as SceneView3D;
            if (sceneView?.Scene == null)
                return;

            var scene = (Scene3D)sceneView.Scene;
            scene.ClippingPlane = (OrientedPlane)e.NewValue;
            scene.RenderScene();
        }
    }
}
