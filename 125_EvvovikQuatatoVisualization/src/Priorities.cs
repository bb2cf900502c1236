/*
 * Holds two shared PriorityMap instances, one for interactors and one for renderers, created once
 * by the static constructor and not replaceable from outside.
 */
namespace Evvovik.Quatato.Visualization
{
    public class Priorities
    {
        public static PriorityMap Interactors
        {
            get; private set;
        }

        public static PriorityMap Renderers
        {
            get; private set;
        }

        static Priorities()
        {
            Interactors = new PriorityMap();
            Renderers = new PriorityMap();
        }
    }
}
