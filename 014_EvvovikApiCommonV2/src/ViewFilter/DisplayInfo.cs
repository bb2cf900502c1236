namespace Evvovik.Api.Common.V2.ViewFilter
{
    ///<Summary>
    ///  Information about the filter.
    ///  This class is used for showing the filter in the UI and as return value of IViewFiltreProcessor.GetLastInSequenceInformation() where it is used to show filter information.
    ///</Summary>
    public class DisplayInfo
    {
        /// <summary>
        /// The display name is stored without a null or empty check.
        /// </summary>
        public DisplayInfo(string displayName)
        {
            DisplayName = displayName;
        }
        /// <summary>
        ///   The display name which is presented to the user, e.g. "Sharpen Filter"
        /// </summary>
        public string DisplayName { get; }
    }
}
