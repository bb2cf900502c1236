/*
 * Supplies placeholder patient pictures chosen by sex, in a small and a big size. The static
 * constructor loads all six images once from pack URIs. The getters then hand out those cached
 * instances.
 */
using System;
using System.Windows;
using System.Windows.Media;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;

namespace Evvovik.PatientManagement.Internal
{

    /// <summary>
    /// Abstract with only static members, so it cannot be instantiated directly and acts as a
    /// holder for the cached images.
    /// </summary>
    internal abstract class PatientDummyImageHelper
    {
        private static readonly ImageSource _maleImage;
        private static readonly ImageSource _femaleImage;
        private static readonly ImageSource _dummyImage;
        private static readonly ImageSource _bigMaleImage;
        private static readonly ImageSource _bigFemaleImage;
        private static readonly ImageSource _bigDummyImage;

        /// <summary>
        /// Runs once before the type is first used, so every getter returns the same ImageSource
        /// instances.
        /// </summary>
        static PatientDummyImageHelper()
        {
            _maleImage = ImageHelper.LoadFromUri(new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconMale.png", UriKind.Absolute));
            _femaleImage = ImageHelper.LoadFromUri(new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconFemale.png", UriKind.Absolute));
            _dummyImage = ImageHelper.LoadFromUri(new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconDummy.png", UriKind.Absolute));
            _bigMaleImage = ImageHelper.LoadFromUri(new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconMale.png", UriKind.Absolute));
            _bigFemaleImage = ImageHelper.LoadFromUri(new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconFemale.png", UriKind.Absolute));
            _bigDummyImage = ImageHelper.LoadFromUri(new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconDummy.png", UriKind.Absolute));
        }

        internal static ImageSource GetDummyImage(Sex gender)
        {
            // Returns the big variants. Male and Female get their own icon, while Diverse and any
            // other value, such as an undefined cast, fall back to the neutral dummy.
            switch (gender)
            {
                case Sex.Diverse:
                    return _bigDummyImage;
                case Sex.Male:
                    return _bigMaleImage;
                case Sex.Female:
                    return _bigFemaleImage;
                default:
                    return _bigDummyImage;
            }
        }

        internal static ImageSource GetSmallDummyImage(Sex gender)
        {
            // Uses the same mapping as GetDummyImage but with the small icons, so Sex.Female
            // yields the small female icon.
            switch (gender)
            {
                case Sex.Diverse:
                    return _dummyImage;
                case Sex.Male:
                    return _maleImage;
                case Sex.Female:
                    return _femaleImage;
                default:
                    return _dummyImage;
            }
        }

        internal static Size GetSmallImageSize()
        {
            // Only the small dummy icon's Width and Height are read. The result fits the other
            // small icons only if they share those dimensions.
            return new Size(_dummyImage.Width, _dummyImage.Height);
        }
    }
}
