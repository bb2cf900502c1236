/*
 * Holds the buckets into which media frames and placeholders are sorted for a media template. Most
 * kinds are plain lists, while Xrays, Photos and BiteWings are day-grouped MediaBaseTimeCollection
 * instances of OralCavityGroup, and Sequences is a MediaBaseAnatomicCollection. Every bucket is
 * created once in the constructor and never replaced. Each property hands out that same live
 * instance, so callers fill and read the buckets directly rather than through methods of this
 * class.
 */
namespace Evvovik.MediaDisplay.MediaTemplate;

using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;

internal class MediaCollection
{
    /// <summary>
    /// The only bucket typed IPlaceholderModel; placeholders are kept apart from the frame buckets.
    /// </summary>
    private readonly List<IPlaceholderModel> _placeholdersWithLayoutConstraints;
    private readonly List<IMediaFrameModel> _framesWithLayoutConstraints;
    private readonly List<IMediaFrameModel> _opgs;
    private readonly List<IMediaFrameModel> _ceph;
    /// <summary>
    /// Adding through MediaBaseTimeCollection.Add drops duplicate frames, whereas the plain List
    /// buckets accept duplicates.
    /// </summary>
    private readonly MediaBaseTimeCollection<OralCavityGroup> _xrays;
    private readonly List<IMediaFrameModel> _tsa;
    private readonly MediaBaseTimeCollection<OralCavityGroup> _photos;
    private readonly MediaBaseTimeCollection<OralCavityGroup> _biteWings;
    private readonly List<IMediaFrameModel> _volumes;
    private readonly MediaBaseAnatomicCollection _sequences;
    private readonly List<IMediaFrameModel> _exposures;

    public MediaCollection()
    {
        _placeholdersWithLayoutConstraints = new List<IPlaceholderModel>();
        _framesWithLayoutConstraints = new List<IMediaFrameModel>();
        _opgs = new List<IMediaFrameModel>();
        _ceph = new List<IMediaFrameModel>();
        _xrays = new MediaBaseTimeCollection<OralCavityGroup>();
        _tsa = new List<IMediaFrameModel>();
        _photos = new MediaBaseTimeCollection<OralCavityGroup>();
        _biteWings = new MediaBaseTimeCollection<OralCavityGroup>();
        _volumes = new List<IMediaFrameModel>();
        _sequences = new MediaBaseAnatomicCollection();
        _exposures = new List<IMediaFrameModel>();
    }

    public List<IPlaceholderModel> PlaceholdersWithLayoutConstraints => _placeholdersWithLayoutConstraints;

    public List<IMediaFrameModel> FramesWithLayoutConstraints => _framesWithLayoutConstraints;

    public List<IMediaFrameModel> Opgs => _opgs;

    public List<IMediaFrameModel> Ceph => _ceph;

    public MediaBaseTimeCollection<OralCavityGroup> Xrays => _xrays;

    public List<IMediaFrameModel> Tsa => _tsa;

    public MediaBaseTimeCollection<OralCavityGroup> Photos => _photos;

    public MediaBaseTimeCollection<OralCavityGroup> BiteWings => _biteWings;

    public List<IMediaFrameModel> Volumes => _volumes;

    public MediaBaseAnatomicCollection Sequences => _sequences;

    public List<IMediaFrameModel> Exposures => _exposures;
}
