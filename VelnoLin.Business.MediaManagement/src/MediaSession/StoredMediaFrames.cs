using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Data.Dto;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// What a stored workspace tells of its frames when it is restored: the media in the order of its
    /// frames, and which stored frame a restored frame stands for (so it gets its title back).
    /// </summary>
    public static class StoredMediaFrames
    {
        /// <summary>The guids of the frames' media, each once, in the order of the frames.</summary>
        public static IList<Guid> MediaInFrameOrder(MediaWorkspaceDto storedWorkspace)
        {
            return (storedWorkspace?.MediaFrameDtos ?? new List<MediaFrameDto>())
                .Where(frame => frame?.MediaBaseGuid != null)
                .Select(frame => frame.MediaBaseGuid.Value)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// For each restored frame (the guid of its medium and its frame type's assembly-qualified
        /// name), the stored frame it stands for: the first stored frame of the same medium not yet
        /// taken, one of the same frame type first; null when none is left.
        /// </summary>
        public static IList<MediaFrameDto> Match(IEnumerable<MediaFrameDto> storedFrames, IEnumerable<Tuple<Guid?, string>> restoredFrames)
        {
            var unused = (storedFrames ?? Enumerable.Empty<MediaFrameDto>()).Where(frame => frame?.MediaBaseGuid != null).ToList();
            var matches = new List<MediaFrameDto>();
            foreach (var restored in restoredFrames)
            {
                var sameMedium = unused.Where(stored => stored.MediaBaseGuid == restored.Item1).ToList();
                var match = sameMedium.FirstOrDefault(stored => stored.FrameTypeQualifiedName == restored.Item2) ?? sameMedium.FirstOrDefault();
                if (match != null)
                {
                    unused.Remove(match);
                }

                matches.Add(match);
            }

            return matches;
        }
    }
}
