/*
 * A user control whose only added state is RegionName, a string dependency property that defaults
 * to null and can be bound or styled from XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.TransferFunctionEditor.Views
{
    /// <summary>
    /// Interaction logic for RegionArrow.xaml
    /// </summary>
    public partial class RegionArrow : UserControl
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.Register(nameof(RegionName), typeof(string), typeof(RegionArrow),
            new PropertyMetadata(null));

        public RegionArrow()
        {
            InitializeComponent();
        }

        public string RegionName
        {
            get { return (string)GetValue(RegionNameProperty); }
            set { SetValue(RegionNameProperty, value); }
        }
    }
}
