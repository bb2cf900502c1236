/*
 * Holds an ordered list of renderers and passes each group-wide operation on to every renderer
 * while holding a lock on that list. Each added renderer gets the group's current device and the
 * group's promotion-check handler. Setting the device later pushes it to every renderer already
 * held. Rendering is either unconditional or split by promotion state. Disposal walks the
 * flattened leaf renderers in reverse order before the base class disposes.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace Evvovik.Quatato.Visualization
{
    public class RendererGroupList : RendererGroupBase, IPrioritizedPromotableNode<Renderer>
    {
        #region Construction and Initialization
        public RendererGroupList(PriorityInfo priority, Scene scene)
            : base(priority, scene)
        {
            m_RendererList = new List<RendererBase>();
        }
        #endregion Construction and Initialization

        public virtual void SortRenderers()
        {
            lock (m_RendererList)
            {
                // Uses the renderers' own default comparison, and List.Sort is not stable, so
                // renderers that compare equal may swap places.
                m_RendererList.Sort();
            }
        }

        /// <summary>
        /// prepends r to the front of the render list and sorts the list by priority.
        /// </summary>
        /// <param name="r"></param>
        public virtual void AddRenderer(RendererBase r)
        {
            // A renderer added before any device is set keeps its own device until the
            // RenderDevice setter pushes one to all renderers.
            if (m_Device != null)
            {
                r.RenderDevice = m_Device;
            }
            lock (m_RendererList)
            {
                m_RendererList.Insert(0, r);
                m_RendererList.Sort();
            }
            // Registers the group's handler with the renderer so it can take part in this node's
            // promotion checks.
            r.SetPromotionCheckHandler(PromotionCheckHandler);
        }

        public override void Finish()
        {
            lock (m_RendererList)
            {
                foreach (var renderer in m_RendererList)
                {
                    renderer.Finish();
                }
            }
        }

        // Initialize the renderers so that any one-time pre-processing can be performed on their data sources.
        public override void Initialize()
        {
            lock (m_RendererList)
            {
                foreach (var renderer in m_RendererList)
                {
                    renderer.Initialize();
                }
            }
        }

        public virtual void RemoveRenderer(RendererBase r)
        {
            lock (m_RendererList)
            {
                m_RendererList.Remove(r);
            }
        }

        public override void Render()
        {
            lock (m_RendererList)
            {
                foreach (var renderer in m_RendererList)
                {
                    renderer.Render();
                }
            }
        }

        public List<IPrioritizedPromotableItem> Children
        {
            get
            {
                lock (m_RendererList)
                {
                    // Builds a new list on each call, so callers can iterate it without holding
                    // the lock, and changes to the copy leave the group untouched.
                    return m_RendererList.ConvertAll(x => (IPrioritizedPromotableItem)x);
                }
            }
        }

        public RendererBase GetRenderer(int index)
        {
            RendererBase result;
            lock (m_RendererList)
            {
                // An index outside 0 to Count - 1 throws ArgumentOutOfRangeException from the
                // list.
                result = m_RendererList[index];
            }
            return result;
        }

        public int Count => m_RendererList.Count;
        public override IRenderDevice RenderDevice
        {
            set
            {
                // Kept so that renderers added later through AddRenderer receive the same device.
                m_Device = value;
                lock (m_RendererList)
                {
                    foreach (var renderer in m_RendererList)
                    {
                        renderer.RenderDevice = m_Device;
                    }
                }
            }
        }

        public override IEnumerable<RendererBase> Renderers => m_RendererList;

        internal override void ConditionallyRender(bool bPromoted)
        {
            lock (m_RendererList)
            {
                foreach (var renderer in m_RendererList)
                {
                    // A renderer whose promotion state matches the requested pass renders in full;
                    // any other renderer gets ConditionallyRender with the same flag, so the same
                    // choice repeats one level down.
                    if (bPromoted == renderer.IsPromoted())
                    {
                        renderer.Render();
                    }
                    else
                    {
                        renderer.ConditionallyRender(bPromoted);
                    }
                }
            }
        }
        #region Disposable

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Collects Renderer leaves from the whole subtree, not just direct children.
                // Looping from the last index means a list of three leaves is disposed at indexes
                // 2, 1, 0.
                var leaves = this.GetFlatListOfLeaves<Renderer>();
                // there are disposables to handle, do them in reverse order of occurrence.
                for (var i = leaves.Count - 1; i >= 0; --i)
                {
                    s_Logger.Debug(leaves[i].GetType().FullName + " (" + i + "): Dispose()");
                    leaves[i].Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion Disposable

        #region Data
        private static readonly log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(RendererGroupList));

        /// <summary>
        /// Also serves as the lock object for every synchronized member of the group.
        /// </summary>
        private readonly List<RendererBase> m_RendererList;
        #endregion Data
    }
}
