/*
 * Base for timestamped input events; Compare orders them by TimeStamp and places null before any
 * event, as a Comparison delegate for sorting.
 */
namespace Evvovik.Quatato.Visualization
{   
    public abstract class InputEvent
    {
        public int TimeStamp { get; set; }
        public static int Compare(InputEvent x, InputEvent y)
        {
            if (x != null)
            {
                // Both present: the sign of the difference gives the order, e.g. stamps 5 and 3
                // return 2, so the first sorts later.
                return y != null
                           ? x.TimeStamp - y.TimeStamp
                           : 1;
            }

            return y != null 
                    ? -1 
                    : 0;
        }

        protected InputEvent()
        {
        }
    }
}
