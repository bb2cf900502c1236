#pragma warning disable 1591

namespace Evvovik.PatientManagement.View {
    
    
    /// <summary>
    /// PatientManagementView
    /// </summary>
    public partial class PatientManagementView : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector {
        
        
        #line 20 "..\..\..\..\PatientManagementView\View\PatientManagementView.xaml"
        internal Evvovik.PatientManagement.View.PatientManagementView root;
        
        #line default
        #line hidden
        
        #line 26 "..\..\..\..\PatientManagementView\View\PatientManagementView.xaml"
        internal VelnoLin.Presentation.PatientManagement.PatientList.View.PatientList ctrlPatientList;
        
        #line default
        #line hidden
        
        #line 56 "..\..\..\..\PatientManagementView\View\PatientManagementView.xaml"
        internal VelnoLin.Fundamentals.UI.Controls.IconButton btnNewPatient;
        
        #line default
        #line hidden
        
        #line 57 "..\..\..\..\PatientManagementView\View\PatientManagementView.xaml"
        internal VelnoLin.Fundamentals.UI.Controls.IconButton btnEditPatient;
        
        #line default
        #line hidden
        
        #line 58 "..\..\..\..\PatientManagementView\View\PatientManagementView.xaml"
        internal VelnoLin.Fundamentals.UI.Controls.IconButton btnDeletePatient;
        
        #line default
        #line hidden
        
        #line 59 "..\..\..\..\PatientManagementView\View\PatientManagementView.xaml"
        internal VelnoLin.Fundamentals.UI.Controls.IconButton btnUndeletePatient;
        
        #line default
        #line hidden

        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Evvovik.PatientManagementModule;component/view/patientmanagementview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\PatientManagementView\View\PatientManagementView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.root = ((Evvovik.PatientManagement.View.PatientManagementView)(target));
            return;
            case 2:
            this.ctrlPatientList = ((VelnoLin.Presentation.PatientManagement.PatientList.View.PatientList)(target));
            return;
            case 3:
            this.btnNewPatient = ((VelnoLin.Fundamentals.UI.Controls.IconButton)(target));
            return;
            case 4:
            this.btnEditPatient = ((VelnoLin.Fundamentals.UI.Controls.IconButton)(target));
            return;
            case 5:
            this.btnDeletePatient = ((VelnoLin.Fundamentals.UI.Controls.IconButton)(target));
            return;
            case 6:
            this.btnUndeletePatient = ((VelnoLin.Fundamentals.UI.Controls.IconButton)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
