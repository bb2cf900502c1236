using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using System.Collections.Generic;
using System.Windows;
using Rect = System.Windows.Rect;

namespace Evvovik.MediaDisplay.Model
{
  /// <summary>
  /// Contains all informations of a <see cref="ViewsetDto"/> visualized.
  /// </summary>
  public class ExpandedViewset
  {
    /// <summary>
    /// A readonly member representing the optional viewset's <see cref="Guid"/>.
    /// </summary>
    private readonly Guid _viewsetGuid;

    /// <summary>
    /// A readonly member representing the contexting <see cref="IScanModel"/>.
    /// </summary>
    private readonly IScanModel _scanModel;

    /// <summary>
    /// A readonly member representing the <see cref="Roi"/>.
    /// </summary>
    private readonly Rect _roi;

    /// <summary>
    /// A readonly member representing the <see cref="ViewsetDto"/> property.
    /// </summary>
    private readonly ViewsetDto _viewset;

    /// <summary>
    /// A readonly member representing the <see cref="Media"/>.
    /// </summary>
    private readonly IReadOnlyDictionary<Int32, IMediaSummaryContainer> _media;

    /// <summary>
    /// A readonly member representing the <see cref="MediaConstraints"/>.
    /// </summary>
    private readonly IReadOnlyDictionary<Int32, LayoutConstraint> _mediaConstraints;

    /// <summary>
    /// A readonly member representing the <see cref="Placeholders"/>.
    /// </summary>
    private readonly IReadOnlyDictionary<Int32, IPlaceholderModel> _placeholders;

    /// <summary>
    /// A readonly member representing the <see cref="PlaceholderConstraints"/>.
    /// </summary>
    private readonly IReadOnlyDictionary<Int32, LayoutConstraint> _placeholderConstraints;

    /// <summary>
    /// Gets the optional viewset's <see cref="Guid"/>.
    /// </summary>
    public Guid ViewsetGuid => _viewsetGuid;

    /// <summary>
    /// Gets the contexting <see cref="IScanModel"/>.
    /// </summary>
    public IScanModel ScanModel => _scanModel;

    /// <summary>
    /// Gets the <see cref="Roi"/> to presented.
    /// </summary>
    public Rect Roi => _roi;

    /// <summary>
    /// Gets the <see cref="ViewsetDto"/> describing this <see cref="ExpandedViewset"/>.
    /// </summary>
    public ViewsetDto Viewset => _viewset;

    /// <summary>
    /// Gets the mapping of positions to <see cref="IMediaSummaryContainer"/>.
    /// </summary>
    public IReadOnlyDictionary<Int32, IMediaSummaryContainer> Media => _media;

    /// <summary>
    /// Gets the mapping of positions to <see cref="LayoutConstraint"/> for media constraints.
    /// </summary>
    public IReadOnlyDictionary<Int32, LayoutConstraint> MediaConstraints => _mediaConstraints;

    /// <summary>
    /// Gets the mapping of positions to <see cref="IPlaceholderModel"/>.
    /// </summary>
    public IReadOnlyDictionary<Int32, IPlaceholderModel> Placeholders => _placeholders;

    /// <summary>
    /// Gets the mapping of positions to <see cref="LayoutConstraint"/> for placeholder constraints.
    /// </summary>
    public IReadOnlyDictionary<Int32, LayoutConstraint> PlaceholderConstraints => _placeholderConstraints;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExpandedViewset"/> class.
    /// </summary>
    /// <param name="viewsetGuid">The viewset's <see cref="Guid"/>.</param>
    /// <param name="viewsetDto">The <see cref="ExpandedViewset"/>'s reference layout as <see cref="ViewsetDto"/>.</param>
    /// <param name="scanModel">The context <see cref="IScanModel"/>.</param>
    /// <param name="roi">The initial <see cref="Rect"/> zoom-region-of-interest to set.</param>
    /// <param name="media">The <see cref="IMediaSummaryContainer"/>s to present.</param>
    /// <param name="mediaConstraints">The <see cref="LayoutConstraint"/>s for the <see cref="IMediaSummaryContainer"/>s to present.</param>
    /// <param name="placeholders">The <see cref="IPlaceholderModel"/>s to present.</param>
    /// <param name="placeholderConstraints">The <see cref="LayoutConstraint"/>s for the <see cref="IPlaceholderModel"/>s to present.</param>
    public ExpandedViewset(Guid viewsetGuid, ViewsetDto viewsetDto, IScanModel scanModel, Rect roi, IDictionary<Int32, IMediaSummaryContainer> media, IDictionary<Int32, LayoutConstraint> mediaConstraints, IDictionary<Int32, IPlaceholderModel> placeholders, IDictionary<Int32, LayoutConstraint> placeholderConstraints)
    {
      // An empty viewset Guid is rejected, so the Guid is required even though its documentation
      // calls it optional.
      Assertion.IsTrue(Guid.Empty != viewsetGuid, nameof(viewsetGuid));
      Assertion.NotNull(viewsetDto, () => viewsetDto);
      Assertion.NotNull(scanModel, () => scanModel);
      // Rect.Empty is rejected; a zero-sized rectangle at the origin still passes this check.
      Assertion.IsTrue(Rect.Empty != roi, nameof(roi));
      Assertion.NotNull(media, () => media);
      Assertion.NotNull(mediaConstraints, () => mediaConstraints);
      Assertion.NotNull(placeholders, () => placeholders);
      Assertion.NotNull(placeholderConstraints, () => placeholderConstraints);

      // The viewset DTO and scan model are stored by reference, so changes the caller makes to
      // them remain visible here.
      _viewsetGuid = viewsetGuid;

      _viewset = viewsetDto;
      _scanModel = scanModel;
      _roi = roi;
      // The four dictionaries are copied, so later changes to the caller's dictionaries do not
      // reach this instance. The values themselves are not copied and stay shared with the caller.
      _media = new Dictionary<Int32, IMediaSummaryContainer>(media);
      _mediaConstraints = new Dictionary<Int32, LayoutConstraint>(mediaConstraints);
      _placeholders = new Dictionary<Int32, IPlaceholderModel>(placeholders);
      _placeholderConstraints = new Dictionary<Int32, LayoutConstraint>(placeholderConstraints);
    }
  }
}
