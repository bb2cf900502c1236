/*
 * Dockable options panel for the e-mail export. It binds to its view model through DataContext,
 * takes its title from the resources, and hands the base class the categorized configuration it
 * was constructed with. Unlike the settings views, its ViewModel setter asserts nothing.
 */
using System.Windows.Controls;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using Evvovik.Export.Resources.Properties;
using Evvovik.Presentation.Export.EMailExport.Contracts;

namespace Evvovik.Presentation.Export.EMailExport
{
    [ViewSortHint("10")]
    public partial class EMailExportOptionsView : DockAbleView, IEMailExportOptionsView 
    {
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;

        public EMailExportOptionsView(IOwsCategorizedConfiguration categorizedConfiguration)
        {
            InitializeComponent();
            // Kept only so the CategorizedConfiguration override can return it to the base class.
            _categorizedConfiguration = categorizedConfiguration;            
        }

        public IEMailExportOptionsViewModel ViewModel 
        { 
            get
            {
                // Null when the DataContext is not an IEMailExportOptionsViewModel.
                return DataContext as IEMailExportOptionsViewModel;
            }
            set
            {
                DataContext = value;
            }
        }

        public override string ViewTitle
        {
            get { return Evvovik.Export.Resources.Properties.Resources.EMailExportOptionsViewTitle; }
        }

        protected override IOwsCategorizedConfiguration CategorizedConfiguration
        {
            get
            {
                return _categorizedConfiguration;
            }
        }
    }
}
