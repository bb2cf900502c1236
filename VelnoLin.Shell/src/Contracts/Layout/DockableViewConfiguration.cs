namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// State and size of a dockable view: docked or floating, and the bounds of its floating window.
    /// </summary>
    public class DockableViewConfiguration
    {
        public DockAbleViewState CurrentState { get; set; }

        public double CurrentHeight { get; set; }

        public double CurrentWidth { get; set; }

        public bool IsDockAble { get; set; }

        public bool IsFloatAble { get; set; }

        public bool IsActive { get; set; }

        public bool IsPanelResizeAble { get; set; }

        public bool IsWindowResizeAble { get; set; }

        public double FloatingWindowLeft { get; set; }

        public double FloatingWindowTop { get; set; }

        public double FloatingWindowHeigth { get; set; }

        public double FloatingWindowWidth { get; set; }

        public double FloatingMaxHeight { get; set; }

        public double FloatingMaxWidth { get; set; }

        public double FloatingMinHeight { get; set; }

        public double FloatingMinWidth { get; set; }

        /// <summary>The smallest width of the view while docked.</summary>
        public double DockedMinWidth { get; set; }

        /// <summary>Names the view this configuration is for (the view's full type name).</summary>
        public string Id { get; set; }
    }
}
