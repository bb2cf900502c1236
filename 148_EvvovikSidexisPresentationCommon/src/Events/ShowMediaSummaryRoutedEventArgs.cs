/*
 * Routed event arguments that carry a media summary action and an untyped display payload, both
 * fixed at construction and read-only afterwards.
 */
using System.Windows;

namespace Evvovik.Sidexis.Presentation.Common.Events
{
    public class ShowMediaSummaryRoutedEventArgs : RoutedEventArgs
    {
        private readonly object m_displayInfo;

        private readonly MediaSummaryAction m_mediaSummaryAction;

        #region Constructors

        /// <summary>
        /// The routed event goes to the base class, and displayInfo is kept as given, null
        /// included.
        /// </summary>
        public ShowMediaSummaryRoutedEventArgs(RoutedEvent routedEvent, MediaSummaryAction summaryAction, object displayInfo)
            : base(routedEvent: routedEvent)
        {
            m_displayInfo = displayInfo;
            m_mediaSummaryAction = summaryAction;
        }

        #endregion

        #region Public Properties

        public object DisplayInfo => m_displayInfo;

        public MediaSummaryAction SummaryAction => m_mediaSummaryAction;

        #endregion

        /// <summary>
        /// Handlers read this through SummaryAction to tell a show, hide, fix or release request
        /// apart.
        /// </summary>
        public enum MediaSummaryAction
        {
            Show,

            Hide,

            Fix,

            Release
        }
    }
}
