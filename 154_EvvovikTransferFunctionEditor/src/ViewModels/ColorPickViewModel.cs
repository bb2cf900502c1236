/*
 * Holds the state of a color picker for one transfer-function region and passes each chosen result
 * color on to a shared transfer function view model. The position, selection color and selection
 * value setters store the value and raise a change notification so bound views update. Setting
 * ResultColor notifies and then uses the stored region specifier to write the color to at most one
 * of six region colors.
 */
using Evvovik.TransferFunctionEditor.Resources;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Types;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.TransferFunction;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Presentation.Model;

namespace Evvovik.TransferFunctionEditor.ViewModels {
	internal class ColorPickViewModel : NotifyPropertyChangedBase {
		double _selectionColorValue;

		Color _selectionColor;

		double _pickerXPos;

		double _pickerYPos;

		Color _resultColor;

		/// <summary>
		/// ResultColor writes into this view model; it is read only inside that setter.
		/// </summary>
		TransferFunctionViewModel _transferFunction;

		/// <summary>
		/// Chooses which region color ResultColor updates; a value outside the six handled cases
		/// updates none.
		/// </summary>
		RegionsEnum _regionSpecifier;

		public double PickerXPos {
			get { return _pickerXPos; }
			set { _pickerXPos = value; this.RaisePropertyChanged(nameof(PickerXPos)); }
		}

		public double PickerYPos {
			get { return _pickerYPos; }
			set { _pickerYPos = value; this.RaisePropertyChanged(nameof(PickerYPos)); }
		}

		public Color SelectionColor {
			get { return _selectionColor; }
			set { _selectionColor = value; this.RaisePropertyChanged(nameof(SelectionColor)); }
		}

		Color _resetColor;
		public Color ResetColor {
			get { return _resetColor; }
			// Unlike the other properties, this setter raises no change notification.
			private set { _resetColor = value; }
		}

		public Color ResultColor {
			get { return _resultColor; }
			set {
				_resultColor = value;
				// The notification is raised before the transfer function is updated, so
				// ResultColor listeners run while the region color still holds its old value.
				this.RaisePropertyChanged(nameof(ResultColor));
				switch (_regionSpecifier) {
					case RegionsEnum.Air:
						_transferFunction.AirColor = _resultColor;
						break;
					case RegionsEnum.Tissue:
						_transferFunction.TissueColor = _resultColor;
						break;
					case RegionsEnum.Bone:
						_transferFunction.BoneColor = _resultColor;
						break;
					case RegionsEnum.Metal:
						_transferFunction.MetalColor = _resultColor;
						break;
					case RegionsEnum.Dentin:
						_transferFunction.DentinColor = _resultColor;
						break;
					case RegionsEnum.Enamel:
						_transferFunction.EnamelColor = _resultColor;
						break;
				}
			}
		}

		public double SelectionColorValue {
			get { return _selectionColorValue; }
			set { _selectionColorValue = value; this.RaisePropertyChanged(nameof(SelectionColorValue)); }
		}
	}
}
