using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VelnoLin.Shell.Contracts.Help;

namespace VelnoLin.Shell.Help
{
    /// <summary>
    /// Keeps the global help entries and the context help of the views (by view description) and
    /// opens them with the given opener (by default the help file is opened by the system).
    /// </summary>
    public class HelpManager : IHelpManager
    {
        private readonly object _sync = new object();
        private readonly List<HelpItem> _globalHelpItems = new List<HelpItem>();
        private readonly Dictionary<string, HelpItem> _contextHelpItems = new Dictionary<string, HelpItem>();
        private readonly Action<HelpItem, string> _open;

        /// <param name="open">Opens a help item at a keyword (null: at its start); null for the system opener.</param>
        public HelpManager(Action<HelpItem, string> open = null)
        {
            _open = open ?? OpenWithSystem;
        }

        public IEnumerable<HelpItem> AvailableGlobalHelpItems
        {
            get
            {
                lock (_sync)
                {
                    return _globalHelpItems.ToList();
                }
            }
        }

        /// <summary>
        /// An entry with the same file and title is registered once.
        /// </summary>
        public void RegisterGlobalHelpItem(string helpFileName, string title)
        {
            lock (_sync)
            {
                if (_globalHelpItems.Any(item => item.HelpFileName == helpFileName && item.Title == title))
                {
                    return;
                }

                _globalHelpItems.Add(new HelpItem(helpFileName, title));
            }
        }

        /// <summary>
        /// As the two-argument registration; the entry keeps the online help address.
        /// </summary>
        public void RegisterGlobalHelpItem(string helpFileName, string title, string onlineHelpUrl)
        {
            lock (_sync)
            {
                if (_globalHelpItems.Any(item => item.HelpFileName == helpFileName && item.Title == title))
                {
                    return;
                }

                _globalHelpItems.Add(new HelpItem(helpFileName, title, null, onlineHelpUrl));
            }
        }

        /// <summary>
        /// A later registration for the same description replaces the earlier one.
        /// </summary>
        public void RegisterContextHelpItem(string description, HelpItem helpItem)
        {
            if (helpItem == null)
            {
                throw new ArgumentNullException(nameof(helpItem));
            }

            lock (_sync)
            {
                _contextHelpItems[description ?? string.Empty] = helpItem;
            }
        }

        public void ShowContextHelpItem(string description, string keyword = null)
        {
            HelpItem helpItem;
            lock (_sync)
            {
                if (!_contextHelpItems.TryGetValue(description ?? string.Empty, out helpItem))
                {
                    return;
                }
            }

            _open(helpItem, string.IsNullOrEmpty(keyword) ? helpItem.Keyword : keyword);
        }

        public void ShowGlobalHelpItem(HelpItem helpItem)
        {
            if (helpItem != null)
            {
                _open(helpItem, helpItem.Keyword);
            }
        }

        private static void OpenWithSystem(HelpItem helpItem, string keyword)
        {
            var target = !string.IsNullOrEmpty(helpItem.HelpFileName) ? helpItem.HelpFileName : helpItem.OnlineHelpUrl;
            if (string.IsNullOrEmpty(target))
            {
                return;
            }

            Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
        }
    }
}
