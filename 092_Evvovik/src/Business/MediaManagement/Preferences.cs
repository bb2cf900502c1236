namespace Evvovik.Business.MediaManagement
{
    /// <summary>
    /// The user's preferences for the media catalogs of this program instance: whether a catalog
    /// lists all media of the patient, or only the newest <see cref="MaxItemsShown"/>.
    /// </summary>
    public sealed class Preferences
    {
        public static Preferences Instance { get; } = new Preferences();

        private Preferences()
        {
        }

        /// <summary>True (the default) lists all media of the patient.</summary>
        public bool UnlimitedItemsShown { get; set; } = true;

        /// <summary>How many of the newest media are listed when <see cref="UnlimitedItemsShown"/> is off.</summary>
        public int MaxItemsShown { get; set; }
    }
}
