/*
 * Arranges media frames on a light desk of the given size in horizontal zones stacked from top to
 * bottom. Layout first calls ClassifyFrames, which sorts each frame into a category and counts how
 * many zones the categories need. Each non-empty category then takes the next zone in a fixed
 * order: frames with layout constraints, OPGs, Ceph, x-rays, TSA, photos, bitewings, sequences,
 * volumes and exposures. Three running values are shared by every step, ArrangeAnatomicGroups
 * included through ref parameters: the next zone's Y position, the remaining height and the
 * remaining zone count. LayoutItemsRow sizes one row of frames and places them left to right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;

namespace Evvovik.MediaDisplay.MediaTemplate
{
    /// <summary>
    /// Lays frames out in zones. Frames whose id matches a LayoutConstraint keep their relative
    /// geometry, and all other frames are sized into rows by media category.
    /// </summary>
    public class ZoneLayoutTemplate : ILightDeskLayoutTemplate
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Only used where the Xray case of ArrangeAnatomicGroups reads it. Photos receive it too,
        /// but there it has no effect, and bitewings always get false.
        /// </summary>
        private readonly bool _optimizeFreeSpace;

        public ZoneLayoutTemplate(ILoggerService loggerService, bool optimizeFreeSpace)
        {
            _logger = loggerService.GetLogger(GetType());
            _optimizeFreeSpace = optimizeFreeSpace;

        }

        public bool OptimizeFreeSpace
        {
            get { return _optimizeFreeSpace; }
        }

        /// <summary>
        /// With no placeholders or constraints, every frame is classified by its media type alone.
        /// </summary>
        public void Layout(IEnumerable<IMediaFrameModel> list, Size size)
        {
            Layout(list, Enumerable.Empty<IPlaceholderModel>(), Enumerable.Empty<LayoutConstraint>(), size);
        }

        public void Layout(
            IEnumerable<IMediaFrameModel> list,
            IEnumerable<IPlaceholderModel> placeholders,
            IEnumerable<LayoutConstraint> constraints,
            Size size)
        {
            _logger.Debug($"Start to apply zone layout for size {size.ToString()}");

            var mediaCollection = new MediaCollection();

            // The frame list is materialized once because it is enumerated several times below, by
            // ClassifyFrames, Count and Except.
            var mfms = list.ToList();

            // Reuses the sequence if it is already a list, so lookups inside the classify and
            // layout loops do not enumerate it again.
            var layoutConstraints = constraints as IList<LayoutConstraint> ?? constraints.ToList();

            var placeholderConstraints = placeholders as IList<IPlaceholderModel> ?? placeholders.ToList();

            // Fills mediaCollection as a side effect. Every frame lands in exactly one category,
            // because the switch has a default branch.
            int zonesToArrange = ClassifyFrames(mfms, placeholderConstraints, layoutConstraints, mediaCollection);

            this._logger.Debug("Zone count: " + zonesToArrange);


            // Every frame adds at least one zone, and x-rays add at least one even without rows,
            // so zero zones means the frame list was empty.
            if (zonesToArrange == 0)
            {
                Assertion.IsTrue(mfms.Count == 0, "Each frame is expected to be assigned to a zone");
                return;
            }

            // Taken before any layout and excluding constrained frames, so it holds the frames
            // that came in with zero width or height. These are checked again after layout.
            var framesWithEmptyHeightOrWidth =
                new HashSet<IMediaFrameModel>(mfms.Except(mediaCollection.FramesWithLayoutConstraints).Where(frame => frame.Width.AlmostEqual(0) || frame.Height.AlmostEqual(0)));

            #region Sort MediaFrameModels by time 
            this._logger.Debug("Items sorted by time");
            // Each of these categories is sorted by time so its row runs in time order. X-rays,
            // photos and bitewings are grouped by time inside ArrangeAnatomicGroups instead.
            mediaCollection.Opgs.Sort(new MediaBaseTimeComparer());
            mediaCollection.Ceph.Sort(new MediaBaseTimeComparer());
            mediaCollection.Tsa.Sort(new MediaBaseTimeComparer());
            mediaCollection.Exposures.Sort(new MediaBaseTimeComparer());
            mediaCollection.Volumes.Sort(new MediaBaseTimeComparer());
            #endregion

            // These three values carry state from zone to zone. Each block below takes its zone
            // height from them and then advances them.
            double zoneStartYPosition = 0;
            double remainingScreenHeight = size.Height;
            int remainingZoneCount = zonesToArrange;
            #region Arrange media frames with layout constraints
            if (mediaCollection.FramesWithLayoutConstraints.Any())
            {
                // The zone gets at least an even share of the screen height. It gets more if a
                // portrait constrained frame needs extra height at minimum width, for example a
                // frame 200 wide and 400 tall needs twice MinMediaFrameWidth.
                var zoneHeight = Math.Max(size.Height / zonesToArrange, FindCorrectZoneHeight(mediaCollection.FramesWithLayoutConstraints));

                // Only the height in the returned tuple is used, to move the next zone down.
                var resultHeight = LayoutFramesWithConstraints(mediaCollection.FramesWithLayoutConstraints,
                    mediaCollection.PlaceholdersWithLayoutConstraints, layoutConstraints, zoneStartYPosition, zoneHeight,
                    size.Width).Item2;

                zoneStartYPosition += resultHeight;
                remainingScreenHeight -= resultHeight;
                remainingZoneCount--;
            }
            #endregion

            #region Arrange OPGs on top zone
            if (mediaCollection.Opgs.Any())
            {
                // Calculate the height for the next zone ...
                var availableZoneHeight = Math.Floor(remainingScreenHeight / remainingZoneCount);

                // The returned height is at least availableZoneHeight, and more if a portrait
                // frame needs it. For example, 900 remaining over 3 zones gives 300, but a zone
                // that returns 350 leaves only 550 for the last two.
                var heightOfFilledZone = LayoutItemsRow(mediaCollection.Opgs, zoneStartYPosition, availableZoneHeight, size.Width);


                zoneStartYPosition += heightOfFilledZone;
                // Runs after LayoutItemsRow so the final widths are known when the row is
                // centered.
                SetHorizontalAlignmentCenter(mediaCollection.Opgs, size.Width);
                remainingScreenHeight -= heightOfFilledZone;
                remainingZoneCount--;
            }
            #endregion

            #region Arrange Ceph studies on the second zone
            if (mediaCollection.Ceph.Any())
            {
                // Calculate the height for the next zone ...
                var availableZoneHeight = Math.Floor(remainingScreenHeight / remainingZoneCount);
                var heightOfFilledZone = LayoutItemsRow(mediaCollection.Ceph, zoneStartYPosition, availableZoneHeight, size.Width);
                zoneStartYPosition += heightOfFilledZone;
                remainingScreenHeight -= heightOfFilledZone;
                remainingZoneCount--;
            }
            #endregion

            #region Arrange Xray studies on the third zone
            // May take several zones, one for each filled upper and lower row in each time group,
            // matching how ClassifyFrames counted them.
            if (mediaCollection.Xrays.Count > 0)
                ArrangeAnatomicGroups(mediaCollection.Xrays,ref zoneStartYPosition, ref remainingScreenHeight, ref remainingZoneCount, size.Width, AnatomicLayout.Xray, OptimizeFreeSpace);
            #endregion

            #region Arrange Tsa containing items on the subsequent zone
            if (mediaCollection.Tsa.Any())
            {
                // Calculate the height for the next zone ...
                var availableZoneHeight = Math.Floor(remainingScreenHeight / remainingZoneCount);
                var heightOfFilledZone = LayoutItemsRow(mediaCollection.Tsa, zoneStartYPosition, availableZoneHeight, size.Width);
                zoneStartYPosition += heightOfFilledZone;
                remainingScreenHeight -= heightOfFilledZone;
                remainingZoneCount--;
            }
            #endregion

            #region Arrange photos on the subsequent zone
            if (mediaCollection.Photos.Count > 0)
                ArrangeAnatomicGroups(mediaCollection.Photos, ref zoneStartYPosition, ref remainingScreenHeight, ref remainingZoneCount, size.Width, AnatomicLayout.PhotoStatus, OptimizeFreeSpace);
            #endregion

            #region Arrange Bitewing studies on the subsequent zone
            // Space optimization only applies in the Xray case, so bitewings pass false.
            if (mediaCollection.BiteWings.Count > 0)
                ArrangeAnatomicGroups(mediaCollection.BiteWings, ref zoneStartYPosition, ref remainingScreenHeight, ref remainingZoneCount, size.Width, AnatomicLayout.Bitewing, false);
            #endregion

            #region Arrange Sequences on the subsequent zones
            // Sequences are grouped by anatomic region, and each group becomes its own row and
            // zone.
            var sequences = mediaCollection.Sequences.GenerateAnatomicRegionGroups();

            if (sequences.Count > 0)
            {
                foreach (var sequence in sequences)
                {
                    var availableZoneHeight = Math.Floor(remainingScreenHeight / remainingZoneCount);
                    var heightOfFilledZone = LayoutItemsRow(sequence, zoneStartYPosition, availableZoneHeight, size.Width);
                    zoneStartYPosition += heightOfFilledZone;
                    remainingScreenHeight -= heightOfFilledZone;
                    remainingZoneCount--;
                }
            }
            #endregion

            #region Arrange Scans on the last-1 zone
            // Volumes include both scan models and CBCT-classified frames.
            if (mediaCollection.Volumes.Any())
            {
                // Calculate the height for the next zone ...
                var availableZoneHeight = Math.Floor(remainingScreenHeight / remainingZoneCount);
                var heightOfFilledZone = LayoutItemsRow(mediaCollection.Volumes, zoneStartYPosition, availableZoneHeight, size.Width);
                zoneStartYPosition += heightOfFilledZone;
                remainingScreenHeight -= heightOfFilledZone;
                remainingZoneCount--;
            }
            #endregion

            #region Arrange Exposures on the last zone
            // Exposures form the final zone, so the running position, height and count are not
            // updated afterwards.
            if (mediaCollection.Exposures.Any())
            {
                // Calculate the height for the next zone ...
                var availableZoneHeight = Math.Floor(remainingScreenHeight / remainingZoneCount);
                LayoutItemsRow(mediaCollection.Exposures, zoneStartYPosition, availableZoneHeight, size.Width);
                // Places the exposures end to end, starting from X 0, after sizing.
                CorrectHorizontalAlignment(mediaCollection.Exposures);
            }
            #endregion

            #region set the size and scaling layout for each frame
            // Every frame in the set gets Adapt(Inflate). Only the frames that still have zero
            // width or height after layout are also forced to the minimum size and logged as
            // errors.
            foreach (IMediaFrameModel mediaFrameModel in framesWithEmptyHeightOrWidth)
            {
                if (mediaFrameModel.Width.AlmostEqual(0) ||
                    mediaFrameModel.Height.AlmostEqual(0))
                {
                    mediaFrameModel.Width = SharedProperties.MinMediaFrameWidth;
                    mediaFrameModel.Height = SharedProperties.MinMediaFrameHeight;
                    // Builds a readable list of regions for the error message, with a fixed text
                    // when there are none.
                    string anaRegions = mediaFrameModel.MediaRoot.ClassicRegions.IsNullOrEmpty() == false
                        ? string.Join(", ", mediaFrameModel.MediaRoot.ClassicRegions)
                        : "No Anatomic Regions";
                    _logger.Error(
                        "Replacing incorrect frame size from light desk auto layout for frame " + mediaFrameModel +
                        ". Classification: " + mediaFrameModel.MediaRoot.MediaDescriptor.Classification +
                        ". Anatomic regions: " + anaRegions + ".Creation date: " + mediaFrameModel.MediaRoot.CreationTimeStamp +
                        ".");
                }
                mediaFrameModel.Adapt(FrameAdaptMode.Inflate);
            }
            #endregion
        }

        /// <summary>
        /// Repacks the frames from X 0 so that each one starts where the previous one ends. Widths
        /// 100 and 150 give X values 0 and 100.
        /// </summary>
        private void CorrectHorizontalAlignment(IList<IMediaFrameModel> mediaFrames)
        {
            if (mediaFrames.Count > 0)
            {
                double lastXPos = 0;
                double correctedWidth = 0;
                foreach (var mediaFrameModel in mediaFrames)
                {
                    // A frame's current X must not be less than the X just assigned to the frame
                    // before it. Otherwise the ordering is rejected with an exception.
                    if (mediaFrameModel.X < lastXPos)
                    {
                        throw new OwsInvalidArgumentException(
                            "media frame ordering is incorrect -> should be increasing by x value!");
                    }
                    else
                    {
                        mediaFrameModel.X = correctedWidth;
                        correctedWidth += mediaFrameModel.Width;
                        lastXPos = mediaFrameModel.X;
                    }
                }
            }

        }

        /// <summary>
        /// Returns the height a row needs so that its tallest portrait frame can keep its aspect
        /// ratio at MinMediaFrameWidth. It never returns less than MinMediaFrameHeight.
        /// </summary>
        private double FindCorrectZoneHeight(IList<IMediaFrameModel> mediaFrames)
        {
            double correctHeight = SharedProperties.MinMediaFrameHeight;

            foreach (IMediaFrameModel mediaFrame in mediaFrames)
            {
                // Landscape and square frames never push the height above the minimum, so they are
                // skipped.
                if (mediaFrame.Height > mediaFrame.Width)
                {
                    // A frame 300 wide and 600 tall gives twice MinMediaFrameWidth. A zero width
                    // with a positive height gives infinity, which LayoutItemsRow rejects.
                    double potentialHeight = Math.Round(SharedProperties.MinMediaFrameWidth * (mediaFrame.Height / mediaFrame.Width));
                    if (potentialHeight > correctHeight)
                    {
                        correctHeight = potentialHeight;
                    }
                }
            }
            return correctHeight;
        }

        /// <summary>
        /// Works out a scale from the bounding box. Each dimension is measured in 0.25 steps plus
        /// one, and each step is multiplied by 1.3 times the minimum frame size. The height is
        /// raised to at least zoneHeight, and the smaller of the width and height scales is taken,
        /// less 5 percent.
        /// </summary>
        private double CalculateScalingForMinimizedViewsets(Rect boundingRect, double zoneHeight, double zoneWidth)
        {
            double calculatedWidth;
            double calculatedHeight;
            // A bounding height of 1.0 gives floor(4)+1 = 5 steps, so the height is 6.5 times
            // MinMediaFrameHeight.
            calculatedHeight = (Math.Floor(boundingRect.Height / 0.25) + 1) * (1.3 * SharedProperties.MinMediaFrameHeight);
            calculatedWidth = (Math.Floor(boundingRect.Width / 0.25) + 1) * (1.3 * SharedProperties.MinMediaFrameWidth);
            calculatedHeight = Math.Max(calculatedHeight, zoneHeight);
            double scale = Math.Min(Math.Max(calculatedWidth, zoneWidth) / boundingRect.Width, calculatedHeight / boundingRect.Height);
            return scale - (scale * 0.05);
        }

        /// <summary>
        /// Taking the larger of the two ratios makes both sides of the scaled box reach at least
        /// the minimum frame size. A box 0.5 by 0.25 gives the larger of 2×MinWidth and
        /// 4×MinHeight.
        /// </summary>
        private double CalculateScalingForViewsetsInMinSize(LayoutConstraint constraintForFrame)
        {
            double scaleWidth = SharedProperties.MinMediaFrameWidth / constraintForFrame.BoundingBox.Width;
            double scaleHeight = SharedProperties.MinMediaFrameHeight / constraintForFrame.BoundingBox.Height;
            return Math.Max(scaleWidth, scaleHeight);
        }

        /// <summary>
        /// Places constrained frames and placeholders inside one container at a shared scale and
        /// keeps their relative positions. Returns the container's width and height.
        /// </summary>
        private (double, double) LayoutFramesWithConstraints(IEnumerable<IMediaFrameModel> framesWithLayoutConstraints, IEnumerable<IPlaceholderModel> placeholdersWithLayoutConstraints, IEnumerable<LayoutConstraint> allConstraints, double zoneStartYPosition, double zoneHeight, double zoneWidth)
        {
            var containerConstraints = allConstraints as IList<LayoutConstraint> ?? allConstraints.ToList();

            double scale = 1;

            // Rect.Empty unioned with a box gives that box. The lambda changes this captured
            // local, so the union grows across all constraints.
            Rect boundingRect = Rect.Empty;

            // The union covers every constraint passed in, including those of placeholders and of
            // frames not laid out here.
            containerConstraints.ForEach(constraint => boundingRect.Union(constraint.BoundingBox));

            // determine scale factor for our frames
            IMediaFrameModel frame = framesWithLayoutConstraints.First();
            // The scale comes from the first frame's constraint only. That constraint exists
            // because ClassifyFrames puts a frame in this list only when a matching constraint is
            // found.
            LayoutConstraint constraintForFrame = containerConstraints.FirstOrDefault(layoutConstraint => layoutConstraint.ItemGuid == frame.Guid);

            scale = CalculateScalingForViewsetsInMinSize(constraintForFrame);

            // The container never gets smaller than the zone. A scaled group smaller than the zone
            // is centered by the padding below.
            var containerHeight = Math.Max(boundingRect.Height * scale, zoneHeight);
            var containerWidth = Math.Max(boundingRect.Width * scale, zoneWidth);

            // For example, a container 1000 wide with a scaled box 600 wide gives 200 on each
            // side.
            double horizontalPadding = (containerWidth - boundingRect.Width * scale) / 2;
            // Layout passes a start of 0, so this splits the spare container height evenly above
            // and below the group.
            double verticalPadding = (containerHeight - zoneStartYPosition - boundingRect.Height * scale) / 2;

            foreach (IMediaFrameModel mediaFrameModel in framesWithLayoutConstraints)
            {
                LayoutConstraint constraint =
                    containerConstraints.FirstOrDefault(layoutConstraint =>
                        layoutConstraint.ItemGuid == mediaFrameModel.Guid);

                if (constraint != null)
                {
                    // Each position is measured from the bounding box origin, so the leftmost and
                    // topmost item starts at the padding.
                    mediaFrameModel.X = (constraint.BoundingBox.X - boundingRect.X) * scale + horizontalPadding;
                    mediaFrameModel.Y = (constraint.BoundingBox.Y - boundingRect.Y) * scale + zoneStartYPosition + verticalPadding;
                    mediaFrameModel.Width = constraint.BoundingBox.Width * scale;
                    mediaFrameModel.Height = constraint.BoundingBox.Height * scale;
                }

                // Called for every frame, including one without a matching constraint, which keeps
                // its earlier geometry.
                mediaFrameModel.Adapt(FrameAdaptMode.Static | FrameAdaptMode.Size);
            }

            foreach (IPlaceholderModel placeholder in placeholdersWithLayoutConstraints)
            {
                LayoutConstraint constraint =
                    containerConstraints.FirstOrDefault(layoutConstraint =>
                        layoutConstraint.ItemGuid == placeholder.Guid);

                if (constraint != null)
                {
                    placeholder.X = (constraint.BoundingBox.X - boundingRect.X) * scale + horizontalPadding;
                    placeholder.Y = (constraint.BoundingBox.Y - boundingRect.Y) * scale + zoneStartYPosition + verticalPadding;
                    placeholder.Width = constraint.BoundingBox.Width * scale;
                    placeholder.Height = constraint.BoundingBox.Height * scale;
                }
            }

            return (containerWidth, containerHeight);
        }

        /// <summary>
        /// Tidies the upper and lower cavity rows in place before they are laid out. Null entries
        /// stand for empty positions.
        /// </summary>
        private void OptimizeSpace(IList<IMediaFrameModel> cavityTop, List<IMediaFrameModel> cavityBottom)
        {
            this._logger.Debug("Start to optimize space");

            //Remove all top images from bottom list
            cavityBottom.RemoveAll(cavityTop.Contains);

            // Try to match both rows uniformly
            List<int> nullIndizes = new List<int>();
            // Null entries count toward a row's item count in LayoutItemsRow and so narrow every
            // frame. Positions that are empty in both rows are dropped to give the frames more
            // width.
            var itemCount = Math.Min(cavityTop.Count, cavityBottom.Count);
            for (int i = 0; i < itemCount; i++)
            {
                if (cavityTop[i] == null && cavityBottom[i] == null)
                    nullIndizes.Insert(0, i);
            }

            foreach (var index in nullIndizes)
            {
                cavityTop.RemoveAt(index);
                cavityBottom.RemoveAt(index);
            }
            this._logger.Debug("Finish to optimize space");
        }

        /// <summary>
        /// Sizes and places the frames of one row from left to right at yPosition. It returns the
        /// zone height, not the tallest frame's height.
        /// </summary>
        private double LayoutItemsRow(ICollection<IMediaFrameModel> items, double yPosition,
            double availableZoneHeight, double width)
        {
            // A copy of the list, but it holds the same frame objects, so the fixes below are
            // visible when items is iterated later.
            var orderedItems = items.ToList();

            // The zero-size frames are collected first and then resized, so none are lost as their
            // sizes change.
            foreach (IMediaFrameModel mediaFrameModel in orderedItems
                .Where(frame => frame.Width.AlmostEqual(0) || frame.Height.AlmostEqual(0)).ToList())
            {
                mediaFrameModel.Width = SharedProperties.MinMediaFrameWidth;
                mediaFrameModel.Height = SharedProperties.MinMediaFrameHeight;
                mediaFrameModel.Adapt(FrameAdaptMode.Size);
            }
            
            // Computed after the zero-size fix, so a frame without a size no longer produces a
            // division by zero here.
            double minEffectiveZoneHeight = FindCorrectZoneHeight(orderedItems);

            if (double.IsInfinity(minEffectiveZoneHeight))
                throw new OwsInvalidArgumentException("Zone height must not be an infinite value!");

            // Counts null entries too, so empty positions still take a share of the row width.
            var itemCount = items.Count;

            minEffectiveZoneHeight = Math.Max(minEffectiveZoneHeight, availableZoneHeight);

            //Calculate zone width
            var maxZoneWidth = Math.Floor(width / itemCount);
            maxZoneWidth = Math.Max(maxZoneWidth, SharedProperties.MinMediaFrameWidth);

            int itemCounter = 0;
            this._logger.Debug("Start layouting items group ");
            double xPosition = 0;
            foreach (var itemArray in items)
            {
                // An empty position is skipped without moving xPosition, so no visible gap is
                // left.
                if (itemArray == null)
                {
                    itemCounter += 1;
                    continue;
                }

                itemArray.X = xPosition;
                itemArray.Y = yPosition;

                //Scale images
                double zoneRatio = maxZoneWidth;
                double heightRatio = minEffectiveZoneHeight / itemArray.Height;
                double widthRatio = zoneRatio / itemArray.Width;
                // The frame is fitted to the slice width unless its height would then exceed the
                // zone height. A 400×300 frame in a 300 slice with a 250 zone becomes 300×225,
                // while a 300×600 frame becomes 125×250.
                double ratio = itemArray.Height * widthRatio > minEffectiveZoneHeight ? heightRatio : widthRatio;

                itemArray.Width = Math.Round(itemArray.Width * ratio);
                itemArray.Height = Math.Round(itemArray.Height * ratio);

                //Scale up small frames to Min width/height
                if (itemArray.Width < SharedProperties.MinMediaFrameWidth)
                {
                    itemArray.Height = Math.Round(SharedProperties.MinMediaFrameWidth *
                                                  (itemArray.Height / itemArray.Width));
                    itemArray.Width = SharedProperties.MinMediaFrameWidth;
                }
                if (itemArray.Height < SharedProperties.MinMediaFrameHeight)
                {
                    itemArray.Width = Math.Round(SharedProperties.MinMediaFrameHeight *
                                                 (itemArray.Width / itemArray.Height));
                    itemArray.Height = SharedProperties.MinMediaFrameHeight;
                }

                this._logger.Debug("(item" + itemCounter + ") x = " + xPosition + ", y = " + yPosition +
                                   ", width = " + itemArray.Width + ", height = " + itemArray.Height);
                xPosition = xPosition + itemArray.Width;
                itemCounter += 1;

            }
            this._logger.Debug("Finish layouting items group");
            return minEffectiveZoneHeight;
        }

        /// <summary>
        /// Lays out one group of media per time group. Each group takes one row, or up to two rows
        /// (upper and lower cavity) for x-rays, and it updates the caller's running position,
        /// height and zone count through the ref parameters.
        /// </summary>
        private void ArrangeAnatomicGroups(MediaBaseTimeCollection<OralCavityGroup> collection, ref double yPosition, ref double remainingScreenHeight, ref int remainingZoneCount, double width, AnatomicLayout anatomicLayout, bool optimizeSpace)
        {
            this._logger.Debug("Start to arrange anatomic groups");
            var xrayTimeGroups = collection.GenerateTimeGroups();
            foreach (var xrayGroup in xrayTimeGroups)
            {
                // Worked out once per time group and not floored, so the upper and lower x-ray
                // rows both use the value from before the upper row was laid out.
                var availableZoneHeight = remainingScreenHeight / remainingZoneCount;
                switch (anatomicLayout)
                {
                    case AnatomicLayout.Bitewing:
                        IList<IMediaFrameModel> frames = xrayGroup.GetAnatomicOrderedItems(); //already anatomic ordered
                        var height1 = LayoutItemsRow(frames, yPosition, availableZoneHeight, width);
                        SetHorizontalAlignmentCenter(frames, width);
                        yPosition += height1;
                        remainingScreenHeight -= height1;
                        remainingZoneCount--;
                        break;
                    case AnatomicLayout.Xray:
                        // The true and false arguments select the upper and lower cavity lists.
                        // Any frame in both is then removed from the lower list, so each frame
                        // gets only one position.
                        var itemsInTopCavity = xrayGroup.GetTopItems(true);
                        var itemsInBottomCavity = xrayGroup.GetBottomItems(false);
                        foreach (var topItem in itemsInTopCavity)
                            if (itemsInBottomCavity.Contains(topItem))
                                itemsInBottomCavity.Remove(topItem);

                        // Tidying needs at least two upper entries. Rows that hold only null
                        // entries are skipped and take no zone.
                        if (optimizeSpace && itemsInTopCavity.Count > 1)
                            OptimizeSpace(itemsInTopCavity, itemsInBottomCavity);
                        bool isTopCavity = itemsInTopCavity.Any(mediaFrame => mediaFrame != null);

                        bool isBottomCavity = itemsInBottomCavity.Any(mediaFrame => mediaFrame != null);
                        if (isTopCavity)
                        {
                            var filteredItemsInTopCavity = itemsInTopCavity.ToList();
                            var height2 = LayoutItemsRow(filteredItemsInTopCavity, yPosition, availableZoneHeight, width);
                            yPosition += height2;
                            remainingScreenHeight -= height2;
                            remainingZoneCount--;
                        }
                        if (isBottomCavity)
                        {
                            var filteredItemsInBottomCavity = itemsInBottomCavity.ToList();
                            var height3 = LayoutItemsRow(filteredItemsInBottomCavity, yPosition, availableZoneHeight, width);
                            yPosition += height3;
                            remainingScreenHeight -= height3;
                            remainingZoneCount--;
                        }
                        break;
                    // Photos get one row per time group in anatomic order and no centering.
                    case AnatomicLayout.PhotoStatus:
                        {
                            IList<IMediaFrameModel> items = xrayGroup.GetAnatomicOrderedItems(); //already anatomic ordered
                            var height6 = LayoutItemsRow(items, yPosition, availableZoneHeight, width);
                            yPosition += height6;
                            remainingScreenHeight -= height6;
                            remainingZoneCount--;
                        }
                        break;
                }
            }
            this._logger.Debug("Finish to arrange anatomic groups");
        }

        /// <summary>
        /// Centers a row by starting at half the leftover width. A workspace of 1000 with 600 used
        /// starts at 200, and a row wider than the workspace starts at a negative X.
        /// </summary>
        private void SetHorizontalAlignmentCenter(IList<IMediaFrameModel> frames, double workspaceWidth)
        {
            this._logger.Debug("Aligning items horizontally");
            double filledWidth = frames.Sum(item => item.Width);
            double xPosition = (workspaceWidth - filledWidth) / 2;
            foreach (var model in frames)
            {
                model.X = xPosition;
                xPosition = xPosition + model.Width;
            }
            this._logger.Debug("Alignment finished");
        }

        /// <summary>
        /// Puts each frame in one category of mediaCollection and adds the placeholders that have a
        /// constraint. It returns how many zones Layout should expect.
        /// </summary>
        private int ClassifyFrames(IEnumerable<IMediaFrameModel> mediaFrameModels, IEnumerable<IPlaceholderModel> placeholderModels, IEnumerable<LayoutConstraint> layoutConstraints, MediaCollection mediaCollection)
        {
var constraints = layoutConstraints as IList<LayoutConstraint> ?? layoutConstraints.ToList();

            this._logger.Debug("Start to classify frames");

            mediaCollection.PlaceholdersWithLayoutConstraints.AddRange(placeholderModels.Where(placeholder =>
                constraints.Any(constraint => constraint.ItemGuid == placeholder.Guid)));

            foreach (var dataSource in mediaFrameModels)
            {
                // A matching constraint takes priority over media type, and a scan model over its
                // classification.
                if (constraints.FirstOrDefault(constraint => constraint.ItemGuid == dataSource.Guid) != null)
                {
                    mediaCollection.FramesWithLayoutConstraints.Add(dataSource);
                }
                else if (dataSource.MediaRoot is IScanModel)
                {
                    mediaCollection.Volumes.Add(dataSource);
                }
                else
                {
                    switch (dataSource.MediaRoot.MediaDescriptor.Classification)
                    {
                        case MediaClassification.Opg:
                            mediaCollection.Opgs.Add(dataSource);
                            break;
                        case MediaClassification.BitewingLeft:
                        case MediaClassification.BitewingRight:
                            mediaCollection.BiteWings.Add(dataSource);
                            break;
                        case MediaClassification.Extraoral:
                            mediaCollection.Exposures.Add(dataSource);
                            break;
                        case MediaClassification.Sequence:
                            mediaCollection.Sequences.Add(dataSource);
                            break;
                        case MediaClassification.SingleImageRvg:
                        case MediaClassification.ManualRvg:
                            mediaCollection.Xrays.Add(dataSource);
                            break;
                        case MediaClassification.Cbct:
                            mediaCollection.Volumes.Add(dataSource);
                            break;
                        case MediaClassification.Ceph:
                        case MediaClassification.CephLat:
                        case MediaClassification.CephLeft:
                        case MediaClassification.CephRight:
                            mediaCollection.Ceph.Add(dataSource);
                            break;
                        case MediaClassification.Tsa:
                            mediaCollection.Tsa.Add(dataSource);
                            break;
                        // Extraoral frames and any classification not listed here all end up in
                        // the exposures zone.
                        default:
                            mediaCollection.Exposures.Add(dataSource);
                            break;
                    }
                }
            }

            int zoneCount = 0;
            // Placeholders with constraints alone also add this zone.
            if (mediaCollection.FramesWithLayoutConstraints.Count > 0 || mediaCollection.PlaceholdersWithLayoutConstraints.Count > 0)
                zoneCount++;
            if (mediaCollection.Opgs.Count > 0)
                zoneCount++;
            if (mediaCollection.Ceph.Count > 0)
                zoneCount++;
            if (mediaCollection.Tsa.Count > 0)
                zoneCount++;
            if (mediaCollection.Xrays.Count > 0)
            {
                // Repeats the upper/lower row split from ArrangeAnatomicGroups. OptimizeSpace is
                // left out here, which does not change the count, because it only removes
                // positions that are null in both rows.
                List<OralCavityGroup> timeGroups = mediaCollection.Xrays.GenerateTimeGroups();
                int xrayRows = 0;
                foreach (OralCavityGroup timeGroup in timeGroups)
                {
                    var itemsInTopCavity = timeGroup.GetTopItems(true);
                    var itemsInBottomCavity = timeGroup.GetBottomItems(false);
                    foreach (var topItem in itemsInTopCavity)
                        if (itemsInBottomCavity.Contains(topItem))
                            itemsInBottomCavity.Remove(topItem);
                    if (itemsInTopCavity.Any(mediaFrame => mediaFrame != null))
                        xrayRows++;
                    if (itemsInBottomCavity.Any(mediaFrame => mediaFrame != null))
                        xrayRows++;
                }
                // This adds one zone per filled top row and per filled bottom row of each time
                // group, after removing duplicates of top items, and at least one zone.
                zoneCount += Math.Max(xrayRows, 1);
            }
            // These three add one zone per item, while Layout uses one zone per time group or per
            // region group for them.
            zoneCount += mediaCollection.Photos.Count;
            zoneCount += mediaCollection.BiteWings.Count;
            zoneCount += mediaCollection.Sequences.Count;
            if (mediaCollection.Volumes.Count > 0)
                zoneCount++;
            if (mediaCollection.Exposures.Count > 0)
                zoneCount++;

            this._logger.Debug("Finished classifying frames");
            return zoneCount;
        }
    }
}
