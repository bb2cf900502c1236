using System;
using System.Collections.Generic;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Common.Contracts.ContextMenu
{
    /// <summary>
    /// One entry of a context menu: its texts and icons, the command it runs with its parameter,
    /// whether it is checked or visible, and its sub items. Views bind to it; after state the
    /// delegates read has changed, <see cref="TriggerUpdate"/> makes bound views read it again.
    /// </summary>
    public class ContextMenuItem : NotifyPropertyChangedBase
    {
        private readonly Func<object, bool> _isChecked;
        private readonly Func<object, bool> _isVisible;
        private readonly Func<string> _toolTipFactory;
        private string _text;
        private string _tooltip;
        private string _disabledStateTooltip;
        private string _iconResourceKey;
        private string _iconBrushResourceKey;
        private string _checkedStateIconResourceKey;
        private string _checkedStateIconBrushResourceKey;
        private string _categoryKey;

        /// <summary>An item that runs <paramref name="command"/> with <paramref name="commandParameter"/>; <paramref name="canExecute"/>, when given, must also allow it.</summary>
        public ContextMenuItem(ICommand command, object commandParameter = null, Func<object, bool> canExecute = null)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            CommandParameter = commandParameter;
            Command = new OwsUICommand(command.Execute, parameter => (canExecute == null || canExecute(parameter)) && command.CanExecute(parameter));
            Children = new ContextMenuCollection();
        }

        /// <summary>
        /// An item that runs <paramref name="execute"/> with <paramref name="commandParameter"/>.
        /// <paramref name="isChecked"/> and <paramref name="isVisible"/> get the parameter too;
        /// without them the item is unchecked and visible.
        /// </summary>
        public ContextMenuItem(string name, Action<object> execute, Func<object, bool> canExecute, object commandParameter = null,
            Func<object, bool> isChecked = null, Func<object, bool> isVisible = null, IEnumerable<ContextMenuItem> children = null)
        {
            Name = name;
            CommandParameter = commandParameter;
            Command = new OwsUICommand(execute ?? throw new ArgumentNullException(nameof(execute)), canExecute);
            _isChecked = isChecked;
            _isVisible = isVisible;
            Children = new ContextMenuCollection(children ?? new ContextMenuItem[0]);
        }

        /// <summary>An item that only opens its <paramref name="children"/>.</summary>
        public ContextMenuItem(string name, IEnumerable<ContextMenuItem> children)
        {
            Name = name;
            Command = new OwsUICommand(parameter => { });
            Children = new ContextMenuCollection(children ?? new ContextMenuItem[0]);
        }

        /// <summary>
        /// An item shown as <paramref name="display"/> that runs <paramref name="action"/> while
        /// <paramref name="condition"/> holds. <paramref name="toolTipFactory"/>, when given, makes
        /// the tooltip each time it is read.
        /// </summary>
        public ContextMenuItem(string name = null, string display = null, Action action = null, Func<bool> condition = null,
            string tooltip = null, string icon = null, Func<bool> isChecked = null, Func<string> toolTipFactory = null,
            string disabledToolTip = null, string automationId = null, Func<bool> isVisible = null)
        {
            Name = name;
            _text = display;
            _tooltip = tooltip;
            _iconResourceKey = icon;
            _disabledStateTooltip = disabledToolTip;
            _toolTipFactory = toolTipFactory;
            AutomationId = automationId;
            Command = action == null ? new OwsUICommand(() => { }, () => false) : new OwsUICommand(action, condition);
            _isChecked = isChecked == null ? (Func<object, bool>)null : parameter => isChecked();
            _isVisible = isVisible == null ? (Func<object, bool>)null : parameter => isVisible();
            Children = new ContextMenuCollection();
        }

        /// <summary>Identifies the item (for lookups and automation); may be null.</summary>
        public string Name { get; }

        public string AutomationId { get; }

        public IOwsUICommand Command { get; }

        public object CommandParameter { get; }

        public ContextMenuCollection Children { get; }

        public bool HasChildren => Children.Count > 0;

        public string Text
        {
            get { return _text; }
            set
            {
                if (CompareSetRaiseProperty(ref _text, value))
                {
                    RaisePropertyChanged(nameof(Header));
                }
            }
        }

        /// <summary>Same as <see cref="Text"/>.</summary>
        public string Header
        {
            get { return Text; }
            set { Text = value; }
        }

        public string Tooltip
        {
            get { return _toolTipFactory != null ? _toolTipFactory() : _tooltip; }
            set { CompareSetRaiseProperty(ref _tooltip, value); }
        }

        /// <summary>Tooltip shown while the command cannot execute.</summary>
        public string DisabledStateTooltip
        {
            get { return _disabledStateTooltip; }
            set { CompareSetRaiseProperty(ref _disabledStateTooltip, value); }
        }

        /// <summary>The tooltip that fits the current state.</summary>
        public string CurrentTooltip => !IsEnabled && !string.IsNullOrEmpty(DisabledStateTooltip) ? DisabledStateTooltip : Tooltip;

        public string IconResourceKey
        {
            get { return _iconResourceKey; }
            set { CompareSetRaiseProperty(ref _iconResourceKey, value); }
        }

        public string IconBrushResourceKey
        {
            get { return _iconBrushResourceKey; }
            set { CompareSetRaiseProperty(ref _iconBrushResourceKey, value); }
        }

        public string CheckedStateIconResourceKey
        {
            get { return _checkedStateIconResourceKey; }
            set { CompareSetRaiseProperty(ref _checkedStateIconResourceKey, value); }
        }

        public string CheckedStateIconBrushResourceKey
        {
            get { return _checkedStateIconBrushResourceKey; }
            set { CompareSetRaiseProperty(ref _checkedStateIconBrushResourceKey, value); }
        }

        /// <summary>Items of one category are grouped together.</summary>
        public string CategoryKey
        {
            get { return _categoryKey; }
            set { CompareSetRaiseProperty(ref _categoryKey, value); }
        }

        public bool IsEnabled => Command.CanExecute(CommandParameter);

        public bool IsCheckable => _isChecked != null;

        public bool IsChecked => _isChecked != null && _isChecked(CommandParameter);

        public bool IsVisible => _isVisible == null || _isVisible(CommandParameter);

        /// <summary>The icon that fits the checked state.</summary>
        public string CurrentIconResourceKey => IsChecked && CheckedStateIconResourceKey != null ? CheckedStateIconResourceKey : IconResourceKey;

        public string CurrentIconBrushResourceKey => IsChecked && CheckedStateIconBrushResourceKey != null ? CheckedStateIconBrushResourceKey : IconBrushResourceKey;

        /// <summary>Makes bound views read the state again (enabled, checked, visible, tooltips), here and in the sub items.</summary>
        public void TriggerUpdate()
        {
            Command.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(IsEnabled));
            RaisePropertyChanged(nameof(IsChecked));
            RaisePropertyChanged(nameof(IsVisible));
            RaisePropertyChanged(nameof(Tooltip));
            RaisePropertyChanged(nameof(CurrentTooltip));
            RaisePropertyChanged(nameof(CurrentIconResourceKey));
            RaisePropertyChanged(nameof(CurrentIconBrushResourceKey));
            foreach (var child in Children)
            {
                child?.TriggerUpdate();
            }
        }

        public override string ToString()
        {
            return Text ?? Name ?? base.ToString();
        }
    }
}
