/*
 * Describes a named curve preset with a display name and an image URI, raising a property change
 * notification when any of the three values changes. The constructor derives the image location
 * from the name as a WPF pack URI into a resource assembly, so each preset's image is expected
 * under Images with the preset name and a png extension.
 */
namespace Evvovik.Presentation.VolumeAdjustment
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using VelnoLin.Tools.Types;
    using Evvovik.Presentation.VolumeAdjustment.Contracts;

    public class CurvePreSetting : NotifyPropertyChangedBase, ICurvePreSetting
    {
        private string _name;
        private Uri _imageUri;
        private string _displayName;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CurvePreSetting" /> class.
        /// </summary>
        public CurvePreSetting(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
            // The URI is built once from the name; setting Name later leaves ImageUri unchanged. A
            // name of Linear points to Images/Linear.png.
            ImageUri = new Uri($"pack://application:,,,/Evvovik.VolumeAdjustment.Resources;component/Images/{Name}.png");
        }
        public Uri ImageUri
        {
            get { return _imageUri; }
            set
            {
                // Each setter compares before assigning, so reassigning an equal value raises no
                // notification.
                if (_imageUri != value)
                {
                    _imageUri = value;
                    RaisePropertyChanged(() => ImageUri);
                }
            }
        }
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    RaisePropertyChanged(() => DisplayName);
                }
            }
        }
    }
}
