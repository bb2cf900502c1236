/*
 * Hosts the shortcut definition editor and keeps its view model in DataContext. The coding
 * constructor assigns the view model and calls Load on it. Close saves and closes only after the
 * view model's CanClose agrees.
 */
using JetBrains.Annotations;
using VelnoLin.Business.DeviceManagement.Contracts;
using Evvovik.Exposure.Client.Viewsets.Editor.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.Exposure.Client.Viewsets.Editor.Views
{
	/// <summary>
	///     Interaction logic for ShortcutDefinitionView.xaml
	/// </summary>
	public partial class ShortcutDefinitionView
	{
		/// <summary>
		/// Chains to the main constructor with null, so InitializeComponent runs and Load is
		/// skipped before the design-mode check rejects any use outside the designer.
		/// </summary>
		public ShortcutDefinitionView() : this(null)
		{
			if (!DesignerProperties.GetIsInDesignMode(this)) throw new InvalidOperationException("This constructor must only be used by the designer! Use a different constructor for coding!");
		}

		public ShortcutDefinitionView([CanBeNull] ShortcutDefinitionViewModel editorViewModel)
		{
			InitializeComponent();
			ViewModel = editorViewModel;
			ViewModel?.Load();
		}

		public ShortcutDefinitionViewModel ViewModel
		{
			get => (ShortcutDefinitionViewModel)DataContext;
			set => DataContext = value;
		}

		public bool CanClose()
		{
			return ViewModel.CanClose();
		}

		public void Close()
		{
			if (CanClose()) ViewModel.SaveAndClose();
		}

		#region Hook Events for UI/UX

		private void HandleItemPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
		}

		#endregion
	}
}
