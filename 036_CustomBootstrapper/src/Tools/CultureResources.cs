using System.Globalization;

namespace CustomBootstrapper.Tools
{
    /// <summary>
    /// Switches the language of the setup's strings. The view binds the strings through the
    /// ObjectDataProvider keyed "Resources", which gets its instance from
    /// <see cref="GetResourceInstance"/>; after <see cref="ChangeCulture"/> the caller refreshes
    /// that provider so the bindings read the strings in the new language.
    /// </summary>
    public static class CultureResources
    {
        /// <summary>
        /// The strings object the "Resources" provider hands to the bindings.
        /// </summary>
        public static Strings.Resources GetResourceInstance()
        {
            return new Strings.Resources();
        }

        /// <summary>
        /// Makes <paramref name="culture"/> the culture of every later lookup through
        /// <see cref="Strings.Resources"/>.
        /// </summary>
        public static void ChangeCulture(CultureInfo culture)
        {
            Strings.Resources.Culture = culture;
        }
    }
}
