/*
 * Builds a panel of parameter editors from a MetaType: whenever the MetaType property changes, the
 * panel is emptied and refilled with one editor per runtime parameter, grouped by kind. Doubles
 * and integers share the numeric editor, and booleans, enums and strings each get their own; each
 * editor writes back to its parameter itself.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Tools.ParameterTypeSystem;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    /// <summary>
    /// Interaction logic for GenericFilterControl.xaml
    /// </summary>
    public partial class GenericFilterControl : UserControl
    {
        /// <summary>
        /// The change callback rebuilds the whole panel, so replacing MetaType discards the
        /// previous editors.
        /// </summary>
        public static readonly DependencyProperty MetaTypeProperty =
            DependencyProperty.Register("MetaType", typeof(MetaType), typeof(GenericFilterControl),
            new PropertyMetadata((s, e) => ((GenericFilterControl)s).CreateGenericView()));

        public MetaType MetaType
        {
            get { return (MetaType)GetValue(MetaTypeProperty); }
            set { SetValue(MetaTypeProperty, value); }
        }
        
        public static readonly DependencyProperty CustomFilterViewProperty =
            DependencyProperty.Register("CustomFilterView", typeof(object), typeof(GenericFilterControl),
            new PropertyMetadata((s, e) => ((GenericFilterControl)s).OnFilterViewChanged()));

        public object CustomFilterView
        {
            get { return GetValue(CustomFilterViewProperty); }
            set { SetValue(CustomFilterViewProperty, value); }
        }

        public GenericFilterControl()
        {
            InitializeComponent();
        }

        private void OnFilterViewChanged()
        {

        }

        private void CreateGenericView()
        {
            // Clearing first stops repeated changes from stacking editors; a null MetaType leaves
            // the panel empty.
            parameterPanel.Children.Clear();
            if (MetaType == null)
                return;

            // Cast widens the double parameters to IRuntimeParameter so they can be concatenated
            // with the integer ones; all doubles come before all integers in the panel.
            MetaType
                .GetRuntimeParametersOfType<IDoubleRuntimeParameter>()
                .Cast<IRuntimeParameter>()
                .Concat(MetaType.GetRuntimeParametersOfType<IIntegerRuntimeParameter>())
                .Select(it => new NumericFilterControl(it)).ForEach(it => parameterPanel.Children.Add(it));

            // Booleans, enums and strings follow in that order after all numeric editors.
            MetaType
                .GetRuntimeParametersOfType<IBooleanRuntimeParameter>()
                .Select(it => new BooleanFilterControl(it)).ForEach(it => parameterPanel.Children.Add(it));

            MetaType
                .GetRuntimeParametersOfType<IEnumRuntimeParameter>()
                .Select(it => new EnumFilterControl(it)).ForEach(it => parameterPanel.Children.Add(it));

            MetaType
                .GetRuntimeParametersOfType<IStringRuntimeParameter>()
                .Select(it => new StringFilterControl(it)).ForEach(it => parameterPanel.Children.Add(it));
        }
    }
}
