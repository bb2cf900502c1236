using System;
using System.IO;
using System.Xml.Linq;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Where the media shares are, as installation (provisioning) writes it into MediaShare.config in the program
    /// folder: <c>&lt;RepositoryRoot uncPath="\\srv\PDATA" secUncPath="\\srv\SPDATA" /&gt;</c>. The server's and a
    /// network client's file give both shares.
    /// </summary>
    public class MediaShareConfiguration
    {
        public const string FileName = "MediaShare.config";

        private const string RootElementName = "RepositoryRoot";
        private const string UncPathAttributeName = "uncPath";
        private const string SecureUncPathAttributeName = "secUncPath";

        private MediaShareConfiguration(string filePath, string uncPath, string secureUncPath)
        {
            FilePath = filePath;
            UncPath = uncPath;
            SecureUncPath = secureUncPath;
        }

        /// <summary>MediaShare.config in the program folder, where installation writes it.</summary>
        public static string DefaultFilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName);

        /// <summary>The file the setting was read from.</summary>
        public string FilePath { get; }

        /// <summary>The media share (RepositoryRoot/@uncPath); null if the file gives none.</summary>
        public string UncPath { get; }

        /// <summary>The secure media share (RepositoryRoot/@secUncPath); null if the file gives none.</summary>
        public string SecureUncPath { get; }

        /// <summary>
        /// Reads the setting from the file; a missing file or one whose root is not RepositoryRoot is an error.
        /// </summary>
        public static MediaShareConfiguration Load(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentException("The path of the media share configuration is needed.", nameof(filePath));

            if (!File.Exists(filePath))
                throw new FileNotFoundException($"The media share configuration '{filePath}' does not exist.", filePath);

            var root = XDocument.Load(filePath).Root;
            if (root == null || root.Name.LocalName != RootElementName)
                throw new InvalidDataException($"The media share configuration '{filePath}' has no {RootElementName} element.");

            return new MediaShareConfiguration(filePath, ValueOf(root, UncPathAttributeName), ValueOf(root, SecureUncPathAttributeName));
        }

        /// <summary>The UNC path of the media share; an error if the file gives none.</summary>
        internal string GetRequiredUncPath() => Required(UncPath, UncPathAttributeName);

        /// <summary>The UNC path of the secure media share; an error if the file gives none.</summary>
        internal string GetRequiredSecureUncPath() => Required(SecureUncPath, SecureUncPathAttributeName);

        private string Required(string value, string attributeName)
        {
            if (value == null)
                throw new InvalidOperationException($"The media share configuration '{FilePath}' gives no {RootElementName}/@{attributeName}.");

            return value;
        }

        private static string ValueOf(XElement root, string attributeName)
        {
            // Installation leaves an attribute empty when it has no share to write.
            var value = ((string)root.Attribute(attributeName))?.Trim();
            return string.IsNullOrEmpty(value) ? null : value;
        }
    }
}
