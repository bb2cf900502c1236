/*
 * Builds and restores a multi-planar layout made of one perspective 3D frame and three slice
 * frames (axial, coronal and sagittal) over a single volume, and exposes them as one set. Create
 * asks the inherited frame factory for the four frames, adds focus point annotations to each slice
 * and one rectangle per slice to the 3D frame, then pads every frame. CanCreate and
 * CalcCreateMemCost ask the factory about the same four frame kinds, in the same order. Restore
 * picks the four frames out of stored frame models instead. In both cases the four properties are
 * the shared state that CollectMediaFrames turns into the returned list.
 */
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Memory;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;
using System.Collections.Generic;
using System.Linq;
using MFTypes = Evvovik.Sidexis.Business.Common.Contracts.MediaFrame.MFTypes;

using RestoredFrames = Evvovik.Business.Imaging3D.RestoredFrames;

namespace Evvovik.Imaging3D.LayoutProviders;

/// <summary>
/// A <see cref="LayoutProviderBase"/> for <see cref="IMprLayout"/>s
/// </summary>
internal sealed class MprLayoutProvider : LayoutProviderBase,
                                          IImaging3DLayoutProvider<IMprLayout>,
                                          IMprLayout
{
    /// <summary>
    /// perspective 3D volume
    /// </summary>
    private IMediaFrameVol3DModel perspektive3DVolume;

    /// <summary>
    /// Axial slice volume
    /// </summary>
    private IMediaFrameVolSliceProjection axialSliceVolume;

    /// <summary>
    /// Coronal slice volume
    /// </summary>
    private IMediaFrameVolSliceProjection coronalSliceVolume;

    /// <summary>
    /// Sagittal slice volume
    /// </summary>
    private IMediaFrameVolSliceProjection sagittalSliceVolume;

    public MprLayoutProvider( ISidexisMediaFrameFactory frameFactory, ILoggerService loggerService, IOwsCategorizedConfiguration configuration )
        : base( frameFactory, loggerService, configuration )
    {
    }

    /// <summary>
    /// Operation mode for this <see cref="IImaging3DLayout"/>
    /// </summary>
    public Imaging3DLayoutModus Modus => Imaging3DLayoutModus.Mpr;

    /// <summary>
    /// All mediaframes
    /// </summary>
    public IEnumerable<IMediaFrameVolProjection> MediaFrames => CollectMediaFrames();

    /// <summary>
    /// perspective 3D volume
    /// </summary>
    public IMediaFrameVol3DModel Perspective3DVolume { get => perspektive3DVolume; private set => perspektive3DVolume = value; }

    /// <summary>
    /// Axial slice volume
    /// </summary>
    public IMediaFrameVolSliceProjection AxialSliceVolume { get => axialSliceVolume; private set => axialSliceVolume = value; }

    /// <summary>
    /// Coronal slice volume
    /// </summary>
    public IMediaFrameVolSliceProjection CoronalSliceVolume { get => coronalSliceVolume; private set => coronalSliceVolume = value; }

    /// <summary>
    /// Sagittal slice volume
    /// </summary>
    public IMediaFrameVolSliceProjection SagittalSliceVolume { get => sagittalSliceVolume; private set => sagittalSliceVolume = value; }

    /// <summary>
    /// Return specific <see cref="IImaging3DLayout"/> if available
    /// </summary>
    public IMprLayout Layout => this;

    /// <inheritdoc/>
    public IEnumerable<IMediaFrameVolProjection> Create( IVolumeModel volume )
    {
        // If any factory or annotation call throws an OwsBaseException, all four properties are
        // reset before the exception is rethrown, so no partly built layout stays visible.
        // Exceptions of other types are not caught and leave whatever was assigned so far.
        try
        {
            Perspective3DVolume = FrameFactory.CreatePerspective3DFrame( volume );
            // The slice frames must exist before the rectangle annotations below, because each
            // rectangle is built from its slice frame.
            AxialSliceVolume = FrameFactory.CreatePlanarFrame( volume, MFTypes.PlanarSliceAxial );
            CoronalSliceVolume = FrameFactory.CreatePlanarFrame( volume, MFTypes.PlanarSliceCoronal );
            SagittalSliceVolume = FrameFactory.CreatePlanarFrame( volume, MFTypes.PlanarSliceSagittal );

            // The back line is one unit thicker than the configured line, for example a configured
            // 2 gives 3.
            double configuredFocuspointlinethickness = GetConfiguredFocusPointLineThickness();
            double additionalFocuspointlinethickness = 1;
            double configuredFocuspointlinethicknessback = configuredFocuspointlinethickness + additionalFocuspointlinethickness;

            // The three focus point models share their thickness and numeric arguments; only the
            // sagittal one passes true for its first two flags.
            TryAddAnnotation( AxialSliceVolume, new FocusPointAnnotationModel( false, false, false, configuredFocuspointlinethickness, configuredFocuspointlinethicknessback, 10, 40, false ) );
            TryAddAnnotation( CoronalSliceVolume, new FocusPointAnnotationModel( false, false, false, configuredFocuspointlinethickness, configuredFocuspointlinethicknessback, 10, 40, false ) );
            TryAddAnnotation( SagittalSliceVolume, new FocusPointAnnotationModel( true, true, false, configuredFocuspointlinethickness, configuredFocuspointlinethicknessback, 10, 40, false ) );

            // The 3D frame gets one rectangle per slice, added in the order axial, sagittal,
            // coronal.
            TryAddAnnotation( Perspective3DVolume, CreateRectangleAnnotationModel( AxialSliceVolume, RectangleAnnotationAppearance.__DoNotUse_CorrespondingToProjection ) );
            TryAddAnnotation( Perspective3DVolume, CreateRectangleAnnotationModel( SagittalSliceVolume, RectangleAnnotationAppearance.__DoNotUse_CorrespondingToProjection ) );
            TryAddAnnotation( Perspective3DVolume, CreateRectangleAnnotationModel( CoronalSliceVolume, RectangleAnnotationAppearance.__DoNotUse_CorrespondingToProjection ) );

            // CollectMediaFrames returns a new list, so this sets the padding of 5 on the frames
            // themselves, the 3D frame included.
            CollectMediaFrames().ForEach( mf => mf.Padding = 5 );
        }
        catch( OwsBaseException )
        {
            Perspective3DVolume = default;
            AxialSliceVolume = default;
            CoronalSliceVolume = default;
            SagittalSliceVolume = default;
            throw;
        }

        // Returns a fresh list of the four frames in the fixed order 3D, axial, coronal, sagittal.
        return CollectMediaFrames();
    }

    /// <inheritdoc/>
    public IEnumerable<IMediaFrameVolProjection> Create( IVolumeModel volume, IMediaFrameVolProjection existingMediaFrameToIntegrate )
    {
        // The frame passed for integration is ignored, and a complete new set of four frames is
        // created.
        return Create( volume );
    }

    /// <summary>
    /// True only when the factory can create all four frames; the checks stop at the first one that
    /// fails.
    /// </summary>
    public bool CanCreate( IVolumeContainer volumeContainer ) => FrameFactory.CanCreatePerspective3DFrame( volumeContainer )
                                                         && FrameFactory.CanCreatePlanarFrame( volumeContainer, MFTypes.PlanarSliceAxial )
                                                         && FrameFactory.CanCreatePlanarFrame( volumeContainer, MFTypes.PlanarSliceCoronal )
                                                         && FrameFactory.CanCreatePlanarFrame( volumeContainer, MFTypes.PlanarSliceSagittal );

    /// <summary>
    /// Joins the factory's memory cost tokens in the same order in which Create builds the frames.
    /// </summary>
    public IEnumerable<MemCostToken> CalcCreateMemCost( IVolumeModel volume )
    {
        return FrameFactory.CalcMemCostCreatePerspective3DFrame( volume )
           .Concat( FrameFactory.CalcMemCostCreatePlanarFrame( volume, MFTypes.PlanarSliceAxial ) )
           .Concat( FrameFactory.CalcMemCostCreatePlanarFrame( volume, MFTypes.PlanarSliceCoronal ) )
           .Concat( FrameFactory.CalcMemCostCreatePlanarFrame( volume, MFTypes.PlanarSliceSagittal ) );
    }


    /// <summary>
    /// Takes over the four frames restored from a session. Their focus point lines get the
    /// configured thickness when the configuration changed since they were stored.
    /// </summary>
    public void Restore( IEnumerable<IMediaFrameModel> mediaFrameModels )
    {
        // A null input is treated as an empty list. Copying to a list lets each Find below
        // enumerate the same items again.
        var frames = mediaFrameModels?.ToList() ?? new List<IMediaFrameModel>();
        Perspective3DVolume = RestoredFrames.Find<IMediaFrameVol3DModel>( frames );
        // The three slice frames share one interface, so the frame type predicate is what tells
        // them apart.
        AxialSliceVolume = RestoredFrames.Find<IMediaFrameVolSliceProjection>( frames, type => type is MFTypePlanarSliceAxial );
        CoronalSliceVolume = RestoredFrames.Find<IMediaFrameVolSliceProjection>( frames, type => type is MFTypePlanarSliceCoronal );
        SagittalSliceVolume = RestoredFrames.Find<IMediaFrameVolSliceProjection>( frames, type => type is MFTypePlanarSliceSagittal );

        // The null checks come first, so the update check never receives a null frame. Only the
        // axial frame is tested, and its result is applied to all three slices.
        if ( AxialSliceVolume != null && CoronalSliceVolume != null && SagittalSliceVolume != null
             && FocusPointLineThicknessUpdateNecessary( AxialSliceVolume ) )
        {
            // Only the slice annotations are updated; the rectangle annotations on the 3D frame
            // are left unchanged.
            UpdateAnnotationsOnLineThicknessChanged();
        }
    }

    /// <summary>
    /// Dereferences all three slice frames, so it needs every one of them to be non-null; Restore
    /// checks this before calling it.
    /// </summary>
    private void UpdateAnnotationsOnLineThicknessChanged()
    {
        UpdateFocuspointLineThicknessForAnnotations( AxialSliceVolume.Annotations );
        UpdateFocuspointLineThicknessForAnnotations( CoronalSliceVolume.Annotations );
        UpdateFocuspointLineThicknessForAnnotations( SagittalSliceVolume.Annotations );
    }

    /// <summary>
    /// returns all <see cref="MediaFrames"/> as list
    /// </summary>
    private IEnumerable<IMediaFrameVolProjection> CollectMediaFrames()
        => new List<IMediaFrameVolProjection>
        {
            Perspective3DVolume,
            AxialSliceVolume,
            CoronalSliceVolume,
            SagittalSliceVolume
        };    
}
