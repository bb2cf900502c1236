/*
 * Produces media-share folder validation settings for each provisioning scenario from two lists
 * fixed at construction: folders forbidden on the public share and folders required on the secure
 * share. Each factory method picks which of the two lists apply, and uses an empty array for any
 * list left out.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Provisioning.TransitionSteps;

namespace Evvovik.Business.Provisioning.Model
{
    public class MediaShareFolderValidationInfoFactory
    {
        public MediaShareFolderValidationInfoFactory(IEnumerable<string> publicShareFolderBlackList, IEnumerable<string> secureShareMandatoryFolderList)
        {
            // An array argument is kept by reference and is not copied, so later changes to it
            // show through; any other sequence is enumerated once here.
            PublicShareFolderBlackList = publicShareFolderBlackList as string[] ?? publicShareFolderBlackList.ToArray();
            SecureShareMandatoryFolderList = secureShareMandatoryFolderList as string[] ?? secureShareMandatoryFolderList.ToArray();
        }

        private string[] PublicShareFolderBlackList { get; }
        private string[] SecureShareMandatoryFolderList { get; }

        public MediaShareFolderValidationInfo CreateDefault()
        {
            // Both lists are empty, so there are no forbidden or required folders;
            // CreateForUnProvisionedSecureMediaShare gives the same result.
            return new MediaShareFolderValidationInfo(Enumerable.Empty<string>().ToArray(), Enumerable.Empty<string>().ToArray());
        }

        public MediaShareFolderValidationInfo CreateForFirstInstallation()
        {
            // A first installation checks only the public-share blacklist, because no secure-share
            // folders are required yet.
            return new MediaShareFolderValidationInfo(PublicShareFolderBlackList, Enumerable.Empty<string>().ToArray());
        }

        public MediaShareFolderValidationInfo CreateForRepair()
        {
            // Repair, update and migration apply both lists and share the same array instances
            // across all the objects they return.
            return new MediaShareFolderValidationInfo(PublicShareFolderBlackList, SecureShareMandatoryFolderList);
        }

        public MediaShareFolderValidationInfo CreateForUpdate()
        {
            return new MediaShareFolderValidationInfo(PublicShareFolderBlackList, SecureShareMandatoryFolderList);
        }

        public MediaShareFolderValidationInfo CreateForUnProvisionedSecureMediaShare()
        {
            return new MediaShareFolderValidationInfo(Enumerable.Empty<string>().ToArray(), Enumerable.Empty<string>().ToArray());
        }

        public MediaShareFolderValidationInfo CreateForMigration()
        {
            return new MediaShareFolderValidationInfo(PublicShareFolderBlackList, SecureShareMandatoryFolderList);
        }
    }
}
