/*
 * Lets UI Automation reach elements inside the owner's visual tree that the default peer does not
 * report. GetChildrenCore appends peers found by a visual-tree walk to the base children and skips
 * any already listed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Media;

namespace Evvovik.Presentation.PatientManagement
{
    public class GenericAutomationPeer : UIElementAutomationPeer
    {
        public GenericAutomationPeer(UIElement owner) : base(owner)
        { }
        protected override List<AutomationPeer> GetChildrenCore()
        {
            // The base implementation may return null, so an empty list is used to start the
            // merge.
            var collection = base.GetChildrenCore() ?? new List<AutomationPeer>();
            foreach (var peer in GetChildPeers(Owner))
            {
                if (!collection.Contains(peer))
                {
                    collection.Add(peer);
                }
            }
            return collection;
        }

        private List<AutomationPeer> GetChildPeers(UIElement element)
        {
            var childs = new List<AutomationPeer>();
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                if (!(VisualTreeHelper.GetChild(element, i) is UIElement c))
                {
                    continue;
                }

                var peer = CreatePeerForElement(c);
                if (peer == null)
                {
                    // An element that creates no peer of its own is descended into, so its nearest
                    // descendants that do have peers become direct children of this peer.
                    childs.AddRange(GetChildPeers(c));
                    continue;
                }
             
                childs.Add(peer);
            }
            return childs;
        }

    }
}
