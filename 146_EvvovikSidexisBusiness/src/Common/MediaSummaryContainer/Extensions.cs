/*
 * Resolves one volume from a set of media models or media summary containers, where each
 * projection counts as its parent volume. TryGetSingleVolumeFromMedia rejects anything other than
 * volumes and raster images. It then maps the raster images that are not under a surface to their
 * parent volume and reconciles that volume with any explicit one into a VolumeFetchResult.
 * ContainsSingleSuitableVolumeContainer applies the same reconciliation to containers through
 * GetVolumeContainers and GetDistinctVolumesbyTheirProjectionChildren, then defers to an optional
 * caller predicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace Evvovik.Sidexis.Business.Common.MediaSummaryContainer;

public static class Extensions
{
    public static VolumeFetchResult TryGetSingleVolumeFromMedia(this IEnumerable<IMediaBaseModel> media)
    {
        // The input is materialized once so that the several OfType passes below do not enumerate
        // a lazy source repeatedly.
        var materializedMedia = media.ToList();

        // Precondition: No media models other than IVolumeModel and IRasterImageModel (e.g. no IThreeMFModel allowed)
        if (!materializedMedia.All(mediaBaseModel => mediaBaseModel is IVolumeModel || mediaBaseModel is IRasterImageModel))
        {
            return VolumeFetchResult.Error("In the given set of media, only volumes or raster images are allowed.");
        }

        // Precondition: No more than 1 one IVolumeModel exists
        if (materializedMedia.OfType<IVolumeModel>().Count() > 1)
        {
            return VolumeFetchResult.Error("In the given set of media, a maximum of 1 volume is allowed.");
        }
        
        // SingleOrDefault cannot throw here because more than one volume has already returned an
        // error; it yields null when no volume is present.
        var existingVolumeModel = materializedMedia.OfType<IVolumeModel>().SingleOrDefault();

        // Precondition: Every IRasterImageModel needs to be a projection
        IVolumeModel? fetchedVolumeFromMedia = null;

        // Raster images whose parent is a surface model are dropped first, so they are neither
        // required to be projections nor compared with the volume.
        var rasterImageModels = materializedMedia.OfType<IRasterImageModel>().FilterFacescanProjections().ToList();

        if (rasterImageModels.Count > 0)
        {
            // The as cast gives null for any raster image whose parent is not a volume, and the
            // next check reports that as a non-projection.
            var volumes = rasterImageModels.Select(rasterImageModel => rasterImageModel.ParentNode as IVolumeModel).ToList();

            if (volumes.Any(volumeModel => volumeModel is null))
            {
                return VolumeFetchResult.Error("In the given set of media, there is at least 1 raster image that is not a projection.");
            }

            // Distinct uses the models' default equality, so two projections of volume V give [V,
            // V], which reduces to [V] and passes.
            var distinctVolumes = volumes.Distinct().ToList();

            if (distinctVolumes.Count > 1)
            {
                return VolumeFetchResult.Error("In the given set of media, not all projections belong to the same volume.");
            }

            // This list holds exactly one non-null entry, because there was at least one raster
            // image, none had a null parent and more than one distinct volume returned earlier.
            fetchedVolumeFromMedia = distinctVolumes.Single();
        }

        // Precondition: No differing IVolumeModel must exist between existing volume and implicetly fetch volume (e.g. 3mf, projection etc.)
        if (existingVolumeModel != null)
        {
            // For example, volume A with a projection of B fails, while volume A alone or with
            // projections of A succeeds with A.
            if (fetchedVolumeFromMedia != null && existingVolumeModel != fetchedVolumeFromMedia)
            {
                return VolumeFetchResult.Error("In the given set of media, there are projections and a volume, but some or all projections are related to another volume.");
            }

            return VolumeFetchResult.Success(existingVolumeModel);
        }

        // This is reached for empty input or when only surface-parented raster images were given.
        if (fetchedVolumeFromMedia == null)
        {
            return VolumeFetchResult.Error("In the given set of media, there no volume or projections were found.");
        }

        return VolumeFetchResult.Success(fetchedVolumeFromMedia);
    }

    /// <summary>
    /// Instances come only from Success or Error, so a success carries FoundVolume with a null
    /// ErrorMessage and an error carries the reverse.
    /// </summary>
    public class VolumeFetchResult
    {
        private VolumeFetchResult() { }

        public bool Succeeded { get; private set; }
        public IVolumeModel? FoundVolume { get; private set; }
        public string? ErrorMessage { get; private set; }

        internal static VolumeFetchResult Success(IVolumeModel foundFolume) => new() { FoundVolume = foundFolume, Succeeded = true };
        internal static VolumeFetchResult Error(string errorMessage) => new() { ErrorMessage = errorMessage, Succeeded = false };
    }
    
    /// <summary>
    /// Extension method to determine whether the provided container list contains single suitable container for a volume
    /// </summary>
    /// <param name="mediaSummaryContainers">IMediaSummaryContainer enumerable to perform check on. </param>
    /// <param name="additionalCheckForSuitability">Optional,
    /// provide an additional function to perform a more specific check on suitability for a volume container.
    /// The function needs to take an IVolumeContainer as a parameter and return a bool</param>
    public static bool ContainsSingleSuitableVolumeContainer(this IEnumerable<IMediaSummaryContainer> mediaSummaryContainers, Func<IVolumeContainer, bool>? additionalCheckForSuitability = null)
    {
        var containerList = mediaSummaryContainers.ToList();
        
        // An empty list passes this check but returns false later, because no volume is found.
        if (NotExclusivelySupportedContainers(containerList))
        {
            return false;
        }

        var respectedVolumeContainers = containerList.GetVolumeContainers();
        
        // Projections under a volume-with-surface container are skipped, and the rest are reduced
        // to their distinct parent volume containers.
        var respectedVolumeContainersbyProjections = containerList.GetDistinctVolumesbyTheirProjectionChildren();
        
        var actualVolumeContainer = respectedVolumeContainers.FirstOrDefault();
        
        var respectedVolumeContainerBasedOnProjections = respectedVolumeContainersbyProjections.FirstOrDefault();
        
        // These count checks run after the FirstOrDefault calls, so a null from those calls means
        // none exist rather than too many.
        if (respectedVolumeContainers.Count > 1)
        {
            return false;
        }
        
        if(respectedVolumeContainersbyProjections.Count > 1)
        {
            return false;
        }
        
        // For example, volume X with projections of X gives X, volume X with projections of Y
        // gives null and so false, and no volume with projections of Y gives Y.
        IVolumeContainer? availableVolumeContainer = null;
        
        if (actualVolumeContainer != null)
        {
            if (respectedVolumeContainerBasedOnProjections == null)
            {
                availableVolumeContainer = actualVolumeContainer;
            }
            else if(actualVolumeContainer == respectedVolumeContainerBasedOnProjections)
            {
                availableVolumeContainer = actualVolumeContainer;
            }
        }
        else if(respectedVolumeContainerBasedOnProjections != null)
        {
            availableVolumeContainer = respectedVolumeContainerBasedOnProjections;
        }

        if (availableVolumeContainer == null)
        {
            return false;
        }
        
        //If a special check is needed, return the result of func call, else return true
        return additionalCheckForSuitability == null || additionalCheckForSuitability(availableVolumeContainer);
    }
    
    public static List<IVolumeContainer> GetDistinctVolumesbyTheirProjectionChildren(this List<IMediaSummaryContainer> containerList)
    {
        // The cast assumes that each remaining ParentLink is a volume container.
        return containerList.OfType<IProjectionContainer>()
            .Where(projectionContainer => projectionContainer.ParentLink is not IVolumeWithSurfaceContainer)
            .Select(projectionContainer => (IVolumeContainer)projectionContainer.ParentLink!)
            .Distinct()
            .ToList();
    }

    public static List<IVolumeContainer> GetVolumeContainers(this List<IMediaSummaryContainer> containerList)
    {
        return containerList.OfType<IVolumeContainer>().ToList();
    }
    
    private static bool NotExclusivelySupportedContainers(List<IMediaSummaryContainer> containers)
    {
        // The pattern combinator accepts a container that is either a volume or a projection.
        return !containers.All(mediaSummaryContainer => mediaSummaryContainer is IVolumeContainer or IProjectionContainer);
    }

    private static IEnumerable<IRasterImageModel> FilterFacescanProjections(this IEnumerable<IRasterImageModel> media)
    {
        // ToList evaluates the filter eagerly, before the caller applies its own ToList.
        return media.Where(rasterImageModel => rasterImageModel.ParentNode is not ISurfaceModel).ToList();
    }
}
