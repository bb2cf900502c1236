/*
 * Describes one dialog choice: its text, whether it is the default or cancel choice, and an icon
 * loaded from a URI. The constructors chain down to the description-only one, and each adds the
 * URI, the flags or both.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VelnoLin.Fundamentals.UI.Controls.Dialog
{
    public class Option
    {
        private readonly String description;
        private readonly bool isDefault;
        private readonly bool isCancel;
        private ImageSource _icon;
        private readonly Uri _iconUri;

        public Option(string description, Uri iconUri) : this(description) => _iconUri = iconUri;
        public Option(string description, Uri iconUri, bool isDefault = false, bool isCancel = false)
                                                : this(description, iconUri)
        {
            this.isDefault = isDefault;
            this.isCancel = isCancel;
        }

        public Option(string description, bool isDefault = false, bool isCancel = false) :
            this(description)
        {
            this.isDefault = isDefault;
            this.isCancel = isCancel;
        }

        public Option(string description)
        {
            this.description = description;
        }

        public String Description => description;
        public ImageSource Icon
        {
            get
            {
                // The first read decodes the image from the URI and freezes it, which makes it
                // immutable and usable across threads; later reads return the same instance.
                if (_icon == null)
                {
                    _icon = BitmapFrame.Create(_iconUri);
                    _icon.Freeze();
                }
                return _icon;
            }
        }

        public bool IsDefault => isDefault;

        public bool IsCancel => isCancel;
    }
}
