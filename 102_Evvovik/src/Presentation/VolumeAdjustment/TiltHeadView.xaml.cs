using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.VolumeAdjustment;

/// <summary>
/// Interaction logic for TiltHeadView.xaml
/// </summary>
public partial class TiltHeadView
{
	#region --- Constructors ---

	/// <summary>
	/// Initializes a new instance of <see cref="TiltHeadView"/>
	/// </summary>
	public TiltHeadView()
	{
		InitializeComponent();
	}

	#endregion

	#region --- Properties ---

	/// <summary>
	/// Data context for the view
	/// </summary>
	public TiltHeadViewModel ViewModel
	{
		// Throws if DataContext is set to something other than a TiltHeadViewModel.
		get { return (TiltHeadViewModel)DataContext; }
		set { DataContext = value; }
	}

	#endregion

	/// <summary>
	/// Clears the in-progress flag once the rotation control's drag ends; pairs with the start
	/// handler below.
	/// </summary>
	private void RotationControl_OnInteractionFinished()
	{
		ViewModel.IsAdjustmentInProgress = false;
	}

	private void RotationControl_OnInteractionStarted()
	{
		ViewModel.IsAdjustmentInProgress = true;
	}
}
