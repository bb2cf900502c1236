/*
 * Hosts the product logo, bound to the application model, and reports whether the current role is
 * the viewer role.
 */
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts;
using Evvovik.Business.Sidexis3GApp;
using Evvovik.Business.Sidexis3GApp.Contracts;
using Evvovik.Presentation.Sidexis3GApp.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp
{
    public partial class ProductLogoView : UserControl, IProductLogoView
    {
        public ProductLogoView(ISidexis3GAppModel app)
        {
            DataContext = app;
            InitializeComponent();
        }

        public bool IsViewer
        {
            // The role is read again on every get, and no change notification is raised when it
            // changes.
            get { return RestRoleProvider.Role == OwsRestRole.OwsRestRoles.Viewer; }
        }
    }
}
