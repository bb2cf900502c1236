/*
 * Supplies a placeholder patient picture that depends on sex. The constructor stores the sex, and
 * each read of Image picks a bundled icon's pack URI and loads it through ImageHelper.LoadFromUri.
 */
using System;
using System.Windows.Media;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools;

namespace Evvovik.Presentation.PatientManagement
{
    public class PatientDummy
    {
        private Sex _gender;

        public PatientDummy(Sex gender)
        {
            _gender = gender;
        }

        public ImageSource Image
        {
            get
            {
                // The generic icon is the default, so any sex other than Male or Female keeps it.
                Uri resourceDummyImage = new Uri(@"pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconDummy.png", UriKind.Absolute);
                switch (_gender)
                {
                    case Sex.Male:
                        resourceDummyImage = new Uri(@"pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconMale.png", UriKind.Absolute);
                        break;
                    case Sex.Female:
                        resourceDummyImage = new Uri(@"pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconFemale.png", UriKind.Absolute);
                        break;
                    default:
                        break;
                }

                // The property stores no result, so every read calls the loader again.
                return ImageHelper.LoadFromUri(resourceDummyImage);
            }
        }
    }
}
