/*
 * Exposes MediaManagementView to UI Automation as a custom control whose Value pattern both drives
 * and reports the timeline. Writing a JSON command through SetValue deserializes it twice: first
 * to read the command id, then again with a typed KeyboardMouseParameterDto parameter. The Ctrl
 * and Shift flags then pick which timeline command receives the scroll delta. Reading Value builds
 * a MediaManagementStatusDto from the view model's current timeline and the view's coverflow, and
 * returns it as JSON. Each Value pattern request creates a new ValueProvider that keeps only the
 * view reference, so nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Newtonsoft.Json;
using VelnoLin.Tools.Extensions.JsonConverters;
using Evvovik.MediaManagement.Automation.Contracts;
using Evvovik.Presentation.MediaManagement;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;

namespace Evvovik.MediaManagement.Automation
{
    /// <summary>
    /// Reports the class name MediaManagementView and control type Custom, so automation clients
    /// can find the view and reach its Value pattern.
    /// </summary>
    internal class MediaManagementAutomationPeer : FrameworkElementAutomationPeer
    {
        private MediaManagementView _owner;

        public MediaManagementAutomationPeer(MediaManagementView owner)
            : base(owner)
        {
            _owner = owner;
        }

        protected override string GetClassNameCore()
        {
            return "MediaManagementView";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Only the Value pattern is served here; every other pattern request falls back to the
        /// base framework element behaviour.
        /// </summary>
        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.Value)
            {
                return new ValueProvider(_owner);
            }
            return base.GetPattern(patternInterface);
        }

        private class ValueProvider : IValueProvider
        {
            private MediaManagementView _owner;

            public ValueProvider(MediaManagementView owner)
            {
                _owner = owner;
            }

            public void SetValue(string value)
            {
                // The first pass reads only the command id; the same JSON is parsed again below
                // with its concrete parameter type once the id is known.
                var command = JsonConvert.DeserializeObject<MediaManagementCommandDto>(value);
                switch (command.Command)
                {
                    case MediaManagementCommandId.SelectMedia:
                        // Ctrl is checked before Shift, so a parameter with both flags set, such
                        // as IsCtrlKeyPushed true and IsShiftKeyPushed true, runs
                        // SelectCtrlCommand; with neither flag set the plain SelectCommand runs.
                        // In every branch the scroll delta is the command argument.
                        var selectMediaParam = JsonConvert.DeserializeObject<MediaManagementCommandDto<KeyboardMouseParameterDto>>(value).Parameter;
                        if (selectMediaParam.IsCtrlKeyPushed)
                        {
                            _owner.Timeline.SelectCtrlCommand.Execute(selectMediaParam.ScrollMouseDelta);
                            return;
                        }
                        if( selectMediaParam.IsShiftKeyPushed)
                        {
                            _owner.Timeline.SelectShiftCommand.Execute(selectMediaParam.ScrollMouseDelta);
                            return;
                        }
                        _owner.Timeline.SelectCommand.Execute(selectMediaParam.ScrollMouseDelta);
                        return;

                    case MediaManagementCommandId.NavigateVertical:
                        // Same Ctrl-before-Shift precedence as selection, routed to the vertical
                        // navigation commands with the scroll delta as argument.
                        var verticalNavParam = JsonConvert.DeserializeObject<MediaManagementCommandDto<KeyboardMouseParameterDto>>(value).Parameter;
                        if (verticalNavParam.IsCtrlKeyPushed)
                        {
                            _owner.Timeline.NavigateVerticalCtrlCommand.Execute(verticalNavParam.ScrollMouseDelta);
                            return;
                        }
                        if (verticalNavParam.IsShiftKeyPushed)
                        {
                            _owner.Timeline.NavigateVerticalShiftCommand.Execute(verticalNavParam.ScrollMouseDelta);
                            return;
                        }
                        _owner.Timeline.NavigateVerticalCommand.Execute(verticalNavParam.ScrollMouseDelta);
                        return;

                    case MediaManagementCommandId.NavigateHorizontal:
                        // Same Ctrl-before-Shift precedence again, here routed to the horizontal
                        // navigation commands.
                        var horizontalNavParam = JsonConvert.DeserializeObject<MediaManagementCommandDto<KeyboardMouseParameterDto>>(value).Parameter;
                        if (horizontalNavParam.IsCtrlKeyPushed)
                        {
                            _owner.Timeline.NavigationHorizontalCtrlCommand.Execute(horizontalNavParam.ScrollMouseDelta);
                            return;
                        }
                        if (horizontalNavParam.IsShiftKeyPushed)
                        {
                            _owner.Timeline.NavigationHorizontalShiftCommand.Execute(horizontalNavParam.ScrollMouseDelta);
                            return;
                        }

                        _owner.Timeline.NavigationHorizontalCommand.Execute(horizontalNavParam.ScrollMouseDelta);
                        return;

                    // Unrecognised command ids are ignored without raising an error or running any
                    // command.
                    default:
                        return;
                }
            }

            public string Value
            {
                get
                {
                    var owner = _owner;
                    // Clients get null instead of a status whenever no view model is attached to
                    // the view.
                    if (owner.ViewModel == null)
                    {
                        return null;
                    }

                    // Items and selected items are both reduced to their attached-data Guids.
                    // SelectedItems is cast to IEnumerable of ITimelineItemViewModelBase so the
                    // LINQ Select applies. The two active flags test the runtime type of the
                    // current timeline.
                    var status = new MediaManagementStatusDto
                    {
                        AllMediaItems = owner.ViewModel.TimelineViewModel.Current.Items.Select(i => new MediaItemDto { Guid = i.AttachedDataGuid }).ToArray(),
                        SelectedMediaItems = ((IEnumerable<ITimelineItemViewModelBase>)owner.ViewModel.TimelineViewModel.Current.SelectedItems).Select(i => new MediaItemDto { Guid = i.AttachedDataGuid }).ToArray(),
                        IsMediaTimelineActive = owner.ViewModel.TimelineViewModel.Current is TimelineMediaViewModel,
                        IsSessionTimelineActive = owner.ViewModel.TimelineViewModel.Current is TimelineSessionViewModel,
                        CanSwitchToSessionView = owner.ViewModel.TimelineViewModel.CanSwitchToSessionView(),
                    };

                    // When the view has no coverflow, CurrentCoverflow stays unset in the status;
                    // otherwise Items.Count() enumerates the coverflow's items to fill ItemsCount.
                    if (owner.Timeline.CurrentCoverflow != null)
                    {
                        status.CurrentCoverflow = new CurrentCoverflowDto
                        {
                            Position = owner.Timeline.CurrentCoverflow.TimelinePosition,
                            Date = owner.Timeline.CurrentCoverflow.Date,
                            DateDeltaText = owner.Timeline.CurrentCoverflow.DateDeltaLocalizedText,
                            ItemsCount = owner.Timeline.CurrentCoverflow.Items.Count(),
                        };
                    }

                    // The status is rebuilt and serialized on every read, so the JSON reflects the
                    // timeline at the moment of the query.
                    return JsonConversionHelper.ToJsonString(status, true);
                }
            }

            /// <summary>
            /// Fixed to false, so clients may always write commands through SetValue.
            /// </summary>
            public bool IsReadOnly { get; } = false;
        }
    }
}
