/*
 * Line collection read by a generic line renderer. Callers replace, append or clear the lines, and
 * these methods and GetLines all lock the same list, so the renderer receives a snapshot array
 * rather than the live list. GetHorizontalLine and GetVerticalLine return that same set, tagged
 * with the line pen's color.
 */
using Evvovik.Quatato.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelLines<TScene, TLine> : SceneModelLineBase<TScene>, ISceneModelLines<TScene, TLine> where TScene: Scene
    {
        private readonly List<TLine> _lines;

        /// <summary>
        /// An empty line set drawn with a solid white pen until a caller assigns another.
        /// </summary>
        public SceneModelLines(SceneModelConfig<TScene> config)
            : base(config, new Pen(new ArgbColor(255, 255, 255, 255), System.Windows.Media.DashStyles.Solid, 1.0))
        {
            _lines = new List<TLine>();
        }

        public void SetLines(IEnumerable<TLine> lines)
        {
            // The input is turned into an array before locking, so a lazy sequence is never
            // enumerated while the lock is held.
            var linesArray = lines.ToArray();
            lock (_lines)
            {
                _lines.Clear();
                _lines.AddRange(linesArray);
            }
        }

        public void AddLines(IEnumerable<TLine> lines)
        {
            var linesArray = lines.ToArray();
            lock (_lines)
            {
                _lines.AddRange(linesArray);
            }
        }

        public void ClearLines()
        {
            lock (_lines)
            {
                _lines.Clear();
            }
        }

        /// <summary>
        /// Returns false unless a subclass overrides it.
        /// </summary>
        public virtual bool RenderLinesSeparate()
        {
            return false;
        }

        public virtual TLine[] GetLines()
        {
            lock (_lines)
            {

                // A copy is returned so callers iterate without the lock; a hidden model yields an
                // empty array, never null.
                return IsVisible ? _lines.ToArray() : new TLine[] { };
            }
        }

        public virtual TLine[] GetHorizontalLine(out ArgbColor horizontalColor)
        {
            horizontalColor = LinePen.Color;

            return GetLines();
        }

        public virtual TLine[] GetVerticalLine(out ArgbColor verticalColor)
        {
            verticalColor = LinePen.Color;

            return GetLines();
        }

        protected override void OnActivate()
        {
            // The renderer priority is keyed by the runtime type, so each subclass uses its own
            // entry.
            AddRenderer(new RendererLinesGeneric<TLine>(Priorities.Renderers[GetType()], this));
        }

        /// <summary>
        /// Exposes the model's Scene through the interface.
        /// </summary>
        TScene ISceneModelLines<TScene, TLine>.Scene
            => this.Scene;
    }
}
