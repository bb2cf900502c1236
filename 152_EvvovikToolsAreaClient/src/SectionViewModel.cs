using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Tools.Types;

namespace Evvovik.ToolsArea.Client
{
    /// <summary>
    ///     Represents a section in the UI.
    /// </summary>
    public class SectionViewModel : NotifyPropertyChangedBase, IAccordionItemId
    {
        private ToolViewModel _selectedTool;

        private readonly string key;

        private readonly string displayName;

        private readonly IReadOnlyList<ToolViewModel> tools;

        /// <summary>
        ///     Creates a new instance of type <see cref="SectionViewModel" />.
        /// </summary>
        /// <param name="displayName"></param>
        /// <param name="tools"></param>
        [Obsolete("Use the constructor that accepts an unique key!")]
        public SectionViewModel(string displayName, IReadOnlyList<ToolViewModel> tools) : this("Unspecified", displayName, tools)
        {
        }

        /// <summary>
        ///     Creates a new instance of type <see cref="SectionViewModel" />.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="displayName"></param>
        /// <param name="tools"></param>
        public SectionViewModel(string key, string displayName, IReadOnlyList<ToolViewModel> tools)
        {
            this.key = key;
            this.displayName = displayName;
            this.tools = tools;
        }

        /// <summary>
        ///     The unique key of this section ViewModel.
        /// </summary>
        public string Key
        {
            get { return key; }
        }

        /// <summary>
        ///     Gets the name of this section.
        /// </summary>
        public string DisplayName
        {
            get { return displayName; }
        }

        /// <summary>
        ///     Gets the name of this section incl. the selected tool.
        /// </summary>
        public string Title
        {
            // Yields only the section name if no tool is selected.
            get { return SelectedTool == null ? DisplayName : DisplayName + "  -  " + SelectedTool.DisplayName; }
        }

        /// <summary>
        ///     Gets the tools of this section.
        /// </summary>
        public IReadOnlyList<ToolViewModel> Tools
        {
            get { return tools; }
        }

        /// <summary>
        ///     Gets or sets the selected tool of this section.
        /// </summary>
        public ToolViewModel SelectedTool
        {
            get { return _selectedTool; }
            set
            {
                // Selecting a tool both notifies the UI and runs its show command. Assigning null
                // clears the selection without running anything.
                _selectedTool = value;
                RaisePropertyChanged("SelectedTool");
                // Title depends on SelectedTool, so it must be re-raised here or the header keeps
                // the old tool name.
                RaisePropertyChanged("Title");
                _selectedTool?.ShowToolCommand?.Execute(null);
            }
        }

        /// <inheritdoc />
        public string GetItemId() => Key;
    }
}
