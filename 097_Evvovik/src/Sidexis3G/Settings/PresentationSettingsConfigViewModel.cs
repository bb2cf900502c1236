/*
 * Presents presentation settings for editing, with most properties reading and writing straight
 * through to an injected model. The model holds the real state, and this class adds change
 * notification and a fixed list of thickness choices. The thickness list is built once in the
 * constructor. Model must be assigned before any forwarding property is read or written. The error
 * and info strings exist only here and notify bindings whenever they are set.
 */
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common;

using Evvovik.Presentation.Sidexis3GApp.Settings;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Business.Sidexis3GApp.Contracts.Settings;
using Evvovik.Presentation.Sidexis3GApp.Contracts.Settings;

namespace Sidexis3G.Settings
{
    public class PresentationSettingsConfigViewModel : ViewModelBase, IPresentationSettingsConfigViewModel
    {
        private IPresentationSettingsConfigModel _model;

        public PresentationSettingsConfigViewModel()
        {
            var list = new List<int>();

            // Fills the range inclusively from the minimum to the maximum thickness; if the
            // minimum exceeded the maximum, the collection would stay empty.
            for (var i = PresentationSettingsDefinitions.FocusPointThicknessMinValue;
                 i <= PresentationSettingsDefinitions.FocusPointThicknessMaxValue;
                 i++)
            {
                list.Add(i);
            }

            FocusPointStrokeThicknessRange = new ObservableCollection<int>(list);
        }

        public IPresentationSettingsConfigModel Model
        {
            get => _model;

            set
            {
                Assertion.NotNull(value, () => value);

                _model = value;
            }
        }


        public CephProjectionType CephProjectionType
        {
            get => _model.CephProjectionType;

            set => _model.CephProjectionType = value;
        }

        public GraphicPerformanceMode PerformanceMode
        {
            get => _model.PerformanceMode;

            set => _model.PerformanceMode = value;
        }

        public ObservableCollection<int> FocusPointStrokeThicknessRange { get; }

        private int _focusPointStrokeThickness;

        public int FocusPointStrokeThickness
        {
            // Each read re-syncs the backing field from the model, so the shown value follows the
            // model even when it was changed elsewhere.
            get => _focusPointStrokeThickness = _model.FocusPointLineThickness;
            set
            {
                _focusPointStrokeThickness = value;

                _model.FocusPointLineThickness = _focusPointStrokeThickness;

                // Only this forwarding setter raises a change notification; the projection type
                // and performance mode setters update the model without one.
                RaisePropertyChanged();
            }
        }

        private string _globalErrorString;

        public string GlobalErrorString
        {
            get { return _globalErrorString; }
            set
            {
                _globalErrorString = value;
                RaisePropertyChanged();
            }
        }

        private string _globalInfoString;

        public string GlobalInfoString
        {
            get { return _globalInfoString; }

            set
            {
                _globalInfoString = value;
                RaisePropertyChanged();
            }
        }
    }
}
