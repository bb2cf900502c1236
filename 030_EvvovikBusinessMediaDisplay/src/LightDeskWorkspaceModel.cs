namespace Evvovik.Business.MediaDisplay
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
  using Evvovik.Sidexis.Business.Common;
  using Evvovik.Sidexis.Business.Common.Contracts;
  using Evvovik.Sidexis.Business.Common.MediaWorkspace;
  using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
  using VelnoLin.Business.MediaManagement.MediaSession;
  using VelnoLin.Business.PatientManagement.Contracts;
  using VelnoLin.Data.Dto.Viewsets;
  using VelnoLin.Tools.Types;
  using VelnoLin.Tools;
  using VelnoLin.Tools.Extensions;
  using VelnoLin.Tools.TypeMapping;

  using VelnoLin.Infrastructure.Core.Assertions;

  /// <summary>
  /// Implements <see cref="ILightDeskWorkspaceModel"/>
  /// </summary>
  public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
  {
    #region Constants

    /// <summary>
    /// Map identifier.
    /// </summary>
    private const string MAP_IDENTIFIER = "Evvovik.Business.MediaDisplay.LightDeskWorkspaceModel";

    #endregion

    #region Fields

    /// <summary>Patient manager.</summary>
    private IPatientManager _patientManager;

    /// <summary>
    /// Default foreground view update thread name.
    /// </summary>
    private const string DEFAULT_NAME_FOREGROUND_VIEWSET_UPDATE_THREAD = "ForegroundViewsetUpdateThread";

    /// <summary>
    /// "Best effort" flag that indicates if there is an on-going layout process.
    /// </summary>
    private bool _isLayoutOngoing;

    #endregion

    #region Mapper

    /// <summary>
    /// Mapper initialization method. (kDTX meta data version 3)
    /// </summary>
    private static void DefineMapV3()
    {
      MetaDataMapper.DefineMap<LightDeskWorkspaceModel>(3, MAP_IDENTIFIER, false)
                .Prop<bool, bool>(instance => instance.ProtectedAutoRequestLayout, "AutoRequestLayout")
                .Prop<ViewsetWorkspaceHelperDto, ViewsetWorkspaceHelperDto>(instance => instance.ViewsetInfo)
                .List<IPlaceholderModel, IPlaceholderModel>(instance => instance.Placeholders)
                .List<LayoutConstraint, LayoutConstraint>(instance => instance.LayoutConstraints)
                .Action(null, (m, instance) =>
                {
                  // Setting RestorationTrigger rebuilds the representation tree from the saved
                  // viewset info.
                  instance.RestorationTrigger = m.GetValue<ViewsetWorkspaceHelperDto>(nameof(ViewsetInfo), MetaDataMapper);
                });
    }

    /// <summary>
    /// Mapper initialization method. (kDTX meta data version 2)
    /// </summary>
    private static void DefineMapV2()
    {
      MetaDataMapper.DefineMap<LightDeskWorkspaceModel>(2, MAP_IDENTIFIER, false)
                .Prop<bool, bool>(i => i.ProtectedAutoRequestLayout, "AutoRequestLayout")
                .List<IPlaceholderModel, IPlaceholderModel>(i => i.Placeholders)
                .List<LayoutConstraint, LayoutConstraint>(i => i.LayoutConstraints)
                .Action(null, (m, instance) =>
                {
                  // V2 maps no ViewsetInfo property but still reads the viewset info value by name
                  // to rebuild the tree.
                  instance.RestorationTrigger = m.GetValue<ViewsetWorkspaceHelperDto>(nameof(ViewsetInfo), MetaDataMapper);
                });
    }

    /// <summary>
    /// Mapper initialization method. (kDTX meta data version 1)
    /// </summary>
    private static void DefineMapV1()
    {
      // Version 1 is the only map defined with the flag set to true.
      MetaDataMapper.DefineMap<LightDeskWorkspaceModel>(1, MAP_IDENTIFIER, true)
                .Prop<bool, bool>(i => i.ProtectedAutoRequestLayout, "AutoRequestLayout")
                .Action(null, (m, instance) =>
                {
                  // V1 stores only the layout flag plus the viewset info value read here.
                  instance.RestorationTrigger = m.GetValue<ViewsetWorkspaceHelperDto>(nameof(ViewsetInfo), MetaDataMapper);
                });
    }

    /// <summary>
    /// Mapper initialization method. (kDTX meta data version 4)
    /// </summary>
    private static void DefineMapV4()
    {
      MetaDataMapper.DefineMap<LightDeskWorkspaceModel>(4, MAP_IDENTIFIER, false)
                .Prop<bool, bool>(instance => instance.ProtectedAutoRequestLayout, "AutoRequestLayout")
                .Prop<ViewsetWorkspaceHelperDto, ViewsetWorkspaceHelperDto>(instance => instance.ViewsetInfo)
                .List<IPlaceholderModel, IPlaceholderModel>(instance => instance.Placeholders)
                .List<LayoutConstraint, LayoutConstraint>(instance => instance.LayoutConstraints)
                .Action((instance, m) =>
                {
                  // V4 also saves the current placeholder as its guid, with Guid.Empty when there
                  // is none.
                  m.SetValue(nameof(instance.CurrentPlaceholder), MAP_IDENTIFIER, 4, instance.CurrentPlaceholder?.Guid ?? Guid.Empty);
                },
                (m, instance) =>
                {
                  // On load the current placeholder is looked up among the restored placeholders.
                  // If no guid matches, including Guid.Empty, it becomes null, so this must run
                  // after Placeholders is read.
                  instance.CurrentPlaceholder = instance.Placeholders.FirstOrDefault(placeholder => placeholder.Guid == m.GetValue<Guid>(nameof(instance.CurrentPlaceholder)));
                })
                .Action(null, (m, instance) =>
                {
                  // The restoration trigger is set after the properties and lists are read, so the
                  // representation tree is rebuilt from the loaded placeholders and constraints.
                  instance.RestorationTrigger = m.GetValue<ViewsetWorkspaceHelperDto>(nameof(ViewsetInfo), MetaDataMapper);
                });
    }

    /// <summary>
    /// Initializes the mapper.
    /// </summary>
    [MapperInitialization]
    private static void InitializeMapper()
    {
      // The nested viewset DTO map is defined before the workspace maps that read
      // ViewsetWorkspaceHelperDto values.
      ViewsetWorkspaceHelperDto.DefineNestedClassMapV1();
      DefineMapV1();
      DefineMapV2();
      DefineMapV3();
      DefineMapV4();
    }
    #endregion

    #region Viewset Data

    /// <summary>
    /// Gets or sets the viewset information of the workspace.
    /// </summary>
    protected ViewsetWorkspaceHelperDto ViewsetInfo
    {
      get => (ViewsetWorkspaceHelperDto)this.ExecuteWithProcessLock(this.GetViewsetInfo);

      // Clearing and adding run under the process lock so readers never see a half-replaced list.
      set => this.ExecuteWithProcessLock(data =>
      {
        // The workspace holds at most one viewset info entry. Assigning null leaves the list
        // empty.
        this.ViewsetInformation.Clear();

        if (value != null)
        {
          this.ViewsetInformation.Add(value);
        }

        return null;
      });
    }

    /// <summary>
    /// Layout restoration trigger.
    /// <para>
    ///   In case it is set, the representation tree of the layout is recreated
    ///   in a way similar to a session restoration procedure.
    /// </para>
    /// </summary>
    protected ViewsetWorkspaceHelperDto RestorationTrigger
    {
      get => this.ViewsetInfo;
      set => this.ExecuteWithProcessLock(data =>
      {
        // Assigning a value rebuilds the tree rather than storing it. The getter returns the
        // current ViewsetInfo, not the value that was assigned.
        this.CreateRepresentationTreeOnSessionRestore(value);

        return null;
      });
    }

    /// <summary>
    /// Performs a layout calculation in order to provide the orderposition for restoration of the viewset.
    ///  It is utilizing a very similar calculation approach that is used in the viewset creation process.
    /// </summary>
    /// <param name="viewsetData">The meta data of the viewset.</param>
    /// <param name="treeNode">A <see cref="TreeNode{T}"/> including an <see cref="IMediaFrameModel"/>
    /// instance or an <see cref="IPlaceholderModel"/> instance.</param>
    /// <param name="expandedConstraints">All expanded constraints
    /// that described the layout of <paramref name="viewsetData"/></param>
    /// <returns>A tuple of order position and <see cref="LayoutConstraint"/>
    /// that is fitting to <paramref name="treeNode"/>'s inner object (e.g. <see cref="IMediaFrameModel"/> instance)</returns>
    private static IEnumerable<KeyValuePair<int, LayoutConstraint>>
      PerformOrderPositionRestorationCalculation(
        ViewsetDto viewsetData,
        TreeNode<LightDeskMediaData> treeNode,
        IDictionary<int, LayoutConstraint> expandedConstraints)
    {
      // Retrieved constraint equals to meta data that are saved in kDTX.
      var matchingConstraintsInformation = new List<KeyValuePair<int, LayoutConstraint>>();

      //If the frame is not in the layout due to it's free roaming state,
      // there is no layout constraint and so we do not need to search for fitting order positions.
      if (treeNode.Data.Constraint == null)
      {
        // A frame without a constraint is not in the layout, so it gets no order position. The
        // empty list is only returned to callers in that case.
        return matchingConstraintsInformation;
      }

      // A node matches a slot only if all four bounding box values agree within AlmostEqual
      // tolerance. Several slots can match, so the result may hold more than one order position.
      matchingConstraintsInformation.AddRange(expandedConstraints.Where(item =>
        treeNode.Data.Constraint != null &&
        treeNode.Data.Constraint.BoundingBox.Location.X.AlmostEqual(item.Value.BoundingBox.Location.X) &&
        treeNode.Data.Constraint.BoundingBox.Location.Y.AlmostEqual(item.Value.BoundingBox.Location.Y) &&
        treeNode.Data.Constraint.BoundingBox.Size.Width.AlmostEqual(item.Value.BoundingBox.Size.Width) &&
        treeNode.Data.Constraint.BoundingBox.Size.Height.AlmostEqual(item.Value.BoundingBox.Size.Height)));

      if (!matchingConstraintsInformation.Any())
      {
        //The viewset could have been scaled
        var restorationFactor = viewsetData.TotalSize.Width;

        // Fallback when no slot matches exactly, treating the saved constraint as scaled by the
        // viewset's total width. Location and size are each multiplied by the factor once, so
        // with a factor of 2 a saved X of 0.1 matches a slot at 0.2 and a saved width of 0.1
        // matches 0.2.
        matchingConstraintsInformation.AddRange(expandedConstraints.Where(item =>
          treeNode.Data.Constraint != null &&
          (treeNode.Data.Constraint.BoundingBox.Location.X * restorationFactor)
            .AlmostEqual(item.Value.BoundingBox.Location.X) &&
          (treeNode.Data.Constraint.BoundingBox.Location.Y * restorationFactor)
            .AlmostEqual(item.Value.BoundingBox.Location.Y) &&
          (treeNode.Data.Constraint.BoundingBox.Size.Width * restorationFactor)
            .AlmostEqual(item.Value.BoundingBox.Size.Width) &&
          (treeNode.Data.Constraint.BoundingBox.Size.Height * restorationFactor)
            .AlmostEqual(item.Value.BoundingBox.Size.Height)));
      }

      // Reaching here with no match in either pass means the saved constraints and the viewset
      // meta data disagree.
      Assertion.IsTrue(matchingConstraintsInformation.Any(),
        "The loaded list of layout constraints and the meta data for the viewset do not match. There is no layout constraint with fitting positioning data.");

      if (treeNode.Data.RepresentsPlaceholder())
      {
        // A placeholder must land on its own saved order position among the matches. Frames carry
        // no such check, so they take whichever match comes first.
        Assertion.IsTrue(
          matchingConstraintsInformation.Any(keyValuePair => keyValuePair.Key == treeNode.Data.Placeholder.OrderPosition),
          "The loaded list of layout constraints and the meta data for the viewset do not match. There is no layout constraint with fitting order position for a placeholder.");
      }

      // The node's constraint is replaced by the bounding box of the first match, keeping its item
      // guid. On the scaled path this stores the slot's geometry, not the saved one.
      treeNode.Data.Constraint =
        new LayoutConstraint(treeNode.Data.Constraint.ItemGuid, matchingConstraintsInformation.First().Value.BoundingBox);
      return matchingConstraintsInformation;
    }

    /// <summary>
    /// Creates tree nodes of the given sets of data.
    /// </summary>
    /// <param name="frames">All <see cref="IMediaFrameModel"/> instances that represent <see cref="FrameDto"/> instances hosted by the currently loaded viewset.</param>
    /// <param name="layoutConstraints">The layout constraints of the leaves in the tree in order to reconstruct the viewset.</param>
    /// <param name="expandedConstraints">The expanded constraints (that means only layout constraints belonging to leaves, placeholders, etc.) calculated with meta data.</param>
    /// <param name="viewsetContainer">The parent viewset container.</param>
    /// <param name="viewsetData">The viewset meta data which are expanded into the layout constraint of each leaf.</param>
    /// <param name="viewsetFrameGuids">A list of <see cref="IIdentifyable.Guid"/> included in the loaded viewset data <see cref="ViewsetDto"/>.</param>
    /// <param name="treeNodesToBeAdded">A container for <see cref="TreeNode{T}"/> instances which are not represented within the loaded <paramref name="viewsetData"/> are put within to be added later.</param>
    /// <returns>The tree nodes to be added which are located elsewhere than the viewset.</returns>
    private static ICollection<TreeNode<LightDeskMediaData>> CreateTreeNodesForFramesOnSessionRestore(
      ICollection<IMediaFrameModel> frames,
      ICollection<LayoutConstraint> layoutConstraints,
      IDictionary<int, LayoutConstraint> expandedConstraints,
      TreeNode<LightDeskMediaData> viewsetContainer,
      ViewsetDto viewsetData,
      ICollection<Guid> viewsetFrameGuids,
      ICollection<TreeNode<LightDeskMediaData>> treeNodesToBeAdded)
    {
      var viewsetContainerHasValue = viewsetContainer != null;

      // Works on a snapshot-free collection by always taking the first element and removing it at
      // the end, so the loop ends only once every frame is handled.
      while (frames.Any())
      {
        // We remove one at a time in each loop, otherwise we risk an invalidated enumerator.
        var frame = frames.First();

        var node = new TreeNode<LightDeskMediaData>
        {
          Data = new LightDeskMediaData
          {
            Frame = frame,
            Model = frame.MediaRoot,
            // If there is no constraint available the frame is probably in free roaming mode
            Constraint = layoutConstraints.FirstOrDefault(constraint => constraint.ItemGuid == frame.Guid)
          }
        };

        // Removing the consumed constraint keeps it from being matched again by a later frame or
        // placeholder with the same guid. When no constraint was found, null is passed and nothing
        // is removed.
        layoutConstraints.Remove(node.Data.Constraint);

        // Frames join the viewset container only if a viewset is loaded and it lists the frame's
        // guid. Everything else is collected for placement elsewhere.
        var belongsToViewset = viewsetContainerHasValue && viewsetFrameGuids.Contains(frame.Guid);

        if (belongsToViewset)
        {
          //Calculate order position and insert the frame into the layout grid using the LayoutGridContainer.
          var constraintInfo = PerformOrderPositionRestorationCalculation(viewsetData, node, expandedConstraints);

          // The calculation returns at least one entry only for viewset members with a
          // constraint; a viewset frame with no constraint gets no order position.
          if (constraintInfo.Any())
          {
            node.Data.AdditionalData[KeyAdditionalDataOrderPosition] = constraintInfo.First().Key;
          }

          viewsetContainer.Add(node);
        }
        else
        {
          treeNodesToBeAdded.Add(node);
        }

        // The frame is removed only after its node is built. The caller's collection is emptied by
        // this method.
        frames.Remove(frame);
      }

      // The same collection passed in is returned, now holding the nodes outside the viewset.
      return treeNodesToBeAdded;
    }

    /// <summary>
    /// Creates tree nodes of the given sets of data.
    /// </summary>
    /// <param name="placeholders">All <see cref="IPlaceholderModel"/> instances that represent <see cref="PlaceHolderDto"/> instances hosted by the currently loaded viewset.</param>
    /// <param name="layoutConstraints">The layout constraints of the leaves in the tree in order to reconstruct the viewset.</param>
    /// <param name="expandedConstraints">The expanded constraints (that means only layout constraints belonging to leaves, placeholders, etc.) calculated with meta data.</param>
    /// <param name="viewsetContainer">The parent viewset container.</param>
    /// <param name="viewsetData">The <see cref="ViewsetDto"/> instance which contains layout data.</param>
    /// <param name="treeNodesToBeAdded">A container for <see cref="TreeNode{T}"/> instances which are not represented within the loaded <paramref name="viewsetData"/> are put within to be added later.</param>
    /// <returns>The tree nodes to be added which are located elsewhere than the viewset.</returns>
    private static IEnumerable<TreeNode<LightDeskMediaData>> CreateTreeNodesForPlaceholdersOnSessionRestore(
      ICollection<IPlaceholderModel> placeholders,
      ICollection<LayoutConstraint> layoutConstraints,
      IDictionary<int, LayoutConstraint> expandedConstraints,
      TreeNode<LightDeskMediaData> viewsetContainer,
      ViewsetDto viewsetData,
      ICollection<TreeNode<LightDeskMediaData>> treeNodesToBeAdded)
    {
      var viewsetContainerHasValue = viewsetContainer != null;
      var viewsetGuid = viewsetContainerHasValue ? viewsetContainer.Data.Model.Guid : Guid.Empty;

      while (placeholders.Any())
      {
        // We remove one at a time in each loop, otherwise we risk an invalidated enumerator.
        var placeholder = placeholders.First();

        var node = new TreeNode<LightDeskMediaData>
        {
          Data = new LightDeskMediaData
          {
            Placeholder = placeholder,
            Constraint = layoutConstraints.FirstOrDefault(constraint => constraint.ItemGuid == placeholder.Guid)
          }
        };

        // The consumed constraint is removed so each constraint belongs to at most one node, as in
        // the frame pass.
        layoutConstraints.Remove(node.Data.Constraint);

        // Placeholders are tied to the viewset by their host model guid, not by a guid list.
        // Without a container the guid is Guid.Empty and every placeholder is set aside.
        if (viewsetContainerHasValue && placeholder.ViewsetHostModelGuid == viewsetGuid)
        {
          var constraintInfo = PerformOrderPositionRestorationCalculation(viewsetData, node, expandedConstraints);
          // As with frames, the first matching slot's key becomes the order position; without a
          // constraint the placeholder keeps its saved position.
          node.Data.AdditionalData[KeyAdditionalDataOrderPosition] = constraintInfo.Any() ? constraintInfo.First().Key : placeholder.OrderPosition;

          viewsetContainer.Add(node);
        }
        else
        {
          treeNodesToBeAdded.Add(node);
        }

        // The caller's placeholder collection is drained by this loop.
        placeholders.Remove(placeholder);
      }

      return treeNodesToBeAdded;
    }
    #endregion
  }
}
