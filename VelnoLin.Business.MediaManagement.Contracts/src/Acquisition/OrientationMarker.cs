using System;
using System.Globalization;
using System.Windows;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Acquisition
{
    /// <summary>A left/right orientation marker of an image: its text, where it is shown and whether it is burned into the pixels.</summary>
    public class OrientationMarker
    {
        public OrientationMarker()
        {
        }

        /// <summary>
        /// Parses a marker in the classic notation "index:position=mark" (e.g. "0:2=L": logical
        /// position 2, mark "L"); "position=mark" is accepted as well. Throws <see cref="FormatException"/>
        /// for other text.
        /// </summary>
        public OrientationMarker(string encoded, bool isBurnedIn)
        {
            if (string.IsNullOrWhiteSpace(encoded))
                throw new FormatException("Empty orientation marker");
            var text = encoded.Trim();
            int colon = text.IndexOf(':');
            if (colon >= 0)
                text = text.Substring(colon + 1);
            int equals = text.IndexOf('=');
            if (equals <= 0 || !int.TryParse(text.Substring(0, equals), NumberStyles.Integer, CultureInfo.InvariantCulture, out var position) ||
                !Enum.IsDefined(typeof(Alignment2D), position))
                throw new FormatException("Invalid orientation marker '" + encoded + "'");
            LogicalPosition = (Alignment2D)position;
            LRMark = text.Substring(equals + 1);
            IsBurnedIn = isBurnedIn;
            Offset = new Vector();
        }

        public bool IsBurnedIn { get; set; }

        public Alignment2D LogicalPosition { get; set; }

        public string LRMark { get; set; }

        public Vector Offset { get; set; }
    }
}
