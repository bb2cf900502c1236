/*
 * Holds construction and session restore for the light desk workspace model, which arranges media
 * frames and placeholders in a tree of layout nodes. After a session is restored,
 * CreateRepresentationTreeOnSessionRestore rebuilds that tree from the stored frames, placeholders
 * and layout constraints. The viewset comes either from saved viewset info or, for sessions
 * without it, from a scan-model lookup over the frames. GetViewsetInfo goes the other way and
 * collects the frame guids under the first viewset container for saving. CalculatePermutation
 * turns a partial map of position moves into a full mapping of positions, and the public
 * properties take Lock around their backing values.
 */
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using Size = System.Windows.Size;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Tools;
using Evvovik.MediaDisplay.Resources.Properties;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Evvovik.Business.MediaDisplay
{
  /// <summary>
  ///   Implementation of the <see cref="ILightDeskWorkspaceModel"/> interface. It manages the
  ///   existing media frames in the lightdesk and the layout of placeholders.
  /// </summary>
  public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
  {
    #region Initialization/Discard

    /// <summary>
    /// MEF builds the model through this constructor. It passes the fixed type names and the
    /// friendly name to the base class, then sets the starting state: an empty tree, no
    /// placeholders or constraints, automatic layout requests on, a completed layout state, the
    /// default visible size and the injected default template.
    /// </summary>
    [ImportingConstructor]
    public LightDeskWorkspaceModel(
        SidexisMediaWorkspaceBaseDIArgs mediaBaseDiArgs,
        Func<LightDeskWorkspaceModel> lightDeskWorkspaceFactory,
        IOwsEventAggregator eventAggregator,
        ILayoutManager layoutManager,
        Func<IProgressSequence> progressSequenceFactory,
        IViewsetQueryService viewsetQueryService,
        IViewsetRepository viewsetRepository,
        IViewsetChangedBroker viewsetChangedBroker,
        IUserInputController userInputController,
        INotifyPropertyChangedListener maximizedFrameChangeListener,
        ILightDeskLayoutTemplate defaultTemplate,
        IMediaFrameVolProjectionMapper mediaFrameVolProjectionMapper,
        IMediaManager mediaManager,
        IPatientManager patientManager) :
        base(mediaBaseDiArgs, mediaFrameVolProjectionMapper, mediaManager, viewsetQueryService, eventAggregator,
            "Lightdesk", "Evvovik",
            Resources.LightDeskFriendlyTypeName)
    {
      _patientManager = patientManager;
      LightDeskWorkspaceFactory = lightDeskWorkspaceFactory;
      EventAggregator = eventAggregator;
      LayoutManager = layoutManager;
      ProgressSequenceFactory = progressSequenceFactory;
      ViewsetRepository = viewsetRepository;
      ViewsetChangedBroker = viewsetChangedBroker;
      UserInputController = userInputController;
      MaximizedFrameChangeListener = maximizedFrameChangeListener;

      // The root only holds empty data and restored nodes are added below it.
      // CreateRepresentationTreeOnSessionRestore and GetViewsetInfo treat a non-empty Children
      // list as a tree that is already built.
      RepresentationTree = new TreeNode<LightDeskMediaData>
      {
          Data = new LightDeskMediaData()
      };

      // Each change to this list raises PropertyChanged for Placeholders, so bindings to the
      // public list see additions and removals without extra calls.
      ProtectedPlaceholders = new ChangeActionList<IPlaceholderModel>(
          () => RaisePropertyChanged(() => Placeholders));

      LayoutConstraints = new List<LayoutConstraint>();

      ProtectedAutoRequestLayout = true;

      ProtectedLayoutState = LayoutState.Completed;
      ProtectedVisibleSize = DefaultVisibleSize;

      ProtectedLayoutTemplate = defaultTemplate;

      // From here on, viewset change broadcasts reach HandleViewsetChanged for this instance.
      ViewsetChangedBroker.Changed += HandleViewsetChanged;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Rebuilds the tree once after a session restore and returns at once if the tree already has
    /// children or there are neither frames nor placeholders. It works on copies of MediaFrames,
    /// Placeholders and LayoutConstraints, so the steps that clear or prune them leave the stored
    /// lists alone until LayoutConstraints is refilled at the end.
    /// </summary>
    private void CreateRepresentationTreeOnSessionRestore(
        ViewsetWorkspaceHelperDto viewsetWorkspaceHelper)
    {
      if (RepresentationTree.Children.Count != 0)
        return;

      var frames = new List<IMediaFrameModel>(MediaFrames);
      var placeholders = new List<IPlaceholderModel>(Placeholders);
      var layoutConstraints = new List<LayoutConstraint>(LayoutConstraints);

      if (!frames.Any() && !placeholders.Any())
        return;

      // Every restored frame gets the default padding, whether or not a viewset is found.
      frames.ForEach(frame => frame.Padding = DefaultPadding);

      Guid viewsetGuid;
      // The viewset guid comes from the saved helper when there is one. Without a helper, a guess
      // from the stored constraints is tried only if constraints exist, and Guid.Empty means no
      // viewset.
      if (viewsetWorkspaceHelper == null)
      {
        if (layoutConstraints.Any())
        {
          // On failure this returns null and also empties the local placeholders and
          // layoutConstraints copies, so the restore goes on with frames only and no constraints.
          viewsetWorkspaceHelper = TryCreateViewsetWorkspaceHelperForOutdatedSessions(
              frames, placeholders, layoutConstraints);
          viewsetGuid = viewsetWorkspaceHelper?.ViewsetGuid ?? Guid.Empty;
        }
        else
        {
          viewsetGuid = Guid.Empty;
        }
      }
      else
      {
        viewsetGuid = viewsetWorkspaceHelper.ViewsetGuid;
      }

      TreeNode<LightDeskMediaData> viewsetContainer = null;
      IDictionary<int, LayoutConstraint> transpositions = null;
      ViewsetDto viewset = null;
      bool hasViewset = Guid.Empty != viewsetGuid;

      if (hasViewset)
      {
        // If expansion fails the viewset is dropped: ViewsetInfo is cleared and its placeholders
        // are discarded, while the frames are still passed on without a container.
        var expandedViewset = TryExpandViewset(viewsetGuid);
        if (expandedViewset == null)
        {
          Logger.Warn("The viewset data to be loaded is invalid. It might have been deleted since last usage. Remove viewset from light desk workspace.");
          ViewsetInfo = null;
          hasViewset = false;
          placeholders.Clear();
        }
        else
        {
          viewset = expandedViewset.Viewset;
          // Media and placeholder constraints are merged into one map keyed by position, and
          // ToDictionary throws ArgumentException if both sets share a key.
          transpositions = expandedViewset.MediaConstraints
              .Concat(expandedViewset.PlaceholderConstraints)
              .ToDictionary(item => item.Key, item => item.Value);

          viewsetContainer = new TreeNode<LightDeskMediaData>
          {
              Data = new LightDeskMediaData
              {
                  Model = expandedViewset.ScanModel
              }
          };

          // The container reuses a stored constraint for the scan model's guid, or gets a new one
          // from the viewset's Roi, so it keeps its earlier placement when it had one.
          viewsetContainer.Data.Constraint = layoutConstraints.FirstOrDefault(
              constraint => constraint.ItemGuid == viewsetContainer.Data.Model.Guid);
          if (viewsetContainer.Data.Constraint == null)
          {
            viewsetContainer.Data.Constraint =
                new LayoutConstraint(viewsetContainer.Data.Model.Guid, expandedViewset.Roi);
            layoutConstraints.Add(viewsetContainer.Data.Constraint);
          }
          viewsetContainer.Data.AdditionalData[KeyAdditionalDataIsSessionRestoredViewset] = true;
          // The container's constraint is taken out of the list handed to the child-node builders
          // below, but the container node keeps it, and the traversal further down adds it back.
          layoutConstraints.Remove(viewsetContainer.Data.Constraint);
        }
      }

      // With a viewset, its container is the seed node for the frame builder, whose result then
      // feeds the placeholder builder; only the nodes returned by the placeholder step are
      // attached to the root.
      var initialNodes = hasViewset
          ? new List<TreeNode<LightDeskMediaData>> { viewsetContainer }
          : new List<TreeNode<LightDeskMediaData>>();

      var frameNodes = CreateTreeNodesForFramesOnSessionRestore(frames, layoutConstraints,
          transpositions, viewsetContainer, viewset, viewsetWorkspaceHelper?.FrameGuids,
          initialNodes);

      foreach (var node in CreateTreeNodesForPlaceholdersOnSessionRestore(placeholders,
          layoutConstraints, transpositions, viewsetContainer, viewset, frameNodes))
      {
        RepresentationTree.Add(node);
      }

      // The constraint list is rebuilt from the finished tree in traversal order. Constraints
      // whose item ended up without a node are dropped, and nodes without a constraint are
      // skipped.
      layoutConstraints.Clear();
      RepresentationTree.Traverse((treeNode, input, output) =>
      {
        var constraint = treeNode?.Data?.Constraint;
        if (constraint != null)
          layoutConstraints.Add(constraint);
      }, layoutConstraints, layoutConstraints);

      // LayoutConstraints is a get-only list, so it is refilled in place rather than replaced.
      LayoutConstraints.Clear();
      LayoutConstraints.AddRange(layoutConstraints);

      // With a restored viewset and automatic layout on, the viewset change handling runs directly
      // for this guid at the current element's order position, so the viewset layout is applied
      // right after the tree is built.
      if (hasViewset && AutoRequestLayout)
      {
        PerformHandleViewsetChanged(new ViewsetChangedPayload(viewsetGuid,
            TryGetOrderPositionOfCurrentElement(), false));
      }
    }

    /// <summary>
    /// Records viewset info for saving. A new helper is appended to ViewsetInformation before it is
    /// filled, and the list is cleared first only when the tree has children. The same instance is
    /// returned and stored, so later assignments show in both.
    /// </summary>
    private ViewsetWorkspaceHelperDto GetViewsetInfo(object data)
    {
      var viewsetInfo = new ViewsetWorkspaceHelperDto();
      if (RepresentationTree.Children.Count != 0)
        ViewsetInformation.Clear();
      ViewsetInformation.Add(viewsetInfo);

      // Only the first viewset container counts; with none, the helper is returned with its
      // default values.
      var viewsetContainer = GetViewsetContainers().FirstOrDefault();
      if (viewsetContainer == null)
        return viewsetInfo;

      var frameGuidsForViewset = new List<Guid>();
      // Every node below the container that holds a frame adds its frame guid, in traversal order.
      viewsetContainer.Traverse((treeNode, input, output) =>
      {
        if (treeNode.Data.Frame != null)
          frameGuidsForViewset.Add(treeNode.Data.Frame.Guid);
      }, frameGuidsForViewset, frameGuidsForViewset);

      // An empty container with no placeholders at all is saved as no viewset, while a container
      // with only placeholders still records its guid with an empty frame list.
      if (!frameGuidsForViewset.Any() && !Placeholders.Any())
        return viewsetInfo;

      viewsetInfo.FrameGuids = frameGuidsForViewset;
      viewsetInfo.ViewsetGuid = viewsetContainer.Data.Model.Guid;
      return viewsetInfo;
    }

    /// <summary>
    ///   This method is called after the workspace model has been restored from a session. The rolled
    ///   out session workspace model will be defined just with the frames that are visible in the
    ///   lightdesk (maximized frame or representation tree) and their existing layout constraints.
    ///   As the representation tree is not persisted the most recently visible viewset will have
    ///   to be guessed from the outdated layout constraints. The method will request the scan model
    ///   instances from the database.
    /// </summary>
    /// <param name="frames">
    ///   The frames that are currently visible on the lightdesk, either in maximized view or in
    ///   the representation tree.
    /// </param>
    /// <param name="layoutConstraints">
    ///   The list containing the layout constraints for items that are being displayed in the
    ///   lightdesk.
    /// </param>
    /// <returns>
    ///   The most recent viewset info or null if the information could not be completely recovered
    ///   from the layout constraints.
    /// </returns>
    private ViewsetWorkspaceHelperDto TryCreateViewsetWorkspaceHelperForOutdatedSessions(
        ICollection<IMediaFrameModel> frames,
        ICollection<IPlaceholderModel> placeholders,
        ICollection<LayoutConstraint> layoutConstraints)
    {
      var viewsetWorkspaceHelper = new ViewsetWorkspaceHelperDto();
      var mediaBaseModels = new List<IMediaBaseModel>();

      // Walks the stored constraints in order and keeps only those that belong to one of the given
      // frames, collecting each such frame's guid and media root for the lookup.
      foreach (var layoutConstraint in LayoutConstraints)
      {
        var frame = frames.FirstOrDefault(current =>
            current.Guid == layoutConstraint.ItemGuid);
        if (frame == null) continue;

        viewsetWorkspaceHelper.FrameGuids.Add(frame.Guid);
        mediaBaseModels.Add(frame.MediaRoot);
      }

      var scanModels = ViewsetQueryService.FindViewsetScanModels(mediaBaseModels);
      // Only a single matching scan model identifies the viewset. Zero or several make the guess
      // ambiguous, so the helper is discarded and the caller's placeholders and constraints are
      // cleared.
      if (scanModels.Count == 1)
      {
        viewsetWorkspaceHelper.ViewsetGuid = scanModels[0].Guid;
      }
      else
      {
        viewsetWorkspaceHelper = null;
        placeholders.Clear();
        layoutConstraints.Clear();
      }

      return viewsetWorkspaceHelper;
    }

    /// <summary>
    /// Turns a partial map of position moves into a complete mapping of positions 1 to N, where N
    /// is the media count plus the placeholder count, by chaining entries into closed cycles.
    /// Positions named by no entry map to themselves, and entries are removed from the passed
    /// transpositions. Example: N = 3 and {1→2} give (1,2), then (2,1) closes the cycle, then
    /// (3,3), so the result is {1→2, 2→1, 3→3}.
    /// </summary>
    private static IDictionary<int, int> CalculatePermutation(ExpandedViewset expandedViewset,
        IDictionary<int, int> transpositions)
    {
      var sorting = new Dictionary<int, int>();
      var currentPositions = new HashSet<int>();

      for (int i = 1; i <= expandedViewset.Media.Count + expandedViewset.Placeholders.Count; i++)
      {
        currentPositions.Add(i);
      }
      // Each pass of the outer loop builds one cycle in bin and ends when the first entry's source
      // equals the last entry's target.
      while (currentPositions.Any())
      {
        var bin = new List<Tuple<int, int>>();
        bool removeNext = true;
        while (removeNext)
        {
          bool chainReaction = false;
          Tuple<int, int> nextItem = null;

          // While entries remain, the cycle follows the chain forward from the last target,
          // otherwise backward to an entry ending at the first source, and otherwise closes on
          // itself.
          if (transpositions.Any())
          {
            var lastItem = bin.LastOrDefault();
            if (lastItem == null)
            {
              var info = transpositions.First();
              nextItem = new Tuple<int, int>(info.Key, info.Value);
            }
            else
            {
              int nextIdx;
              if (transpositions.TryGetValue(lastItem.Item2, out nextIdx))
              {
                nextItem = new Tuple<int, int>(lastItem.Item2, nextIdx);
              }
              else
              {
                // Backward step: with {1→2, 3→1}, after (1,2) no entry starts at 2, but 3→1 ends
                // at 1. So (3,1) is put in front, making (3,1),(1,2), and once the map is empty,
                // (2,3) closes the cycle.
                nextIdx = bin.First().Item1;
                var nextInfo = transpositions.Where(info => info.Value == nextIdx).ToList();
                if (nextInfo.Any())
                {
                  if (1 < nextInfo.Count)
                  {
                    // Two entries ending at the same position cannot both lie on one cycle, so the
                    // data is rejected.
                    throw new OwsInvalidDataException(string.Format(
                        "The permutation information contains more than one entry with value {0}.",
                        nextIdx));
                  }
                  nextItem = new Tuple<int, int>(nextInfo[0].Key, nextIdx);
                  chainReaction = true;
                }
              }
            }
            if (nextItem == null)
            {
              // With no way forward or back, the cycle is closed by mapping its last target to its
              // first source.
              nextItem = new Tuple<int, int>(lastItem.Item2, bin.First().Item1);
            }
          }
          else
          {
            var lastItem = bin.LastOrDefault();
            if (lastItem == null)
            {
              // With no entries left and a new cycle, a remaining position is taken as a fixed
              // point mapped to itself.
              int nextIdx = currentPositions.First();
              nextItem = new Tuple<int, int>(nextIdx, nextIdx);
            }
            else
            {
              nextItem = new Tuple<int, int>(lastItem.Item2, bin.First().Item1);
            }
          }

          // Removing the used source keeps an entry from being taken twice, and dropping it from
          // currentPositions lets the outer loop end once each position has a target.
          transpositions.Remove(nextItem.Item1);

          if (chainReaction)
          {
            bin.Insert(0, new Tuple<int, int>(nextItem.Item1, nextItem.Item2));
          }
          else
          {
            bin.Add(new Tuple<int, int>(nextItem.Item1, nextItem.Item2));
          }

          currentPositions.Remove(nextItem.Item1);

          if (bin.First().Item1 == bin.Last().Item2)
            removeNext = false;
        }
        foreach (var tuple in bin)
        {
          // Dictionary.Add throws if a source shows up in two cycles, so a position is assigned
          // only once.
          sorting.Add(tuple.Item1, tuple.Item2);
        }
      }
      return sorting;
    }

    #endregion

    #region Properties

    /// <summary>
    ///   The model of the representation tree.
    /// </summary>
    /// <value>The root node of the representation tree.</value>
    protected TreeNode<LightDeskMediaData> RepresentationTree { get; }

    protected Func<LightDeskWorkspaceModel> LightDeskWorkspaceFactory { get; }

    protected IOwsEventAggregator EventAggregator { get; }

    protected ILayoutManager LayoutManager { get; }

    protected Func<IProgressSequence> ProgressSequenceFactory { get; }

    protected IViewsetRepository ViewsetRepository { get; }

    protected IViewsetChangedBroker ViewsetChangedBroker { get; }

    protected IUserInputController UserInputController { get; }

    protected INotifyPropertyChangedListener MaximizedFrameChangeListener { get; }

    /// <summary>
    /// Stored constraints for items on the light desk; session restore rebuilds this list from the
    /// tree in traversal order.
    /// </summary>
    protected List<LayoutConstraint> LayoutConstraints { get; }

    /// <summary>
    /// Filled by GetViewsetInfo: each call appends a helper, and earlier ones are kept unless the
    /// tree has children.
    /// </summary>
    protected IList<ViewsetWorkspaceHelperDto> ViewsetInformation { get; } =
        new List<ViewsetWorkspaceHelperDto>();

    protected LayoutableView LightDeskWorkspaceView { get; set; }

    /// <summary>
    ///   Gets a value indicating whether the layout table view is in registration.
    /// </summary>
    /// <value>
    ///   <c>True</c> if it is in registration; otherwise, <c>false</c>.
    /// </value>
    protected bool IsLayoutTableViewInRegistration { get; set; }

    /// <summary>
    /// Only a real change of the flag is stored and logged, so repeated sets with the same value
    /// produce no log entries.
    /// </summary>
    protected bool IsLayoutOngoing
    {
      get { return _isLayoutOngoing; }
      set
      {
        if (value==_isLayoutOngoing)
          return;
        _isLayoutOngoing = value;

        Logger.DebugFormat($"Set {nameof(IsLayoutOngoing)} to {value}.");
      }
    }

    /// <summary>
    /// While a layout is in progress no exportable views are reported. The flag is read under Lock,
    /// and the base list is fetched outside it.
    /// </summary>
    public override IEnumerable<ExportableImageViewInfo> ExportableImageViewInfo
    {
      get
      {
          bool isLayoutOngoing;
          lock (Lock)
          {
              isLayoutOngoing = IsLayoutOngoing;
          }
          if (!isLayoutOngoing)
          {
              return base.ExportableImageViewInfo;
          }
          Logger.Debug("Get ExportableImageViewInfo in IsLayoutOngoing");
          return Enumerable.Empty<ExportableImageViewInfo>();
      }
    }

    #region ThreadSafe Properties

    protected MaximizedFrameInfo RestoreMaximizedFrameInfo { get; set; }

    /// <summary>
    /// Reads and writes go through Lock. The setter returns early on an unchanged reference and
    /// raises PropertyChanged after leaving the lock, so handlers do not run while it is held.
    /// </summary>
    public IMediaFrameModel MaximizedFrame
    {
      get
      {
        lock (Lock)
        {
          return ProtectedMaximizedFrame;
        }
      }
      protected set
      {
        lock (Lock)
        {
          if (value == ProtectedMaximizedFrame)
            return;
          ProtectedMaximizedFrame = value;
        }
        RaisePropertyChanged(() => MaximizedFrame);
      }
    }

    protected bool ProtectedAutoRequestLayout { get; set; }

    protected ILightDeskLayoutTemplate ProtectedLayoutTemplate { get; set; }

    protected ChangeActionList<IPlaceholderModel> ProtectedPlaceholders { get; }

    protected IPlaceholderModel ProtectedCurrentPlaceholder { get; set; }

    protected Size ProtectedVisibleSize { get; set; }

    /// <summary>
    /// A lock object apart from Lock, so holding one does not block code that takes the other.
    /// </summary>
    protected object ProcessLock { get; } = new object();

    protected bool ProtectedIsClosing { get; set; }

    protected bool ProtectedIsOverlayInUse { get; set; }

    protected LayoutState ProtectedLayoutState { get; set; }

    protected IMediaFrameModel ProtectedMaximizedFrame { get; set; }

    /// <summary>
    /// Access goes through Lock, but unlike MaximizedFrame, setting it raises no change
    /// notification.
    /// </summary>
    public IMediaWorkspacePrototypeExternalDependency PrototypeExternalDependency
    {
      get
      {
        lock (Lock)
        {
          return ProtectedPrototypeExternalDependency;
        }
      }
      protected set
      {
        lock (Lock)
        {
          ProtectedPrototypeExternalDependency = value;
        }
      }
    }

    protected IMediaWorkspacePrototypeExternalDependency ProtectedPrototypeExternalDependency { get; set; }

    /// <summary>
    /// Guarded by Lock in the same way, also without a change notification.
    /// </summary>
    public IMediaWorkspaceInstanceExternalDependency InstanceExternalDependency
    {
      get
      {
        lock (Lock)
        {
          return ProtectedInstanceExternalDependency;
        }
      }
      protected set
      {
        lock (Lock)
        {
          ProtectedInstanceExternalDependency = value;
        }
      }
    }

    protected IMediaWorkspaceInstanceExternalDependency ProtectedInstanceExternalDependency { get; set; }

    #endregion

    #endregion
  }
}
