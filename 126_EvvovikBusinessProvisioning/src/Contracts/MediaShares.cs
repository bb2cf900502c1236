/*
 * Groups the public and secure media shares, using the VelnoLin model type through the alias, plus
 * the root-of-drive marker string.
 */
using VelnoLin.Business.Provisioning.Model;


namespace Evvovik.Business.Provisioning.Contracts
{
	using MediaShare = VelnoLin.Business.Provisioning.Model.MediaShare;

	public class MediaShares
	{
		public MediaShare PublicMediaShare { get; set; }

		public MediaShare SecureMediaShare { get; set; }

		public string PublicMediaShareWasLocatedOnRootOfDrive { get; set; }
	}
}
