namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// The kinds of widget categories a toolbar groups its widgets by.
    /// </summary>
    public enum WidgetCategories
    {
        /// <summary>
        /// The first member, so value 0 and the default of any field of this type. The numeric
        /// values follow the declaration order; inserting a member shifts all later ones.
        /// </summary>
        Undefined,
        Audio,
        Categorized,
        Command,
        DentalCareMode,
        DoubleCategory,
        FirstLevelPopup,
        Hardware,
        Image,
        Interactive,
        LeftBottom,
        LeftTop,
        MainSidePopup,
        Measurements,
        MenuTree,
        Presentation,
        Primary,
        PrintDestination,
        Quantification,
        Report,
        RightTop,
        Sensor,
        SidePanel,
        Style,
        Toolbar,
        Video,
        ViewFilter,
        Widget,
        Zoom
    }
}
