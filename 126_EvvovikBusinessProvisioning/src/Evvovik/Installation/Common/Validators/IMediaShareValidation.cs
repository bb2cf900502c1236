/*
 * Exposes get-only media share settings: path, share model, and read-only and local-option flags.
 */
using VelnoLin.Business.Provisioning.Model;

namespace Evvovik.Installation.Common.Validators
{
	public interface IMediaShareValidation
	{
		bool IsReadOnly { get; }

		bool IsLocalMediaShareOption { get; }

		string MediaSharePath { get; }

		MediaShare MediaShare { get; }
	}
}
