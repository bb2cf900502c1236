/*
 * Computes positions and sizes for media frames on a light desk by stacking horizontal zones of
 * equal height from top to bottom. Layout first sorts frames into buckets of a MediaCollection
 * through ClassifyFrames, which also returns the zone count that fixes each zone's height. Each
 * bucket is then placed in a fixed order, with a running vertical position that moves down only
 * when a bucket actually took up a zone. Frames that started with zero size get a minimum size and
 * are inflated. PostAdaptionLayout then classifies the same frames again, places the X-ray, TSA,
 * photo and bitewing groups again and packs volumes and exposures into the bottom zones.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Business.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    /// <summary>
    /// Holds only the logger and a flag; each Layout call builds its own MediaCollection, so no
    /// layout state carries over between calls.
    /// </summary>
    public class ZoneLayoutTemplate : IZoneLayoutTemplate, ILightDeskLayoutTemplate
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Passed to ArrangeAnatomicGroups for the X-ray and photo zones; only the X-ray branch
        /// reads it, to call OptimizeSpace. Bitewings always get false.
        /// </summary>
        private readonly bool _optimizeFreeSpace;

        public ZoneLayoutTemplate(ILoggerService loggerService, bool optimizeFreeSpace)
        {
            // The logger is resolved from the runtime type, so a subclass logs under its own name.
            _logger = loggerService.GetLogger(GetType());
            _optimizeFreeSpace = optimizeFreeSpace;
        }


        public bool OptimizeFreeSpace => _optimizeFreeSpace;

        /// <summary>
        /// With no placeholders or constraints, the constraint zone is never counted, so placement
        /// starts at y = 0 with the OPG row.
        /// </summary>
        public void Layout(IEnumerable<IMediaFrameModel> list, Size size)
        {
            Layout(list, Enumerable.Empty<IPlaceholderModel>(), Enumerable.Empty<LayoutConstraint>(), size);
        }

        /// <summary>
        /// Mutates X, Y, Width and Height of the given frames and placeholders in place; nothing is
        /// returned.
        /// </summary>
        public void Layout(IEnumerable<IMediaFrameModel> list, IEnumerable<IPlaceholderModel> placeholders, IEnumerable<LayoutConstraint> constraints, Size size)
        {
            _logger.Debug("Start to apply zone layout for size " + size);

            MediaCollection mediaCollection = new MediaCollection();
            // Materialized once because the frames are enumerated by ClassifyFrames, by the
            // zero-size filter and again by PostAdaptionLayout.
            List<IMediaFrameModel> mediaFrameModels = list.ToList();

            // An existing list is reused; otherwise the sequence is copied once, because the
            // constraints are searched again for every frame and placeholder.
            IList<LayoutConstraint> layoutConstraints = constraints as IList<LayoutConstraint> ?? constraints.ToList();
            IList<IPlaceholderModel> placeholderModels = placeholders as IList<IPlaceholderModel> ?? placeholders.ToList();
            // Fills mediaCollection; the result is the number of equal-height zones the workspace
            // is split into.
            int subzoneCount = ClassifyFrames(mediaFrameModels, placeholderModels, layoutConstraints, mediaCollection);
            _logger.Debug("Zone count: " + subzoneCount);


            // Zero zones means there are no frames and no constrained placeholders, since every
            // frame lands in some bucket that is counted.
            if (subzoneCount == 0)
            {
                Assertion.IsTrue(mediaFrameModels.Count == 0, "Each frame is expected to be assigned to a zone");
                return;
            }


            // special handling for frames with zero size
            HashSet<IMediaFrameModel> mediaFramesToReset = new HashSet<IMediaFrameModel>(mediaFrameModels.Except(mediaCollection.FramesWithLayoutConstraints).Where(frame => frame.Width.AlmostEqual(0) || frame.Height.AlmostEqual(0)));

            //Sort items by capture time
            _logger.Debug("Items sorted by time");
            // Sorting fixes left-to-right order, because LayoutItemsRow gives slots by enumeration
            // index. Xrays, Photos and BiteWings are not sorted here; ArrangeAnatomicGroups gets
            // them grouped.
            mediaCollection.Opgs.Sort(new MediaBaseTimeComparer());
            mediaCollection.Ceph.Sort(new MediaBaseTimeComparer());
            mediaCollection.Tsa.Sort(new MediaBaseTimeComparer());
            mediaCollection.Exposures.Sort(new MediaBaseTimeComparer());
            mediaCollection.Volumes.Sort(new MediaBaseTimeComparer());

            // subzoneCount is at least 1 here. Example: height 900 with a constraint zone, an OPG
            // zone and an exposure zone gives 3 zones of 300 each.
            double subzoneHeight = size.Height / subzoneCount;//lets this number be n;
            // Top of the next free zone. The blocks below must advance it in the same cases in
            // which ClassifyFrames counted a zone, or rows would overlap or leave gaps.
            double zoneVerticalPosition = 0;

            //zone 1/n
            LayoutFramesWithConstraints(mediaCollection.FramesWithLayoutConstraints, mediaCollection.PlaceholdersWithLayoutConstraints, layoutConstraints, zoneVerticalPosition, subzoneHeight, size.Width);
            // The constraint layout runs even when nothing is constrained, but the position moves
            // down only when this zone was counted.
            if (mediaCollection.FramesWithLayoutConstraints.Count > 0 || mediaCollection.PlaceholdersWithLayoutConstraints.Count > 0)
            {
                zoneVerticalPosition += subzoneHeight;
            }

            //zone 2/n
            LayoutItemsRow(mediaCollection.Opgs, zoneVerticalPosition, subzoneHeight, size.Width);
            // Advance only if the OPG row took up a zone, matching the count in ClassifyFrames.
            if (mediaCollection.Opgs.Count > 0)
            {
                zoneVerticalPosition += subzoneHeight;
            }
            // Centering runs after LayoutItemsRow because only then are the OPG widths final.
            SetHorizontalAlignmentCenter(mediaCollection.Opgs, size.Width);

            //zone 3/n
            LayoutItemsRow(mediaCollection.Ceph, zoneVerticalPosition, subzoneHeight, size.Width);
            // Same advance rule for the Ceph row.
            if (mediaCollection.Ceph.Count > 0)
            {
                zoneVerticalPosition += subzoneHeight;
            }

            //zone 4/n
            ArrangeAnatomicGroups(mediaCollection.Xrays, ref zoneVerticalPosition, subzoneHeight, size.Width, AnatomicLayout.Xray, OptimizeFreeSpace);

            //zone 5/n
            LayoutItemsRow(mediaCollection.Tsa, zoneVerticalPosition, subzoneHeight, size.Width);
            // Same advance rule for the TSA row.
            if (mediaCollection.Tsa.Count > 0)
            {
                zoneVerticalPosition += subzoneHeight;
            }

            //zone 6/n
            ArrangeAnatomicGroups(mediaCollection.Photos, ref zoneVerticalPosition, subzoneHeight, size.Width, AnatomicLayout.PhotoStatus, OptimizeFreeSpace);

            //zone 7/n
            ArrangeAnatomicGroups(mediaCollection.BiteWings, ref zoneVerticalPosition, subzoneHeight, size.Width, AnatomicLayout.Bitewing , false);

            //seq
            List<List<IMediaFrameModel>> sequences = mediaCollection.Sequences.GenerateAnatomicRegionGroups();
            // Each anatomic region group of sequences gets its own row and zone; the position
            // moves down for every group.
            if (sequences.Count > 0)
            {
                foreach (List<IMediaFrameModel> sequence in sequences)
                {
                    LayoutItemsRow(sequence, zoneVerticalPosition, subzoneHeight, size.Width);
                    zoneVerticalPosition += subzoneHeight;
                }
            }


            //zone n/n - 1
            if (mediaCollection.Volumes.Any())
            {
                // All volumes share one zone.
                LayoutItemsRow(mediaCollection.Volumes, zoneVerticalPosition, subzoneHeight, size.Width);
                zoneVerticalPosition += subzoneHeight;
            }

            //zone n/n
            LayoutItemsRow(mediaCollection.Exposures, zoneVerticalPosition, subzoneHeight, size.Width);


            // The set was taken before placement, so it holds frames that had zero size and no
            // constraint at the start.
            foreach (IMediaFrameModel resetFrame in mediaFramesToReset)
            {
                // LayoutItemsRow gives zero-size frames their slot size, so this catches only
                // frames that are still zero after the pass; they get the minimum size and an
                // error log.
                if (resetFrame.Width.AlmostEqual(0) || resetFrame.Height.AlmostEqual(0))
                {
                    resetFrame.Width = SharedProperties.MinMediaFrameWidth;
                    resetFrame.Height = SharedProperties.MinMediaFrameHeight;

                    // The region list goes into the log only; an empty or null list is shown as a
                    // fixed text.
                    string regions = resetFrame.MediaRoot.ClassicRegions.IsNullOrEmpty() ?
                        "No Anatomic Regions" :
                        string.Join(", ", resetFrame.MediaRoot.ClassicRegions);
                    _logger.Error("Replacing incorrect frame size from light desk auto layout for frame " + resetFrame + ". Classification: " + resetFrame.MediaRoot.MediaDescriptor.Classification + ". Anatomic regions: " + regions + ".Creation date: " + resetFrame.MediaRoot.CreationTimeStamp + ".");
                }
                // Inflate runs on every frame in the set, including those that got their size from
                // a slot.
                resetFrame.Adapt(FrameAdaptMode.Inflate);
            }

            // A second pass runs on all frames, using the sizes they have after adaptation; it
            // builds a fresh classification because mediaCollection is local to this call.
            PostAdaptionLayout(mediaFrameModels, placeholderModels, layoutConstraints, size);
        }

        /// <summary>
        /// Maps each constraint's bounding box into the zone with one uniform scale, so that the
        /// union of all constraint boxes fits the zone, shrinks by 5 percent and is centered.
        /// </summary>
        private void LayoutFramesWithConstraints(IEnumerable<IMediaFrameModel> framesWithLayoutConstraints, IEnumerable<IPlaceholderModel> placeholdersWithLayoutConstraints, IEnumerable<LayoutConstraint> allConstraints, double zoneStartYPosition, double zoneHeight, double zoneWidth)
        {
            IList<LayoutConstraint> layoutConstraints = allConstraints as IList<LayoutConstraint> ?? allConstraints.ToList();
            double zoomfactor = 1;

            // Rect.Empty is the neutral start for Union. Rect is a struct, but the lambda captures
            // the local variable, so each Union call changes boundingRect itself.
            Rect boundingRect = Rect.Empty;
            // The union covers every constraint, including those whose item is not among the given
            // frames or placeholders.
            layoutConstraints.ForEach(constraint => boundingRect.Union(constraint.BoundingBox));


            // Example: zone 1000 x 300 and union 2000 x 400 give min(0.5, 0.75) = 0.5, which
            // becomes 0.475 on the next line.
            zoomfactor = Math.Min(zoneWidth / boundingRect.Width, zoneHeight / boundingRect.Height);
            zoomfactor = zoomfactor - zoomfactor * 0.05; // a little border

            // With the example, (1000 - 2000 x 0.475) / 2 = 25, which centers the scaled union
            // horizontally.
            double horizontalAlignmentOffset = (zoneWidth - boundingRect.Width * zoomfactor) / 2.0d;
            // With the example and a zone start of 0, (300 - 0 - 400 x 0.475) / 2 = 55.
            double verticalAlignmentOffset = (zoneHeight - zoneStartYPosition - boundingRect.Height * zoomfactor) / 2.0d;

            foreach (IMediaFrameModel mediaFrameModel in framesWithLayoutConstraints)
            {
                // Match by Guid; with duplicate constraints for one item, the first one in the
                // list wins.
                LayoutConstraint constraint = layoutConstraints.FirstOrDefault(layoutConstraint => layoutConstraint.ItemGuid == mediaFrameModel.Guid);
                // ClassifyFrames puts only frames that have a matching constraint into this
                // bucket, so from Layout the match is always found.
                if (constraint != null)
                {
                    // Offsets are relative to the union's origin, so the leftmost box starts at
                    // horizontalAlignmentOffset.
                    mediaFrameModel.X = ((constraint.BoundingBox.X - boundingRect.X) * zoomfactor) + horizontalAlignmentOffset;
                    mediaFrameModel.Y = (constraint.BoundingBox.Y - boundingRect.Y) * zoomfactor + zoneStartYPosition + verticalAlignmentOffset;
                    mediaFrameModel.Width = (constraint.BoundingBox.Width) * zoomfactor;
                    mediaFrameModel.Height = (constraint.BoundingBox.Height) * zoomfactor;
                }
                // Deflate runs after the new size is set, so it adapts the frame to its scaled
                // box.
                mediaFrameModel.Adapt(FrameAdaptMode.Deflate);
            }
            // Placeholders get the same mapping but no Adapt call.
            foreach (IPlaceholderModel placeholder in placeholdersWithLayoutConstraints)
            {
                LayoutConstraint constraint = layoutConstraints.FirstOrDefault(layoutConstraint => layoutConstraint.ItemGuid == placeholder.Guid);
                if (constraint != null)
                {
                    placeholder.X = ((constraint.BoundingBox.X - boundingRect.X) * zoomfactor) + horizontalAlignmentOffset;
                    placeholder.Y = (constraint.BoundingBox.Y - boundingRect.Y) * zoomfactor + zoneStartYPosition + verticalAlignmentOffset;
                    placeholder.Width = (constraint.BoundingBox.Width) * zoomfactor;
                    placeholder.Height = (constraint.BoundingBox.Height) * zoomfactor;
                }
            }
        }

        /// <summary>
        /// Removes from the bottom row any frame that is also in the top row, then drops index
        /// columns where both rows hold null, so both rows get shorter together. Null entries act
        /// as empty slots.
        /// </summary>
        private void OptimizeSpace(IList<IMediaFrameModel> cavityTop, List<IMediaFrameModel> cavityBottom)
        {
            _logger.Debug("Start to optimize space");
            // Contains also matches null, so if the top row has a null gap, every null in the
            // bottom row is removed too, which shifts the later bottom entries left.
            cavityBottom.RemoveAll(cavityTop.Contains);

            List<int> nullChecker = new List<int>();

            // Only indices that exist in both lists are checked.
            int listCountCheck = Math.Min(cavityTop.Count, cavityBottom.Count);
            for (int i = 0; i < listCountCheck; i++)
            {
                if (cavityTop[i] == null && cavityBottom[i] == null)
                {
                    // Inserting at the front keeps the indices in descending order, so removing a
                    // higher index never shifts a lower one. Example: nulls at 1 and 3 give [3,
                    // 1].
                    nullChecker.Insert(0, i);
                }
            }

            foreach (int i in nullChecker)
            {
                cavityTop.RemoveAt(i);
                cavityBottom.RemoveAt(i);
            }
            _logger.Debug("Finish to optimize space");
        }

        /// <summary>
        /// Places the items side by side in slots from MediaTemplateHelper by their index. Null
        /// entries keep their slot empty. Each frame is scaled to fit its slot with its aspect
        /// ratio kept.
        /// </summary>
        private void LayoutItemsRow(ICollection<IMediaFrameModel> items, double yPosition, double height, double width)
        {
            int position = 0;
            // The count includes null entries, so gaps take up slot width.
            int itemCount = items.Count;
            _logger.Debug("Start layouting items group ");
            foreach (IMediaFrameModel mediaFrameModel in items)
            {
                // Skips the frame but still uses its index, so the following items stay in their
                // own slots.
                if (mediaFrameModel == null)
                {
                    position++;
                    continue;
                }
                Rect itemPosition = MediaTemplateHelper.GetItemPosition(height, width, itemCount, position);
                _logger.Debug("(item" + position + ") "+itemPosition);
                mediaFrameModel.X = itemPosition.X;
                // Y is the row top passed in, not itemPosition.Y.
                mediaFrameModel.Y = yPosition;

                // A zero-size frame takes the slot size directly; this also avoids dividing by
                // zero in the scale factors below.
                if (mediaFrameModel.Width.AlmostEqual(0) || mediaFrameModel.Height.AlmostEqual(0))
                {
                    mediaFrameModel.Width = itemPosition.Width;
                    mediaFrameModel.Height = itemPosition.Height;
                }
                else
                {
                    // Aspect fit: the horizontal factor is used unless it makes the frame too
                    // tall. Example: slot 200 x 100 and frame 400 x 400 give 0.5, which makes the
                    // height 200 > 100, so 0.25 is used and the frame becomes 100 x 100.
                    double scaleFactorVertical = itemPosition.Height / mediaFrameModel.Height;
                    double scaleFactorHorizontal = itemPosition.Width / mediaFrameModel.Width;

                    double scaleFactor;
                    if (mediaFrameModel.Height * scaleFactorHorizontal > itemPosition.Height)
                    {
                        scaleFactor = scaleFactorVertical;
                    }
                    else
                    {
                        scaleFactor = scaleFactorHorizontal;
                    }

                    // Both sides use the same factor, so the ratio is kept; frames smaller than
                    // their slot are scaled up.
                    mediaFrameModel.Width *= scaleFactor;
                    mediaFrameModel.Height *= scaleFactor;
                }


                position++;
            }
            _logger.Debug("Finish layouting items group");
        }

        /// <summary>
        /// Runs after frames are adapted. Constraint, OPG and Ceph zones are only skipped over
        /// (Ceph is also left-aligned), the grouped and TSA zones are placed again, and volumes and
        /// exposures are packed with LayoutMath.
        /// </summary>
        private void PostAdaptionLayout(IEnumerable<IMediaFrameModel> frames, IEnumerable<IPlaceholderModel> placeholders, IEnumerable<LayoutConstraint> layoutConstraints, Size workspaceSize)
        {
            _logger.Debug("Start post adaption layouting");

            MediaCollection mediaCollection = new MediaCollection();
            int subzoneCount = ClassifyFrames(frames, placeholders, layoutConstraints, mediaCollection);
            _logger.Debug("Zone count: " + subzoneCount);
            
            // Same as an empty classification; nothing is moved.
            if (subzoneCount < 1)
            {
                return;
            }

            //Sort items by capture time
            mediaCollection.Exposures.Sort(new MediaBaseTimeComparer());
            // The order of these lists is the order in which they are packed and given their
            // rects.
            mediaCollection.Volumes.Sort(new MediaBaseTimeComparer());

            double subzoneHeight = workspaceSize.Height / subzoneCount;//lets this number be n;
            // One zone's size, the space given to each packing step.
            Size subzoneRenderSize = new Size(workspaceSize.Width, subzoneHeight);
            double zoneVerticalPosition = 0;

            //zone 1/n
            if (mediaCollection.FramesWithLayoutConstraints.Count > 0 || mediaCollection.PlaceholdersWithLayoutConstraints.Count > 0)
            {
                // Only the position moves; constrained frames and placeholders keep their
                // first-pass placement.
                zoneVerticalPosition += subzoneHeight;
            }

            //zone 2/n
            if (mediaCollection.Opgs.Count > 0)
            {
                zoneVerticalPosition += subzoneHeight;
            }

            //zone 3/n
            if (mediaCollection.Ceph.Count > 0)
            {
                zoneVerticalPosition += subzoneHeight;
            }
            // Ceph frames are laid edge to edge from x = 0 using their adapted widths; their Y
            // stays from the first pass.
            SetHorizontalAlignmentLeft(mediaCollection.Ceph);

            //zone 4/n
            ArrangeAnatomicGroups(mediaCollection.Xrays, ref zoneVerticalPosition, subzoneRenderSize.Height, subzoneRenderSize.Width, AnatomicLayout.Xray, OptimizeFreeSpace);

            //zone 5/n
            LayoutItemsRow(mediaCollection.Tsa, zoneVerticalPosition, subzoneRenderSize.Height, workspaceSize.Width);
            // Same advance rule for the TSA row as in the first pass.
            if (mediaCollection.Tsa.Count > 0)
            {
                zoneVerticalPosition += subzoneHeight;
            }

            //zone 6/n
            ArrangeAnatomicGroups(mediaCollection.Photos, ref zoneVerticalPosition, subzoneRenderSize.Height, subzoneRenderSize.Width, AnatomicLayout.PhotoStatus, OptimizeFreeSpace);

            //zone 7/n
            ArrangeAnatomicGroups(mediaCollection.BiteWings, ref zoneVerticalPosition, subzoneRenderSize.Height, subzoneRenderSize.Width, AnatomicLayout.Bitewing, false);


            //zone n/n-2
            //optimize space for hanoveria frames to achieve vertical growth
            double zoneVerticalOffset = subzoneHeight * (subzoneCount - (mediaCollection.Exposures.Count > 0 ? 2 : 1));
            // Volumes go in the second-to-last zone when exposures exist, otherwise in the last.
            // Example: 5 zones of 300 with exposures give an offset of 300 x 3 = 900.
            OptimizeExposuresLayout(mediaCollection.Volumes, subzoneRenderSize, zoneVerticalOffset);

            //zone n/n-1
            //optimize space for hanoveria frames to achieve vertical growth
            zoneVerticalOffset = subzoneHeight * (subzoneCount - 1);
            // Exposures start at the top of the last zone; with the example, 300 x 4 = 1200.
            OptimizeExposuresLayout(mediaCollection.Exposures, subzoneRenderSize, zoneVerticalOffset);

            //zone n/n is the canvas - not used due to hanoveria optimization


            _logger.Debug("Finish post adaption layouting");
        }

        /// <summary>
        /// Handles each time group from GenerateTimeGroups in turn. yPosition is passed by ref, so
        /// the caller continues below the last group placed here.
        /// </summary>
        private void ArrangeAnatomicGroups(MediaBaseTimeCollection<OralCavityGroup> collection,
            ref double yPosition, double subzoneHeight, double width, AnatomicLayout anatomicLayout, bool optimizeSpace)
        {
            _logger.Debug("Start to arrange anatomic groups");
            foreach (OralCavityGroup group in collection.GenerateTimeGroups())
            {
                switch (anatomicLayout)
                {
                    case AnatomicLayout.Bitewing:
                        {
                            // Bitewings are ordered by anatomy, placed in one full-height row and
                            // then centered.
                            IList<IMediaFrameModel> sortedItems = group.GetAnatomicOrderedItems();
                            LayoutItemsRow(sortedItems, yPosition, subzoneHeight, width); //this is zone 7, set horizon
                            SetHorizontalAlignmentCenter(sortedItems, width);
                            yPosition += subzoneHeight;
                        }
                        break;
                    case AnatomicLayout.Xray:
                        {
                            List<IMediaFrameModel> cavityTop = group.GetTopItems(true);
                            List<IMediaFrameModel> cavityBottom = group.GetBottomItems(false);

                            if (optimizeSpace)
                            {
                                // OptimizeSpace changes both lists in place before their rows are
                                // counted.
                                OptimizeSpace(cavityTop, cavityBottom);
                            }

                            // A row is used only if it holds at least one frame; rows of nulls
                            // alone take no height.
                            bool topRow = cavityTop.Any(mediaFrame => mediaFrame != null);
                            bool bottomRow = cavityBottom.Any(mediaFrame => mediaFrame != null);

                            int rowCount = 0;
                            if (topRow) rowCount++;
                            if (bottomRow) rowCount++;

                            // Example: a zone of 300 with both rows gives two rows of 150; with
                            // one row it keeps 300. With neither row the double division gives
                            // infinity, but no row is placed and yPosition stays where it was.
                            double rowHeight = subzoneHeight / rowCount;

                            if (topRow)
                            {
                                LayoutItemsRow(cavityTop.ToList(), yPosition, rowHeight, width);
                                yPosition += rowHeight;
                            }
                            if (bottomRow)
                            {
                                LayoutItemsRow(cavityBottom.ToList(), yPosition, rowHeight, width);
                                yPosition += rowHeight;
                            }
                        }
                        break;
                    case AnatomicLayout.PhotoStatus:
                        {
                            // Photos get one full-height row per group without centering.
                            IList<IMediaFrameModel> sortedItems = group.GetAnatomicOrderedItems();
                            LayoutItemsRow(sortedItems, yPosition, subzoneHeight, width);
                            yPosition += subzoneHeight;
                        }
                        break;
                }
            }
            _logger.Debug("Finish to arrange anatomic groups");
        }


        /// <summary>
        /// Lays the frames edge to edge from x = 0 in enumeration order; Y is not touched.
        /// </summary>
        private void SetHorizontalAlignmentLeft(IEnumerable<IMediaFrameModel> frames)
        {
            _logger.Debug("Aligning items to left");
            double offset = 0;

            foreach (IMediaFrameModel frame in frames)
            {
                frame.X = offset;
                offset += frame.Width;
            }
            _logger.Debug("Aligning finished");
        }

        /// <summary>
        /// Centers the row as a whole block. Example: widths 300 and 300 in 1000 give x = 200 and x
        /// = 500. If the total is wider than the workspace, the start is negative.
        /// </summary>
        private void SetHorizontalAlignmentCenter(IList<IMediaFrameModel> frames, double workspaceWidth)
        {
            _logger.Debug("Aligning items horizontally");
            double totalItemWidth = frames.Sum(item => item.Width);

            double currentXOffset = (workspaceWidth - totalItemWidth) / 2;

            foreach (IMediaFrameModel mediaFrame in frames)
            {
                mediaFrame.X = currentXOffset;

                currentXOffset += mediaFrame.Width;
            }
            _logger.Debug("Alignment finished");
        }

        /// <summary>
        /// Re-classifies a collection of frames
        /// </summary>
        /// <param name="mediaFrameModels">Frames to classify. These frames are modified</param>
        /// <param name="placeholderModels"></param>
        /// <param name="layoutConstraints"></param>
        /// <param name="mediaCollection">output of re-classification</param>
        /// <returns>number of zones</returns>
        private int ClassifyFrames(IEnumerable<IMediaFrameModel> mediaFrameModels, IEnumerable<IPlaceholderModel> placeholderModels, IEnumerable<LayoutConstraint> layoutConstraints, MediaCollection mediaCollection)
        {
            // Frames are bucketed in priority order: a matching constraint first, then scan
            // models, then the classification.
            IList<LayoutConstraint> constraints = layoutConstraints as IList<LayoutConstraint> ?? layoutConstraints.ToList();
            _logger.Debug("Start to classify frames");
            // Placeholders without a constraint are not collected and are never positioned by this
            // class.
            mediaCollection.PlaceholdersWithLayoutConstraints.AddRange(placeholderModels.Where(placeholder => constraints.Any(constraint => constraint.ItemGuid == placeholder.Guid)));
            foreach (IMediaFrameModel dataSource in mediaFrameModels)
            {
                // A constrained frame goes to the constraint zone whatever its classification.
                if (constraints.FirstOrDefault(constraint => constraint.ItemGuid == dataSource.Guid) != null)
                {
                    mediaCollection.FramesWithLayoutConstraints.Add(dataSource);
                    continue;
                }

                // Scan models become volumes before their classification is read.
                if (dataSource.MediaRoot is IScanModel)
                {
                    mediaCollection.Volumes.Add(dataSource);
                    continue;
                }

                switch (dataSource.MediaRoot.MediaDescriptor.Classification)
                {
                    case MediaClassification.OpgOrthopan:
                        mediaCollection.Opgs.Add(dataSource);
                        break;
                    case MediaClassification.BwLeft:
                    case MediaClassification.BwRight:
                        mediaCollection.BiteWings.Add(dataSource);
                        break;
                    case MediaClassification.PerioSet:
                        mediaCollection.Exposures.Add(dataSource);
                        break;
                    case MediaClassification.PerioSequence:
                        mediaCollection.Sequences.Add(dataSource);
                        break;
                    case MediaClassification.Pan:
                    case MediaClassification.PanCuspidSingleRight:
                        mediaCollection.Xrays.Add(dataSource);
                        break;
                    case MediaClassification.Volumetric:
                        mediaCollection.Volumes.Add(dataSource);
                        break;
                    case MediaClassification.CephLeftLat:
                    case MediaClassification.CephPaLeft:
                    case MediaClassification.CephPaRight:
                    case MediaClassification.CephRightLat:
                        mediaCollection.Ceph.Add(dataSource);
                        break;
                    case MediaClassification.Tsa:
                        mediaCollection.Tsa.Add(dataSource);
                        break;
                    // Every classification not listed above shares the exposure bucket with
                    // PerioSet.
                    default:
                        mediaCollection.Exposures.Add(dataSource);

                        break;
                }
            }

            //evaluate zone count
            int subzoneCount = 0;
            // Single-row buckets add at most 1; Xrays, Photos, BiteWings and Sequences add their
            // Count. Example: 2 OPGs, BiteWings with Count 3 and 4 exposures give 1 + 3 + 1 = 5.
            if (mediaCollection.FramesWithLayoutConstraints.Count > 0 || mediaCollection.PlaceholdersWithLayoutConstraints.Count > 0)
                subzoneCount++;
            if (mediaCollection.Opgs.Count > 0)
                subzoneCount++;
            if (mediaCollection.Ceph.Count > 0)
                subzoneCount++;
            if (mediaCollection.Tsa.Count > 0)
                subzoneCount++;
            subzoneCount += mediaCollection.Xrays.Count;
            subzoneCount += mediaCollection.Photos.Count;
            subzoneCount += mediaCollection.BiteWings.Count;
            subzoneCount += mediaCollection.Sequences.Count;
            if (mediaCollection.Volumes.Count > 0)
                subzoneCount++;
            if (mediaCollection.Exposures.Count > 0)
                subzoneCount++;

            _logger.Debug("Finished classifying frames");
            return subzoneCount;
        }

        /// <summary>
        /// Packs the frames into rows within availableSize using LayoutMath, fits the rows to the
        /// free space, then gives the rects to the frames in list order, shifted down by the zone
        /// offset.
        /// </summary>
        private void OptimizeExposuresLayout(IList<IMediaFrameModel> exposures, Size availableSize, double zoneVerticalOffset)
        {
            _logger.Debug("Start to optimize exposures layout");
            List<List<Rect>> itemsLayoutResult = new List<List<Rect>>();
            // Packing starts with one empty row for ArrangeItem to fill.
            itemsLayoutResult.Add(new List<Rect>());
            foreach (IMediaFrameModel mediaFrameModel in exposures)
            {
                // Each frame's current size, after adaptation, is what gets packed.
                LayoutMath.ArrangeItem(itemsLayoutResult, new Size(mediaFrameModel.Width, mediaFrameModel.Height), availableSize);
            }
            LayoutMath.FitItemsToFreeSpace(itemsLayoutResult, availableSize);

            // The enumerator steps through the frames in lockstep with the flattened rows of
            // rects.
            using (IEnumerator<IMediaFrameModel> enumerator = exposures.GetEnumerator())
            {
                foreach (List<Rect> positions in itemsLayoutResult)
                {
                    foreach (Rect exposurePosition in positions)
                    {
                        enumerator.MoveNext();
                        if (availableSize.Width < exposurePosition.Right)
                        {
                            availableSize.Width = exposurePosition.Right;
                        }
                        if (availableSize.Height < exposurePosition.Bottom)
                        {
                            availableSize.Height = exposurePosition.Bottom;
                        }
                        // A null entry still uses up a rect, so the frames after it keep their
                        // matching rects.
                        if (enumerator.Current != null)
                        {
                            enumerator.Current.X = exposurePosition.X;
                            // Only Y is shifted into the zone; X stays as the packing produced it.
                            enumerator.Current.Y = exposurePosition.Y + zoneVerticalOffset;
                            enumerator.Current.Width = exposurePosition.Width;
                            enumerator.Current.Height = exposurePosition.Height;
                        }
                    }
                }
            }
            _logger.Debug("Finished optimizing exposures layout");
        }
    }
}
