using System.Windows;
using Evvovik.Sidexis.Presentation.Common;
using ResourceDictionary = System.Windows.ResourceDictionary;

namespace Evvovik.ToolsArea.Client
{
    /// <summary>
    ///     This class represents our AccordionConfiguration. It is passed to the accordion of the tools area
    ///     to inject behavior. In this case we use it for styling it.
    /// </summary>
    public class ToolsAreaAccordionConfiguration : AccordionConfiguration
    {
        /// <summary>
        ///     Creates a new instance of type <see cref="ToolsAreaAccordionConfiguration" />. This constructor outsources
        ///     the logic to load the styles to a helper method.
        /// </summary>
        public ToolsAreaAccordionConfiguration()
        {
            //In a nutshell: We have three accordion states (open, collapsed, collapsing). The following puts a resource dictionary 
            //with the three corresponding styles as the default override to all three visual states.
            ResourceDictionary defaultStyle = new ResourceDictionary();
            // The pack URI resolves only while the Evvovik.ToolsAreaModule assembly is loaded and
            // contains Resources/AccordionStyle.xaml.
            defaultStyle.Source =
                new System.Uri("pack://application:,,,/Evvovik.ToolsAreaModule;component/Resources/AccordionStyle.xaml");

            DefaultStyleOverride = defaultStyle;
            // FindResource throws if a key is missing from the application resources. The "as
            // Style" cast stores null when the resource is not a Style.
            StateStyleOverrides[ExpanderState.Open] = Application.Current.FindResource("OpenStateRessourceKey") as Style;
            // Expanding deliberately reuses the open style, so the four states map to only three
            // styles.
            StateStyleOverrides[ExpanderState.Expanding] = Application.Current.FindResource("OpenStateRessourceKey") as Style;
            StateStyleOverrides[ExpanderState.Collapsing] = Application.Current.FindResource("CollapsingStateRessourceKey") as Style;
            StateStyleOverrides[ExpanderState.Collapsed] = Application.Current.FindResource("CollapsedStateRessourceKey") as Style;
        }
    }
}
