/*
 * Drives a tools area view. Tools are sorted by order hint, wrapped as view models and grouped
 * under sections by section key, and the first section's first tool is preselected. Each tool view
 * model carries a callback into ShowTool. ShowTool first asks the open tool whether its view may
 * close, and only then builds the new view through the tool's factory and publishes it as
 * CurrentContent. The close command runs the same check, and CloseRequest fires only after the
 * current tool has closed. Every close check also sets IsAccordionEnabled to its answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Shell.Contracts.ToolsArea;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Weak;
using Evvovik.Sidexis.Presentation.Common;

namespace Evvovik.ToolsArea.Client
{
 public sealed class ToolsAreaViewModel : NotifyPropertyChangedBase
 {
  private IAccordionStateKeeper _accordionStateKeeper;

  private bool _isAccordionEnabled;

  /// <summary>
  /// Seeded in the constructor with an empty handler, so ExecuteCloseToolsArea has a delegate to
  /// invoke before any subscriber is added.
  /// </summary>
  private OwsWeakMulticastDelegate _closeRequest;

  private object _currentContent;

  /// <summary>
  /// The tool whose view is shown, paired with that view. It is null before the first ShowTool and
  /// after a successful close.
  /// </summary>
  private ToolInfoUIElementPair _currentTool;

  private Uri _currentToolIcon;

  private SectionViewModel _selectedSection;

  private readonly ICommand _closeViewCommand;

  private readonly IReadOnlyCollection<SectionViewModel> _toolSections;

  public event Action CloseRequest
  {
   add
   {
    _closeRequest = OwsWeakMulticastDelegateOfType<OwsWeakMulticastDelegate>.CombineUnique(_closeRequest, value);
   }

   remove
   {
    _closeRequest = OwsWeakMulticastDelegateOfType<OwsWeakMulticastDelegate>.Remove(_closeRequest, value);
   }
  }

  public IAccordionStateKeeper AccordionStateKeeper
  {
   get
   {
    return _accordionStateKeeper;
   }
   private set
   {
    CompareSetRaiseProperty(ref _accordionStateKeeper, value, "AccordionStateKeeper");
   }
  }

  public bool IsAccordionEnabled
  {
   get
   {
    return _isAccordionEnabled;
   }
   private set
   {
    CompareSetRaiseProperty(ref _isAccordionEnabled, value, "IsAccordionEnabled");
   }
  }

  public ICommand CloseViewCommand => _closeViewCommand;

  public object CurrentContent
  {
   get
   {
    return _currentContent;
   }
   private set
   {
    if (_currentContent == value)
    {
     return;
    }
    _currentContent = value;
    // Title is raised together with CurrentContent, so bindings re-read it whenever a tool's view
    // changes.
    RaisePropertyChanged("Title");
    RaisePropertyChanged("CurrentContent");
   }
  }

  public SectionViewModel SelectedSection
  {
   get
   {
    return _selectedSection;
   }
   set
   {
    if (_selectedSection == value)
    {
     return;
    }
    _selectedSection = value;
    ToolViewModel toolViewModel = _selectedSection?.Tools?.FirstOrDefault();
    // If the new section is null or has no tools, the field is still updated, but no change
    // notification is raised and ToolIcon keeps its previous value.
    if (toolViewModel == null)
    {
     return;
    }
    _selectedSection.SelectedTool = toolViewModel;
    ToolIcon = toolViewModel.Icon;
    RaisePropertyChanged("Title");
    RaisePropertyChanged("SelectedSection");
   }
  }

  /// <summary>
  /// Example: section "Imaging" with tool "Crop" gives "Imaging  -  Crop", with two spaces on each
  /// side of the dash.
  /// </summary>
  public string Title => SelectedSection.DisplayName + "  -  " + SelectedSection.SelectedTool.DisplayName;

  public Uri ToolIcon
  {
   get
   {
    return _currentToolIcon;
   }
   private set
   {
    CompareSetRaiseProperty(ref _currentToolIcon, value, () => ToolIcon);
   }
  }

  public IReadOnlyCollection<SectionViewModel> ToolSections => _toolSections;

  public ToolsAreaViewModel(IEnumerable<ToolSectionInfo> sections, IEnumerable<ToolInfo> tools, IUserManager userManager, IOwsCategorizedConfiguration owsCategorizedConfiguration)
  {
   _closeRequest = OwsWeakMulticastDelegateOfType<OwsWeakMulticastDelegate>.CombineUnique((OwsWeakMulticastDelegate)null, (Action)delegate
   {
   });
   // OrderBy is stable, so tools with equal OrderHint keep their input order. Where below
   // preserves this order inside each section.
   List<SectionKeyViewModelPair> toolViewModels = tools.OrderBy(tool => tool.OrderHint).Select(CreateViewModel).ToList();
   // A section with no matching tools gets an empty list, and a tool whose SectionKey matches no
   // section appears in no section.
   _toolSections = sections.Select(toolSectionInfo => new SectionViewModel(
    toolSectionInfo.Key.ToString(),
    toolSectionInfo.DisplayName,
    toolViewModels.Where(pair => pair.SectionKey == toolSectionInfo.Key).Select(pair => pair.ViewModel).ToList())).ToList();
   // Goes through the setter so the first tool and its icon are chosen as well. With no sections
   // this is null.
   SelectedSection = ToolSections.FirstOrDefault();
   _closeViewCommand = new OwsUICommand(ExecuteCloseToolsArea, CanExecuteCloseToolsArea);
   AccordionStateKeeper = new AccordionStateKeeper<ToolsAreaAccordionConfiguration>(userManager, owsCategorizedConfiguration);
   IsAccordionEnabled = true;
  }

  private static bool CanCloseTool(ToolInfoUIElementPair tool)
  {
   if (tool == null)
   {
    return true;
   }
   return tool.Tool.CanCloseView(tool.CurrentView);
  }

  private static void CloseTool(ToolInfoUIElementPair tool)
  {
   if (tool == null)
   {
    return;
   }
   tool.Tool.CloseView(tool.CurrentView);
  }

  private bool CanCloseCurrentTool()
  {
   bool result = CanCloseTool(_currentTool);
   // The command's can-execute query also locks the accordion while the open tool refuses to
   // close.
   IsAccordionEnabled = result;
   return result;
  }

  private bool CloseCurrentTool()
  {
   ToolInfoUIElementPair toolInfoUIElementPair = _currentTool;
   bool canClose = CanCloseTool(toolInfoUIElementPair);
   IsAccordionEnabled = canClose;
   if (!canClose)
   {
    return false;
   }
   CloseTool(toolInfoUIElementPair);
   // Cleared so that a later close or switch does not close the same view a second time.
   _currentTool = null;
   return true;
  }

  private bool CanExecuteCloseToolsArea()
  {
   return CanCloseCurrentTool();
  }

  private void ExecuteCloseToolsArea()
  {
   if (!CloseCurrentTool())
   {
    return;
   }
   _closeRequest.Invoke();
  }

  private void ShowTool(ToolInfo tool)
  {
   // If the open tool refuses to close, nothing changes and the factory is not called.
   if (!CloseCurrentTool())
   {
    return;
   }
   UIElement value = tool.ViewFactory();
   _currentTool = new ToolInfoUIElementPair(tool, value);
   CurrentContent = value;
  }

  private SectionKeyViewModelPair CreateViewModel(ToolInfo toolInfo)
  {
   SectionKeyViewModelPair sectionKeyViewModelPair = new SectionKeyViewModelPair();
   sectionKeyViewModelPair.SectionKey = toolInfo.SectionKey;
   // The lambda captures this toolInfo, so each view model's action shows its own tool.
   sectionKeyViewModelPair.ViewModel = new ToolViewModel(toolInfo.Key, toolInfo.DisplayName, () => ShowTool(toolInfo), toolInfo.Icon);
   return sectionKeyViewModelPair;
  }
 }
}
