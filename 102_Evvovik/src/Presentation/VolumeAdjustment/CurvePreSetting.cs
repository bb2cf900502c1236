/*
 * A named curve preset with a display name and an image. Its properties raise change notifications
 * only when the value actually differs.
 */
using VelnoLin.Tools.Types;

namespace Evvovik.Presentation.VolumeAdjustment
{
    public class CurvePreSetting : NotifyPropertyChangedBase
    {
        private string _name;
        private string _displayName;
        private System.Uri _imageUri;

        public CurvePreSetting(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
            // The image is derived once from the name as a pack URI into the resources assembly,
            // for example name Soft gives .../Images/Soft.png. Changing Name later does not update
            // ImageUri.
            ImageUri = new System.Uri($@"pack://application:,,,/Evvovik.VolumeAdjustment.Resources;component/Images/{Name}.png");
        }

        public System.Uri ImageUri
        {
            get => _imageUri;
            set
            {
                // Uri's equality operator compares URI values, so assigning an equal URI raises
                // nothing.
                if (_imageUri == value)
                    return;

                _imageUri = value;
                RaisePropertyChanged(nameof(ImageUri));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (_name == value)
                    return;

                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public string DisplayName
        {
            get => _displayName;
            set
            {
                if (_displayName == value)
                    return;

                _displayName = value;
                RaisePropertyChanged(nameof(DisplayName));
            }
        }
    }
}
