using System;
using System.Linq;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>
    /// The software string of classic images (TIFF "Software" tag, image XML "sw" attribute):
    /// "Logo Version Status", where Status is State (1st character, "." = released unchanged),
    /// Label (2nd character, "1" = orientation markers burned into the pixels, "0" = not) and flags:
    /// "J" the pixels are JPEG compressed, "I" an internal (own acquisition) image, "U" an image
    /// taken over from the classic archive. Missing parts read as empty strings.
    /// </summary>
    public class XGSoftwareString
    {
        /// <summary>Logo and version the program writes into images it exports.</summary>
        public const string ExportLogo = "XG";
        public const string ExportVersion = "4.0";

        public XGSoftwareString(string softwareString)
        {
            var tokens = (softwareString ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Logo = tokens.Length > 0 ? tokens[0] : string.Empty;
            Version = tokens.Length > 1 ? tokens[1] : string.Empty;
            var status = tokens.Length > 2 ? tokens[2] : string.Empty;
            State = status.Length > 0 ? status.Substring(0, 1) : string.Empty;
            Label = status.Length > 1 ? status.Substring(1, 1) : string.Empty;
            Flags = status.Length > 2 ? status.Substring(2) : string.Empty;
        }

        public string Logo { get; private set; }

        public string Version { get; private set; }

        public string State { get; private set; }

        public string Label { get; private set; }

        public string Flags { get; private set; }

        public bool GetIsJpegCompressed() => Flags.Contains("J");

        public bool GetIsInternalImage() => Flags.Contains("I");

        /// <summary>The software string of an image first written by this program.</summary>
        public static string CreateSwStringForS4Export(bool? hasMarkers)
        {
            return Compose(ExportLogo, ExportVersion, ".", hasMarkers == true ? "1" : "0", "I");
        }

        /// <summary>
        /// The software string of a classic image written again: logo and version are kept, the
        /// label follows <paramref name="hasLrMarker"/> when known, JPEG no longer applies (pixels are
        /// written uncompressed) and with <paramref name="squashUfa"/> the archive flag is dropped.
        /// </summary>
        public static string CreateSwStringForClassicExport(string oldSwString, bool squashUfa, bool? hasLrMarker)
        {
            var old = new XGSoftwareString(oldSwString);
            var label = hasLrMarker.HasValue ? (hasLrMarker.Value ? "1" : "0") : (old.Label == string.Empty ? "0" : old.Label);
            var flags = new string(old.Flags.Where(f => f != 'J' && !(squashUfa && f == 'U')).ToArray());
            return Compose(old.Logo == string.Empty ? ExportLogo : old.Logo,
                           old.Version == string.Empty ? ExportVersion : old.Version,
                           old.State == string.Empty ? "." : old.State,
                           label,
                           flags);
        }

        private static string Compose(string logo, string version, string state, string label, string flags)
        {
            return logo + " " + version + " " + state + label + flags;
        }

        public override string ToString() => Compose(Logo, Version, State, Label, Flags);
    }
}
