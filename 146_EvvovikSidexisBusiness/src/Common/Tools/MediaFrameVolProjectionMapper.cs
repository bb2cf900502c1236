/*
 * Copies view state between volume frames of five kinds (3D, panorama, slice, thick slice and
 * curved slice) through a type mapper whose maps are all registered in the constructor. Each
 * source and destination type pair gets its own map. Some maps copy width, height and zoom, while
 * others copy less and then refit the destination with FrameAdaptMode.Fit. Values a destination
 * type lacks, such as 3D rotation, bone value shift, mesh opacity, display focus, annotations and
 * filters, are saved in a property store against the destination and read back by later maps. Map
 * runs the type map, then optionally the BCG settings, then shares a transfer function across
 * frames linked by earlier Map calls, and ClearStoredPropertyValues empties all of this saved
 * state.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.TypeMapping;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Business.Common.Tools
{
    /// <summary>
    /// Implements the projection mapping mechanism using <see cref="IMediaFrameVolProjection"><c>IMediaFrameVolProjection </c></see> interface.
    /// </summary>
    public sealed partial class MediaFrameVolProjectionMapper : IMediaFrameVolProjectionMapper
    {
        #region Instance fields

        /// <summary>
        /// Holds every map registered by the constructor and the private Create and Set helpers
        /// below.
        /// </summary>
        private readonly VelnoLin.Tools.TypeMapping.TypeMapper _mapper;

        /// <summary>
        /// Keeps values against a frame under string keys such as "Rotation", "DisplayFocus_" plus
        /// a type name, "Filter_" plus a type name and "Annotations_" plus a frame type text.
        /// </summary>
        private readonly MediaFramePropertyStore _propertyStore;

        private readonly BCGFilterFrameMapper _bcgFilterMapper;

        private readonly ILogger _logger;

        /// <summary>
        /// Transfer function last taken from a 3D source, keyed by the guid that starts a chain in
        /// _mediaFrameGuidHistory.
        /// </summary>
        private Dictionary<Guid, ITransferFunctionModel> _storedTransferFunctionPerFrame;

        /// <summary>
        /// Maps the guid of the frame that started a chain to every frame guid mapped through it,
        /// the starting guid included; a frame's chain is found by searching these lists.
        /// </summary>
        private Dictionary<Guid, List<Guid>> _mediaFrameGuidHistory;

        #endregion Instance fields

        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="MediaFrameVolProjectionMapper"/>
        /// </summary>
        /// <param name="filterLocator">The <see cref="IFilterLocator"/> used for the mapping of <see cref="IFilterHost"/> instances.</param>
        /// <param name="loggerService">A logger service used for logging errors</param>
        public MediaFrameVolProjectionMapper(VelnoLin.Business.MediaManagement.Contracts.Filters.IFilterLocator filterLocator, ILoggerService loggerService)
        {
            _propertyStore = new MediaFramePropertyStore();
            _logger = loggerService.GetLogger(GetType());

            _mapper = new VelnoLin.Tools.TypeMapping.TypeMapper();

            _mapper.DefineMap<Vector3D>()
                .Prop(vector => vector.X)
                .Prop(vector => vector.Y)
                .Prop(vector => vector.Z);

            _mapper.DefineMap<Vector>()
                .Prop(vector => vector.X)
                .Prop(vector => vector.Y);

            // Chain elements are rebuilt around the result of Copy on the filter rather than the
            // source's filter object, keeping the active flag.
            _mapper.DefineMap<IFilterChainElement>().Ctor(filter => new VelnoLin.Business.MediaManagement.Filters.FilterChainElement(filter.Filter.Copy(), filter.IsActive));

            // Common part for frame models: position and padding, then annotations, then filters.
            // Saving runs before loading, so for a same-type pair the values just saved on dest
            // are read straight back.
            _mapper.DefineMap<IMediaFrameModel>()
                .Prop(src => src.X)
                .Prop(src => src.Y)
                .Prop(src => src.Padding)
                .Action(SaveAnnotations)
                .Action(LoadAnnotations)
                .Action((src, dest) =>
                {
                    // Only mappable filters are kept, each converted through the
                    // IFilterChainElement map, and saved on dest under the source's CLR type name.
                    _propertyStore.SaveRemainingProperty(dest, "Filter_" + src.GetType().Name, src.Filters.Where(filter => filter.Filter.IsMappable()).Select(filter => _mapper.Map<IFilterChainElement>(filter)).ToList());
                })
                .Action((src, dest) =>
                {
                    // Read under the destination's CLR type name, so the destination receives
                    // filters that were saved for its own type; a missing entry becomes an empty
                    // sequence.
                    var filters = _propertyStore.GetRemainingProperty<IEnumerable<IFilterChainElement>>(dest, "Filter_" + dest.GetType().Name) ?? Enumerable.Empty<IFilterChainElement>();

                    // An empty saved list leaves the destination's current filters in place
                    // instead of clearing them.
                    if (filters.Any())
                    {
                        dest.ClearFilters();
                        dest.Add(filters);
                    }
                });

            // Registers the per-pair maps between the five volume frame types; each helper adds
            // its own properties and actions.
            CreateMediaFrameVolume3DModelMap();
            CreateMediaFrameVolumePanoramaModelMap();
            CreateMediaFrameVolumeSliceModelMap();
            CreateMediaFrameVolumeThickSliceModelMap();
            CreateMediaFrameVolumeSliceCurvedModelMap();

            _bcgFilterMapper = new BCGFilterFrameMapper(filterLocator);
            // Both transfer function dictionaries start empty, are filled only by Map and are
            // emptied by ClearStoredPropertyValues.
            _storedTransferFunctionPerFrame = new Dictionary<Guid, ITransferFunctionModel>();
            _mediaFrameGuidHistory = new Dictionary<Guid, List<Guid>>();
        }

        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Maps media frame <paramref name="mediaFrameModelSource" /> to <paramref name="mediaFrameModelDest" />.
        /// </summary>
        /// <param name="mediaFrameModelSource">The <paramref name="mediaFrameModelSource" />.</param>
        /// <param name="mediaFrameModelDest">The <paramref name="mediaFrameModelDest" />.</param>
        /// <param name="mapBCGFilters"><c>True</c> if the BCG filter parameters will be copied to the destination frame.</param>
        public void Map(IMediaFrameVolProjection mediaFrameModelSource, IMediaFrameVolProjection mediaFrameModelDest, bool mapBCGFilters = true)
        {
            // Called before the type map, whose actions save and read stored values against the
            // destination.
            _propertyStore.TransferRemainingPropertyKey(mediaFrameModelSource, mediaFrameModelDest);

            // A failed map is only logged, and the BCG settings and transfer function handling
            // below still run, so the destination may end up partly mapped.
            try
            {
                _mapper.Map(mediaFrameModelSource, mediaFrameModelDest);
            }
            catch (Exception)
            {
                _logger.Error("Could not map <" + mediaFrameModelSource.GetType() + "> to <" + mediaFrameModelDest.GetType() + ">");
            }

            // Passing false skips only this step; the transfer function handling still runs.
            if (mapBCGFilters)
            {
                _bcgFilterMapper.MapSettingsForSpecificMediaFrameType(mediaFrameModelSource, mediaFrameModelDest);
            }

            #region Transfer function management

            Guid frameGuid;

            // Finds the chain that already holds the source. For example, after Map(A, B) the
            // history holds A -> [A, B], so Map(B, C) resolves frameGuid to A and appends C to
            // that list.
            if (_mediaFrameGuidHistory.Values.Any((x) => x.Contains(mediaFrameModelSource.Guid)))
            {
                frameGuid = _mediaFrameGuidHistory.Keys.Where((x) => _mediaFrameGuidHistory[x].Contains(mediaFrameModelSource.Guid)).First();
            }
            else
            {
                frameGuid = Guid.Empty;
            }

            // A source found in no chain starts a new one, keyed by its own guid and seeded with
            // it.
            if (frameGuid == Guid.Empty)
            {
                _mediaFrameGuidHistory.Add(mediaFrameModelSource.Guid, new List<Guid>() { mediaFrameModelSource.Guid });
                frameGuid = mediaFrameModelSource.Guid;
            }

            // Only 3D sources update the chain's transfer function, overwriting the earlier one.
            // Other types leave it unchanged, so a 3D -> slice -> 3D sequence gives the first 3D
            // frame's function back to the last frame.
            var tfSrc = mediaFrameModelSource as IMediaFrameVol3DModel;

            if (tfSrc != null)
            {
                if (_storedTransferFunctionPerFrame.ContainsKey(frameGuid))
                {
                    _storedTransferFunctionPerFrame[frameGuid] = tfSrc.TransferFunction;
                }
                else
                {
                    _storedTransferFunctionPerFrame.Add(frameGuid, tfSrc.TransferFunction);
                }
            }

            var tfDest = mediaFrameModelDest as IMediaFrameVol3DModel;

            // The destination receives the stored function only if some 3D frame in its chain has
            // been a source; otherwise it keeps its own.
            if (tfDest != null && _storedTransferFunctionPerFrame.ContainsKey(frameGuid))
            {
                tfDest.TransferFunction = _storedTransferFunctionPerFrame[frameGuid];
            }

            // The destination joins the chain even if it is already listed; duplicates do not
            // change the Contains searches above.
            _mediaFrameGuidHistory[frameGuid].Add(mediaFrameModelDest.Guid);

            #endregion Transfer function management
        }

        /// <inheritdoc/>
        public void ClearStoredPropertyValues()
        {
            // Empties the property store, the BCG settings and both transfer function
            // dictionaries, so frames mapped afterwards start new chains.
            _propertyStore.RemoveAllRemainingProperties();
            _bcgFilterMapper.RemoveSettings();

            _storedTransferFunctionPerFrame.Clear();

            foreach (var guids in _mediaFrameGuidHistory.Values)
            {
                guids.Clear();
            }

            _mediaFrameGuidHistory.Clear();
        }

        #endregion Public methods

        #region Private Methods

        /// <summary>
        /// Saves copies of the source's mappable, user-defined annotations on dest, under a key
        /// built from the source's media frame type text rather than its CLR type name.
        /// </summary>
        private void SaveAnnotations(IMediaFrameModel src, IMediaFrameModel dest)
        {
            var mfType = src.GetMFType();

            _propertyStore.SaveRemainingProperty(dest, "Annotations_" + mfType.ToTextResource(), src.Annotations
                    .Where(annotationModel => annotationModel.IsMappable() && annotationModel.IsUserDefinedAnnotation())
                    .Select(annotationModel => annotationModel.Copy()).ToList());
        }

        /// <summary>
        /// Reads the list saved under the destination's media frame type and adds each annotation
        /// to dest; if nothing was saved, nothing is added.
        /// </summary>
        private void LoadAnnotations(IMediaFrameModel src, IMediaFrameModel dest)
        {
            var _dest = dest;

            var mfType = _dest.GetMFType();

            _propertyStore.GetRemainingProperty<IEnumerable<IAnnotationModel>>(_dest, "Annotations_" + mfType.ToTextResource()).InvokeOnInstanceIfNotNull(annotations =>
                annotations.ForEach(_dest.AddAnnotation));
        }

        /// <summary>
        /// Saves the source's display focus on dest under "DisplayFocus_" plus the source's CLR
        /// type name, so each source type keeps its own entry.
        /// </summary>
        private void SaveDisplayFocus<TSrc>(TSrc src, IMediaFrameVolProjection dest)
            where TSrc : IMediaFrameVolProjection
        {
            _propertyStore.SaveRemainingProperty(dest, "DisplayFocus_" + src.GetType().Name, src.DisplayFocus);
        }

        /// <summary>
        /// Curved slice maps: toward a panorama the view is refit, and toward the slice types
        /// width, height and zoom are kept. Toward a plain slice the focus is saved and then
        /// SetDisplayFocus runs on dest; toward a thick slice it is only saved.
        /// </summary>
        private void CreateMediaFrameVolumeSliceCurvedModelMap()
        {
            SetMappingToMediaFrameVol3D<MediaFrameVolSliceCurvedModel>();

            SetMappingWithViewReset<MediaFrameVolSliceCurvedModel, MediaFrameVolPanoramaModel>();

            SetMappingWithViewRetainment<MediaFrameVolSliceCurvedModel, MediaFrameVolSliceCurvedModel>();

            SetMappingWithViewRetainment<MediaFrameVolSliceCurvedModel, MediaFrameVolSliceModel>().Action(SaveDisplayFocus)
                .Action((src, dest) =>
                {
                    SetDisplayFocus(dest);
                });

            SetMappingWithViewRetainment<MediaFrameVolSliceCurvedModel, MediaFrameVolThickSliceModel>().Action(SaveDisplayFocus);
        }

        /// <summary>
        /// Thick slice maps: toward a panorama the view is refit, toward the three slice types
        /// width, height and zoom are kept, and the plain and curved slice targets also get
        /// SetDisplayFocus.
        /// </summary>
        private void CreateMediaFrameVolumeThickSliceModelMap()
        {
            SetMappingToMediaFrameVol3D<MediaFrameVolThickSliceModel>();

            SetMappingWithViewReset<MediaFrameVolThickSliceModel, MediaFrameVolPanoramaModel>();

            SetMappingWithViewRetainment<MediaFrameVolThickSliceModel, MediaFrameVolThickSliceModel>();

            SetMappingWithViewRetainment<MediaFrameVolThickSliceModel, MediaFrameVolSliceModel>()
                .Action((src, dest) =>
                {
                    SetDisplayFocus(dest);
                });

            SetMappingWithViewRetainment<MediaFrameVolThickSliceModel, MediaFrameVolSliceCurvedModel>()
                .Action((src, dest) =>
                {
                    SetDisplayFocus(dest);
                });
        }

        /// <summary>
        /// Slice maps save the slice's display focus for every target type except slice to slice,
        /// which copies only width, height and zoom.
        /// </summary>
        private void CreateMediaFrameVolumeSliceModelMap()
        {
            SetMappingToMediaFrameVol3D<MediaFrameVolSliceModel>().Action(SaveDisplayFocus);

            SetMappingWithViewReset<MediaFrameVolSliceModel, MediaFrameVolPanoramaModel>().Action(SaveDisplayFocus);

            SetMappingWithViewReset<MediaFrameVolSliceModel, MediaFrameVolThickSliceModel>().Action(SaveDisplayFocus);

            SetMappingWithViewRetainment<MediaFrameVolSliceModel, MediaFrameVolSliceCurvedModel>().Action(SaveDisplayFocus)
                .Action((src, dest) =>
                {
                    SetDisplayFocus(dest);
                });

            SetSliceToSliceMappingWithViewRetainment<MediaFrameVolSliceModel, MediaFrameVolSliceModel>();
        }

        /// <summary>
        /// Panorama maps refit the view for every target type; only the plain and curved slice
        /// targets also get SetDisplayFocus.
        /// </summary>
        private void CreateMediaFrameVolumePanoramaModelMap()
        {
            SetMappingToMediaFrameVol3D<MediaFrameVolPanoramaModel>();

            SetMappingWithViewReset<MediaFrameVolPanoramaModel, MediaFrameVolThickSliceModel>();

            SetMappingWithViewReset<MediaFrameVolPanoramaModel, MediaFrameVolPanoramaModel>();

            SetMappingWithViewReset<MediaFrameVolPanoramaModel, MediaFrameVolSliceModel>()
                .Action((src, dest) =>
                {
                    SetDisplayFocus(dest);
                });

            SetMappingWithViewReset<MediaFrameVolPanoramaModel, MediaFrameVolSliceCurvedModel>()
                .Action((src, dest) =>
                {
                    SetDisplayFocus(dest);
                });
        }

        /// <summary>
        /// Maps leaving the 3D frame save its rotation, bone value shift and mesh opacity on the
        /// destination, while 3D to 3D copies the full view, including panning and the transfer
        /// function, directly.
        /// </summary>
        private void CreateMediaFrameVolume3DModelMap()
        {
            SetMappingFromMediaFrame3D<MediaFrameVolSliceModel>()
                .Action((src, dest) =>
                {
                    SetDisplayFocus(dest);
                });

            SetMappingFromMediaFrame3D<MediaFrameVolSliceCurvedModel>()
                .Action((src, dest) =>
                {
                    SetDisplayFocus(dest);
                });

            SetMappingFromMediaFrame3D<MediaFrameVolThickSliceModel>();

            SetMappingFromMediaFrame3D<MediaFrameVolPanoramaModel>();

            _mapper.DefineMap<MediaFrameVol3DModel, MediaFrameVol3DModel>()
                .Prop(mediaFrame => mediaFrame.Rotation)
                .Prop(mediaFrame => mediaFrame.Panning)
                .Prop(mediaFrame => mediaFrame.Width)
                .Prop(mediaFrame => mediaFrame.Height)
                .Prop(mediaFrame => mediaFrame.Zoom)
                .Prop(mediaFrame => mediaFrame.BoneValueShift)
                .Prop(mediaFrame => mediaFrame.TransferFunction);
        }

        /// <summary>
        /// Copies only the height and then refits the destination, so the source's width and zoom
        /// are not carried over.
        /// </summary>
        private ClassMap<TSrc, TDest> SetMappingWithViewReset<TSrc, TDest>()
            where TSrc : class, IMediaFrameVolProjection
            where TDest : class, IMediaFrameVolProjection
        {
            return _mapper.DefineMap<TSrc, TDest>()
                .Prop(mediaFrame => mediaFrame.Height)
                .Action((src, dest) =>
                {
                    dest.Adapt(FrameAdaptMode.Fit);
                });
        }

        /// <summary>
        /// Copies width, height and zoom and nothing else; the map is returned so callers can
        /// append actions.
        /// </summary>
        private ClassMap<TSrc, TDest> SetMappingWithViewRetainment<TSrc, TDest>()
            where TSrc : class, IMediaFrameVolProjection
            where TDest : class, IMediaFrameVolProjection
        {
            return _mapper.DefineMap<TSrc, TDest>()
                .Prop(mediaFrameSrc => mediaFrameSrc.Width)
                .Prop(mediaFrameSrc => mediaFrameSrc.Height)
                .Prop(mediaFrameSrc => mediaFrameSrc.Zoom);
        }

        /// <summary>
        /// Copies the same properties as SetMappingWithViewRetainment but accepts only slice models
        /// and returns nothing, so no actions can be chained onto it.
        /// </summary>
        private void SetSliceToSliceMappingWithViewRetainment<TSrc, TDest>()
            where TSrc : class, IMediaFrameVolSliceModel
            where TDest : class, IMediaFrameVolSliceModel
        {
            _mapper.DefineMap<TSrc, TDest>()
                .Prop(mediaFrameSrc => mediaFrameSrc.Width)
                .Prop(mediaFrameSrc => mediaFrameSrc.Height)
                .Prop(mediaFrameSrc => mediaFrameSrc.Zoom);
        }

        /// <summary>
        /// Width and height are copied, then the rotation, bone value shift and mesh opacity saved
        /// for dest by SetMappingFromMediaFrame3D are read back, and the view is refit last.
        /// </summary>
        private ClassMap<TSrc, MediaFrameVol3DModel> SetMappingToMediaFrameVol3D<TSrc>()
            where TSrc : class, IMediaFrameVolProjection
        {
            return _mapper.DefineMap<TSrc, MediaFrameVol3DModel>()
                .Prop(mediaFrameSrc => mediaFrameSrc.Width)
                .Prop(mediaFrameSrc => mediaFrameSrc.Height)
                .Action((src, dest) =>
                {
                    dest.Rotation = _propertyStore.GetRemainingProperty<VelnoLin.Tools.Extensions.Rotation>(dest, "Rotation");
                })
                .Action((src, dest) =>
                {
                    dest.BoneValueShift = _propertyStore.GetRemainingProperty<double>(dest, "BoneValueShift");
                })
                .Action((src, dest) =>
                {
                    dest.MeshOpacity = _propertyStore.GetRemainingProperty<double>(dest, "MeshOpacity");
                })
                .Action((src, dest) =>
                {
                    dest.Adapt(FrameAdaptMode.Fit);
                });
        }

        /// <summary>
        /// Saves rotation, bone value shift and mesh opacity on dest, which a projection frame does
        /// not carry, so a later map back to a 3D frame can read them; width and height are copied
        /// and the view is refit.
        /// </summary>
        private ClassMap<MediaFrameVol3DModel, TDest> SetMappingFromMediaFrame3D<TDest>()
            where TDest : class, IMediaFrameVolProjection
        {
            return _mapper.DefineMap<MediaFrameVol3DModel, TDest>()
                .Prop(src => src.Width)
                .Prop(src => src.Height)
                .Action((src, dest) =>
                {
                    _propertyStore.SaveRemainingProperty(dest, "Rotation", src.Rotation);
                })
                .Action((src, dest) =>
                {
                    _propertyStore.SaveRemainingProperty(dest, "BoneValueShift", src.BoneValueShift);
                })
                .Action((src, dest) =>
                {
                    _propertyStore.SaveRemainingProperty(dest, "MeshOpacity", src.MeshOpacity);
                })
                .Action((src, dest) =>
                {
                    dest.Adapt(FrameAdaptMode.Fit);
                });
        }

        #endregion Private Methods
    }
}
