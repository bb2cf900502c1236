namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>How a registered item (a workspace type...) is shown: name and icon.</summary>
    public class UiDescriptionSet
    {
        public UiDescriptionSet(string iconResourceKey, string iconBrushResourceKey, string displayName)
        {
            IconResourceKey = iconResourceKey;
            IconBrushResourceKey = iconBrushResourceKey;
            DisplayName = displayName;
        }

        public string IconResourceKey { get; }

        public string IconBrushResourceKey { get; }

        public string DisplayName { get; }
    }
}
