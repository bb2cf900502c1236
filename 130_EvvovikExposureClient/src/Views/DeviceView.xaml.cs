/*
 * Code-behind for a user control whose only added behavior is returning a fixed settings category
 * string.
 */
namespace Evvovik.Exposure.Client.Views {
    using System.Windows;
    using System.Windows.Controls;
    using VelnoLin.Shell.Contracts.Settings;
    
    public partial class DeviceView : UserControl, IPreferredSettings {
        
        public string PreferredCategory() {
            return "UiWorkspaceSelect_Exposure";
        }
    }
}
