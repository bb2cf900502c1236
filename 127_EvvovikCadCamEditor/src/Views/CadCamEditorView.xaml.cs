/*
 * Code-behind for a WPF editor view whose buttons request quarter-turn rotations of the case
 * meshes. The constructor takes the view model, makes it the DataContext and loads the markup, and
 * the Initialized handler then starts mesh coloring on it. Each of the six click handlers replaces
 * the MeshesRotationRequest on the view model's meshes case with a new request, so every rotation
 * goes through that one property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using Evvovik.CadCamEditor.ViewModels;

namespace Evvovik.CadCamEditor.Views
{
    public sealed partial class CadCamEditorView : UserControl
    {
        /// <summary>
        /// Set only in the constructor; every handler reads it.
        /// </summary>
        private CadCamEditorViewModel _cadCamViewModel;

        public CadCamEditorView(CadCamEditorViewModel cadCamViewModel)
        {
            _cadCamViewModel = cadCamViewModel;
            // DataContext is set before InitializeComponent so bindings created while the markup
            // loads already resolve against the view model.
            DataContext = _cadCamViewModel;
            InitializeComponent();
        }

        private void CadCamEditorView_OnInitialized(object sender, EventArgs eventArgs)
        {
            _cadCamViewModel.InitializeMeshColoring();
        }

        private void _orangeRotateLeft_OnClick(object sender, RoutedEventArgs eventArgs)
        {
            // The first argument is 0, 1 or 2 for the orange, green or blue buttons, and the angle
            // is -90 for left and +90 for right, so this one asks for index 0 at -90.
            _cadCamViewModel.CadCamCase3DViewmodel.CadCamMeshesCase.MeshesRotationRequest = new MeshRotationRequest(0, -90d);
        }

        private void _orangeRotateRight_OnClick(object sender, RoutedEventArgs eventArgs)
        {
            _cadCamViewModel.CadCamCase3DViewmodel.CadCamMeshesCase.MeshesRotationRequest = new MeshRotationRequest(0, 90d);
        }

        private void _greenRotateLeft_OnClick(object sender, RoutedEventArgs eventArgs)
        {
            _cadCamViewModel.CadCamCase3DViewmodel.CadCamMeshesCase.MeshesRotationRequest = new MeshRotationRequest(1, -90d);
        }

        private void _greenRotateRight_OnClick(object sender, RoutedEventArgs eventArgs)
        {
            _cadCamViewModel.CadCamCase3DViewmodel.CadCamMeshesCase.MeshesRotationRequest = new MeshRotationRequest(1, 90d);
        }

        private void _blueRotateLeft_OnClick(object sender, RoutedEventArgs eventArgs)
        {
            _cadCamViewModel.CadCamCase3DViewmodel.CadCamMeshesCase.MeshesRotationRequest = new MeshRotationRequest(2, -90d);
        }

        private void _blueRotateRight_OnClick(object sender, RoutedEventArgs eventArgs)
        {
            _cadCamViewModel.CadCamCase3DViewmodel.CadCamMeshesCase.MeshesRotationRequest = new MeshRotationRequest(2, 90d);
        }
    }
}
