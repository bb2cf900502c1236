/*
 * Builds a panel of per-parameter filter controls from the MetaType dependency property. Whenever
 * MetaType changes, WPF calls CreateGenericView, which clears parameterPanel and adds one control
 * for each runtime parameter. The controls come in a fixed order by parameter kind: numeric
 * (double, then integer), boolean, enum, then string.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.ParameterTypeSystem;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    /// <summary>
    ///     Interaction logic for GenericFilterControl.xaml
    /// </summary>
    public partial class GenericFilterControl
    {
        /// <summary>
        /// The callback runs only when the effective value changes, so assigning the same MetaType
        /// again does not rebuild the panel.
        /// </summary>
        public static readonly DependencyProperty MetaTypeProperty =
            DependencyProperty.Register("MetaType", typeof(MetaType), typeof(GenericFilterControl),
                new PropertyMetadata((s, e) => ((GenericFilterControl) s).CreateGenericView()));

        public MetaType MetaType
        {
            get { return (MetaType) GetValue(MetaTypeProperty); }
            set { SetValue(MetaTypeProperty, value); }
        }

        public static readonly DependencyProperty CustomFilterViewProperty =
            DependencyProperty.Register("CustomFilterView", typeof(object), typeof(GenericFilterControl),
                new PropertyMetadata((s, e) => { ((GenericFilterControl) s).OnFilterViewChanged(); }));


        /// <summary>
        ///     Set this property to define you own filter view.
        /// </summary>
        public object CustomFilterView
        {
            get { return GetValue(CustomFilterViewProperty); }
            set
            {
                SetValue(CustomFilterViewProperty, value);
            }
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
            // Clearing comes first, so switching to another MetaType, or to null, leaves no
            // controls from the previous one.
            parameterPanel.Children.Clear();
            if (null == MetaType) return;

            // Cast widens the double parameters to IRuntimeParameter so the integer parameters can
            // be concatenated after them. Both kinds share NumericFilterControl, with doubles
            // listed before integers.
            MetaType.GetRuntimeParametersOfType<IDoubleRuntimeParameter>()
                .Cast<IRuntimeParameter>()
                .Concat(MetaType.GetRuntimeParametersOfType<IIntegerRuntimeParameter>())
                .Select(it => new NumericFilterControl(it))
                .ForEach(it => parameterPanel.Children.Add(it));

            // Each kind is added in its own pass, so the panel is grouped by kind rather than by
            // the order in which the MetaType declares its parameters.
            MetaType.GetRuntimeParametersOfType<IBooleanRuntimeParameter>()
                .Select(it => new BooleanFilterControl(it))
                .ForEach(it => parameterPanel.Children.Add(it));

            MetaType.GetRuntimeParametersOfType<IEnumRuntimeParameter>()
                .Select(it => new EnumFilterControl(it))
                .ForEach(it => parameterPanel.Children.Add(it));

            MetaType.GetRuntimeParametersOfType<IStringRuntimeParameter>()
                .Select(it => new StringFilterControl(it))
                .ForEach(it => parameterPanel.Children.Add(it));
        }
    }
}
