/*
 * Each layout edit (removing frames or placeholders, scaling, positioning, applying a template)
 * and each setting change runs inside ExecuteWithProcessLock, and most of them hand the work to
 * _layoutEditing. Show attaches the light desk view in two locked phases. It first marks
 * registration as in progress, then creates and registers the view outside the lock. It stores the
 * view only if that mark is still set afterwards, and it undoes any partial registration when
 * cancelled or on an exception.
 */
using System.Collections.Generic;
using VelnoLin.Tools.Context;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Shell.Contracts.Layout;

namespace Evvovik.MediaDisplay.Model
{
  /// <summary>
  /// Manages the <see cref="VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaWorkspaceModel">workspace's</see> media frames.
  /// It aims to display them on a flat 2D surface where they can have custom layout and zoomed, panned or moved individually.
  /// </summary>
  public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
  {
    public override void Remove(IEnumerable<IMediaFrameModel> framesToRemove)
    {
      // The base class removes the frames inside the lock delegate, and the follow-up handling is
      // called only after that delegate has returned.
      ExecuteWithProcessLock(_ => { base.Remove(framesToRemove); return null; }, null);
      HandleFramesRemovedAndReleaseLocks(framesToRemove);
    }

    public void Remove(IEnumerable<IPlaceholderModel> placeholdersToRemove)
    {
      ExecuteWithProcessLock(_ => { 
          foreach (var placeholder in placeholdersToRemove)
              _layoutEditing.Remove(placeholder);
          return null;
      }, null);
    }

    public void RequestLayout()
    {
      PerformRequestLayout(false);
    }
    
    public void ScaleFrame(IMediaFrameModel frame, double delta)
    {
      ExecuteWithProcessLock(_ => { _layoutEditing.ScaleFrame(frame, delta); return null; }, null);
    }

    public void ScalePlaceholder(IPlaceholderModel placeholder, double delta)
    {
      ExecuteWithProcessLock(_ => { _layoutEditing.ScalePlaceholder(placeholder, delta); return null; }, null);
    }

    public void SetFramePosition(IMediaFrameModel frame, double xPosition, double yPosition)
    {
      ExecuteWithProcessLock(_ => { _layoutEditing.SetFramePosition(frame, xPosition, yPosition); return null; }, null);
    }

    public void SetLayout(ILightDeskLayoutTemplate layoutTemplate)
    {
      // The template is checked before the lock is taken, so a null template fails without
      // entering the locked section.
      Assertion.NotNull(layoutTemplate, () => layoutTemplate);
      
      var temp = layoutTemplate;
      ExecuteWithProcessLock(_ =>
      {
        // The template is stored, applied, and the frame display shape adjusted all in one locked
        // call, so the shape adjustment runs against the layout just applied.
        this.LayoutTemplate = layoutTemplate;
        _layoutEditing.ApplyLayoutTemplate(temp);
        AdjustFrameDisplayShape();
        return null;
      }, null);
    }

    public void SetPlaceholderPosition(IPlaceholderModel placeholder, double xPosition, double yPosition)
    {
      ExecuteWithProcessLock(_ => {
          _layoutEditing.SetPlaceholderPosition(placeholder, xPosition, yPosition);
          return null;
      }, null);
    }

    public void SetPrototypeExternalDependency(IMediaWorkspacePrototypeExternalDependency externalDependency)
    {
      ExecuteWithProcessLock(_ => { this.PrototypeExternalDependency = externalDependency; return null; }, null);
    }

    public void SetTypeNames(string logicalTypeName, string logicalCategoryName)
    {
      ExecuteWithProcessLock(_ => {
        this.LogicalTypeName = logicalTypeName;
        this.LogicalCategoryName = logicalCategoryName;
        return null;
      }, null);
    }

    public void SetViewFocus(ViewFocusState info)
    {
      // ActiveFrame is read once before locking, and that captured frame is the one updated. With
      // no active frame, neither the focus state nor the common commands are touched.
      var frame = ActiveFrame;
      if (frame == null)
        return;
      ExecuteWithProcessLock(_ =>
      {
          frame.ViewFocusState = info;
          RequestCommonCommandsUpdate();
          return null;
      }, null);
    }

    public override bool ShouldBePersisted() => true;

    public override void Show()
    {
      // These flags record how far Show has progressed, so the catch block undoes only the steps
      // that actually happened.
      bool viewCreationRequired = false;
      bool registrationCancelled = false;
      bool viewAssigned = false;
      bool viewRegistered = false;
      bool registrationStarted = false;
      LayoutableView layoutableView = null;

      try
      {
        lock (ExclusiveAccessWithProcessLock)
        {
          // A Show already in progress wins, and this call returns without creating or registering
          // anything.
          if (IsLayoutTableViewInRegistration)
            return;

          layoutableView = LightDeskWorkspaceView;
          if (layoutableView == null)
            viewCreationRequired = true;

          // From here until the second lock, the flag blocks concurrent Show calls. If other code
          // clears it meanwhile, this call treats the registration as cancelled.
          IsLayoutTableViewInRegistration = true;
          registrationStarted = true;
        }

        if (viewCreationRequired)
        {
          // A view model and view are built only when no view exists yet; otherwise the existing
          // view is registered again.
          var lightDeskWorkspaceViewModel = _lightDeskWorkspaceViewModelFactory();
          lightDeskWorkspaceViewModel.Model = this;
          _lightDeskViewModel = lightDeskWorkspaceViewModel;
        
          layoutableView = new LayoutableView(new LightDeskWorkspaceView(_mediaDropHelper) { DataContext = lightDeskWorkspaceViewModel }, ContextCategory.WorkspaceContext, _helpManager, null);
          layoutableView.SetHelpContext(Help.HelpFilename, Help.LightDeskTopic, "", Help.DefaultNavigator);
        }

        // Registration runs outside the lock, so only the in-progress flag keeps a second Show
        // from registering another view.
        LayoutManager.RegisterView(layoutableView);
        TryRegisterCommonCommands(layoutableView);
        viewRegistered = true;

        lock (ExclusiveAccessWithProcessLock)
        {
          // The view is stored, and the flag cleared, only if nobody cancelled the registration
          // during the unlocked step.
          if (IsLayoutTableViewInRegistration)
          {
            LightDeskWorkspaceView = layoutableView;
            viewAssigned = true;
            IsLayoutTableViewInRegistration = false;
          }
          else
            registrationCancelled = true;
        }

        if (registrationCancelled)
        {
          // Resetting viewRegistered first keeps the catch block from unregistering the view a
          // second time if the cleanup below throws.
          viewRegistered = false;
          UnregisterCommonCommands(layoutableView);
          LayoutManager.TryUnregisterView(layoutableView);
        }
      }
      catch
      {
        // The flag is reset only when this call set it and it was neither committed nor cleared by
        // a cancellation.
        if (registrationStarted && !viewAssigned && !registrationCancelled)
        {
          lock (ExclusiveAccessWithProcessLock)
            IsLayoutTableViewInRegistration = false;
        }

        if (viewAssigned)
        {
          lock (ExclusiveAccessWithProcessLock)
            LightDeskWorkspaceView = null;
        }

        if (viewRegistered)
        {
          base.UnregisterCommonCommands(layoutableView);
          LayoutManager.UnregisterView(layoutableView);
        }
        // The original exception is rethrown after cleanup, keeping its stack trace.
        throw;
      }
    }
  }
}
