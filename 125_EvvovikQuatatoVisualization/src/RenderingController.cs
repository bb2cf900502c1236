/*
 * Acts as the root renderer group for a scene, starting at priority 0. Initialize, Render and
 * Finish do nothing while m_Device is null, and Initialize raises BeginRenderingEvent before the
 * base initialization. The controller listens for renderer priority updates through a weak
 * handler, re-sorts its renderers on each update and detaches that handler on dispose.
 */
using System;

using VelnoLin.Infrastructure.Core.Weak;

namespace Evvovik.Quatato.Visualization
{
    public class RenderingController : RendererGroupList
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(typeof(RenderingController));

        public event EventHandler BeginRenderingEvent;

        public bool Enabled { get; set; }

        public bool IsProcessingEvents { get; set; }

        private readonly WeakEventHandler _prioritiesUpdatedHandler;

        /// <summary>
        /// The root renderer group of <paramref name="scene"/>; enabled, and re-sorted whenever
        /// the renderer priorities change.
        /// </summary>
        public RenderingController(Scene scene)
            : base(new PriorityInfo(0.0), scene)
        {
            Enabled = true;
            // Kept in a field so that Dispose can unsubscribe this same handler instance.
            _prioritiesUpdatedHandler = new WeakEventHandler(Renderers_PrioritiesUpdatedEvent);
            Priorities.Renderers.PrioritiesUpdatedEvent += _prioritiesUpdatedHandler;
        }

        public override void Finish()
        {
            if (m_Device == null)
                return;
            base.Finish();
        }

        public override void Initialize()
        {
            if (m_Device == null)
                return;
            // The handler is copied to a local, so an unsubscribe between the null check and the
            // call cannot lead to invoking null.
            EventHandler handler = BeginRenderingEvent;
            if (handler != null)
                handler(this, EventArgs.Empty);
            base.Initialize();
        }

        public override void Render()
        {
            if (m_Device == null)
                return;
            // ConditionallyRender runs twice, first with false and then with true, so the order of
            // the two passes is fixed.
            ConditionallyRender(false);
            ConditionallyRender(true);
        }

        protected override void Dispose(bool disposing)
        {
            Priorities.Renderers.PrioritiesUpdatedEvent -= _prioritiesUpdatedHandler;
            base.Dispose(disposing);
        }

        private void Renderers_PrioritiesUpdatedEvent(object sender, EventArgs e)
        {
            SortRenderers();
        }
    }
}
