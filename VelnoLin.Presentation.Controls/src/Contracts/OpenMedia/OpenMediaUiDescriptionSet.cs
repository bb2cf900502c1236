using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Presentation.Controls.Contracts.OpenMedia
{
    /// <summary>How a workspace type is shown in the open-media control.</summary>
    public class OpenMediaUiDescriptionSet : UiDescriptionSet
    {
        public OpenMediaUiDescriptionSet(string displayName, string iconResourceKey, string iconBrushResourceKey,
            string toolTipEnabled, string toolTipDisabled, string displayNameWithHyphen)
            : base(iconResourceKey, iconBrushResourceKey, displayName)
        {
            ToolTipEnabled = toolTipEnabled;
            ToolTipDisabled = toolTipDisabled;
            DisplayNameWithHyphen = displayNameWithHyphen;
        }

        /// <summary>Tooltip while the selected media can be opened in the workspace.</summary>
        public string ToolTipEnabled { get; }

        /// <summary>Tooltip while they cannot.</summary>
        public string ToolTipDisabled { get; }

        /// <summary>The name as it reads inside composed texts.</summary>
        public string DisplayNameWithHyphen { get; }
    }
}
