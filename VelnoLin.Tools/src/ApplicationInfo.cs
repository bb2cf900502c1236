using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Describes the running application from the assembly attributes of its entry assembly
    /// (title, product, company, description, version) and the time its file was built.
    /// Values are read once, when the type is first used; an attribute that is missing gives its
    /// fallback (an empty string).
    /// </summary>
    public class ApplicationInfo
    {
        public static string Title { get; private set; } = GetApplicationAttributes<AssemblyTitleAttribute, string>(attribute => attribute.Title, string.Empty);

        public static string Product { get; private set; } = GetApplicationAttributes<AssemblyProductAttribute, string>(attribute => attribute.Product, string.Empty);

        public static string Company { get; private set; } = GetApplicationAttributes<AssemblyCompanyAttribute, string>(attribute => attribute.Company, string.Empty);

        public static string Description { get; private set; } = GetApplicationAttributes<AssemblyDescriptionAttribute, string>(attribute => attribute.Description, string.Empty);

        public static Version Version { get; private set; } = GetApplicationAssembly()?.GetName().Version ?? new Version(0, 0);

        /// <summary>
        /// The last write time of the entry assembly's file, or <see cref="DateTime.MinValue"/> when it can't be read.
        /// </summary>
        public static DateTime BuildDate { get; private set; } = GetBuildDate();

        /// <summary>
        /// The file version shown in the about dialog.
        /// </summary>
        public static string VersionForAboutDialog { get; private set; } = GetApplicationAttributes<AssemblyFileVersionAttribute, string>(attribute => attribute.Version, string.Empty);

        /// <summary>
        /// The product name shown in the about dialog.
        /// </summary>
        public static string ProductForAboutDialog { get; private set; } = Product;

        /// <summary>
        /// Reads a value of the first <typeparamref name="TAttribute"/> on the application's entry
        /// assembly, or gives <paramref name="fallback"/> when there is no such attribute.
        /// </summary>
        protected static TResult GetApplicationAttributes<TAttribute, TResult>(Func<TAttribute, TResult> selector, TResult fallback)
            where TAttribute : Attribute
        {
            var assembly = GetApplicationAssembly();
            var attribute = assembly?.GetCustomAttributes(typeof(TAttribute), false).OfType<TAttribute>().FirstOrDefault();
            return attribute == null ? fallback : selector(attribute);
        }

        private static Assembly GetApplicationAssembly()
        {
            return Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
        }

        private static DateTime GetBuildDate()
        {
            try
            {
                var location = GetApplicationAssembly()?.Location;
                return string.IsNullOrEmpty(location) ? DateTime.MinValue : File.GetLastWriteTime(location);
            }
            catch (IOException)
            {
                return DateTime.MinValue;
            }
            catch (UnauthorizedAccessException)
            {
                return DateTime.MinValue;
            }
        }
    }
}
