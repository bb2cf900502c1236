/*
 * View model for a reference measurement line: it shows the measured length with its unit, accepts
 * a target length the user types, and calibrates the annotation by the ratio of target to measured
 * length. Changes to the model's Length, AutoCal or OriginalUnit re-raise RawValue and
 * AdjustedSetValue so bound views refresh. When the model has an auto-calibration factor and
 * auto-correction is on, AdjustedSetValue is computed from that factor instead of the typed text.
 * Validation, the command's can-execute and AdjustValue all share one parse-and-range check.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Annotations
{
	/// <summary>
	/// Specialized annotation view model for reference measurement lines.
	/// </summary>
	public class ReferenceMeasurementAnnotationViewModel : LengthMeasurementAnnotationViewModel, IDataErrorInfo
	{
		private readonly IReferenceMeasurementModel _annotation;
		private readonly Brush _typeIcon;
	    private string _adjustedSetValue;
	    private bool _isAutoCorrEnabled;

        public override Brush TypeIcon
		{
			get { return _typeIcon; }
		}

	    public string RawValue
	    {
	        get { return _annotation.Length.ToString("F2") + " " + _annotation.OriginalUnit.ToDisplayText(); }
	    }

	    public string AdjustedSetValue
		{
			get
			{
			    // With auto-correction on, this shows Length times AutoCal, e.g. 50 × 2 gives
			    // "100.00". The typed text stays stored but is not returned.
			    if (this.IsAutoCorrEnabled && _annotation.AutoCal.HasValue)
			    {
			        return (_annotation.Length * _annotation.AutoCal.Value).ToString("F2");
			    }

			    return _adjustedSetValue;
			}
			set
			{
				_adjustedSetValue = value;

				// CanAdjustValue is derived from this text, so both are raised to make bindings to
				// it re-evaluate.
				this.RaisePropertyChanged("AdjustedSetValue");
			    this.RaisePropertyChanged("CanAdjustValue");
			}
		}

	    public bool CanAdjustValue
	    {
	        get
	        {
                double adjustedValue;
                return this.GetAdjustedValueOrDefault(out adjustedValue);
	        }
	    }

	    public IOwsUICommand SetReferenceCommand { get; }

	    public Visibility AutoCorrVisibility { get; }

	    public bool IsAutoCorrEnabled
	    {
            get { return _isAutoCorrEnabled; }
	        set
	        {
	            // The field is stored before AdjustValue runs because AdjustedSetValue reads it.
	            // Enabling applies (Length × AutoCal) / Length, which is AutoCal rounded through
	            // the two-decimal text. Disabling applies the typed value again.
	            _isAutoCorrEnabled = value;

                // Trigger recalculation of RawValue
                this.AdjustValue();

                this.RaisePropertyChanged("IsAutoCorrEnabled");
                this.RaisePropertyChanged("AdjustedSetValue");
            }
	    }

	    public string AutoCorrFactor
	    {
	        get
	        {
	            var autoCal = _annotation.AutoCal;

	            // A missing factor shows as "-".
	            return autoCal?.ToString("F2") ?? "-";
	        }
	    }

        public string Error { get; private set; }

        /// <summary>
        /// Only AdjustedSetValue is validated here. An empty string means no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "AdjustedSetValue")
                {
                    if (CanAdjustValue)
                    {
                        return string.Empty;
                    }

                    return Evvovik.MediaDisplay.Resources.Properties.Resources.ReferenceMeasurementAnnotationWidgetView_ValidationError;
                }

                return string.Empty;
            }
        }

		internal ReferenceMeasurementAnnotationViewModel(IReferenceMeasurementModel annotation, Action removeAnnotation, Action annotationSelected)
			: base(annotation, removeAnnotation, annotationSelected)
		{
			_annotation = annotation;

			_annotation.PropertyChanged += OnReferenceMeasurementAnnotationChanged;

			PickedColor = Color;

			_typeIcon = Application.Current?.TryFindResource("UIControls_IconMeasurementReference") as Brush;

			// The command runs AdjustValue and is enabled only while the typed value parses and is
			// in range.
			this.SetReferenceCommand = new OwsUICommand(o => this.AdjustValue(), o => this.CanAdjustValue);
            // This goes through the setter, and the auto-correction field is still false at this
            // point, so the default target is the typed "100".
            this.AdjustedSetValue = "100";
		    // The field is assigned directly instead of through the property, so construction does
		    // not call AdjustValue or change the calibration.
		    _isAutoCorrEnabled = annotation.AutoCal.HasValue;

		    this.AutoCorrVisibility = annotation.AutoCal.HasValue
		        ? Visibility.Visible
		        : Visibility.Collapsed;
		}

		private void OnReferenceMeasurementAnnotationChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			// Each of these model properties feeds both displayed values, so every branch raises
			// the same pair.
			if (propertyChangedEventArgs.PropertyName.Equals("Length"))
			{
			    this.RaisePropertyChanged("RawValue");
				this.RaisePropertyChanged("AdjustedSetValue");
			}
			else if (propertyChangedEventArgs.PropertyName.Equals("AutoCal"))
			{
			    this.RaisePropertyChanged("RawValue");
			    this.RaisePropertyChanged("AdjustedSetValue");
			}
			else if (propertyChangedEventArgs.PropertyName.Equals("OriginalUnit"))
			{
				this.RaisePropertyChanged("RawValue");
				this.RaisePropertyChanged("AdjustedSetValue");
			}
		}

	    /// <summary>
	    /// Applies the entered length as a ratio to the measured one; e.g. measured 50, entered
	    /// 100, gives factor 2. Invalid or out-of-range input, or a measured length of 0, leaves
	    /// the calibration unchanged.
	    /// </summary>
	    private void AdjustValue()
	    {
	        double adjustedValue;
	        // A measured length of 0 returns early before the division.
	        if (!this.GetAdjustedValueOrDefault(out adjustedValue) || _annotation.Length == 0)
	        {
	            return;
	        }

	        _annotation.Adjust(adjustedValue / _annotation.Length);
	    }

        private bool GetAdjustedValueOrDefault(out double adjustedValue)
        {
            // Parsing uses the current thread's culture, so the decimal separator depends on
            // locale. NumberStyles.Number also allows a sign and thousands separators.
            if (!double.TryParse(this.AdjustedSetValue, NumberStyles.Number, Thread.CurrentThread.CurrentCulture, out adjustedValue))
            {
                return false;
            }

            // The accepted range is greater than 0 up to 999.99, so 0, negative values and 1000
            // are rejected.
            if (adjustedValue <= 0 || adjustedValue > 999.99)
            {
                return false;
            }

            return true;
        }
    }
}
