/*
 * Converts media shares between model and DTO form. A DTO with a non-empty local path becomes a
 * local-path share named by ShareName, and its UncPath is then ignored. Otherwise the share is
 * built from UncPath alone. In the other direction, both paths are written as strings and
 * ShareName is taken from the UNC path.
 */
namespace Evvovik.Business.Provisioning.Extensions {
using VelnoLin.Tools.Extensions;
  using VelnoLin.Business.Provisioning.Model;
  using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.IntegrationTesting;
  using Evvovik.Business.Provisioning.Contracts;

  public static class MediaShareExtensions {
    public static MediaShare ToMediaShare(this MediaShareDto source) {
      Assert.AssertNotNull(source, nameof (source));
      return source.LocalPath.IsNotNullOrEmpty() ? MediaShare.FromLocalPath(source.LocalPath, source.ShareName) : MediaShare.FromUncPath(source.UncPath);
    }

    public static MediaShareDto ToMediaShareDto(this MediaShare mediaShare) {
      Assert.AssertNotNull(mediaShare, nameof (mediaShare));
      return new MediaShareDto() {
        UncPath = mediaShare.UncPath.ToString(),
        LocalPath = mediaShare.LocalPath.ToString(),
        ShareName = mediaShare.UncPath.ShareName
      };
    }
  }
}
