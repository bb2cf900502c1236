/*
 * Exposes four named interaction contexts as static properties; each getter passes a fixed string
 * key to the inherited GetOrCreateContext, so every read of a property asks the base class for the
 * same name.
 */
namespace Evvovik.Quatato.Visualization
{
    public class InteractionContexts : InteractionContextsBase
    {
        public static InteractionContext SelectContext
        {
            get { return GetOrCreateContext("SelectContext"); }
        }

        public static InteractionContext PanContext
        {
            get { return GetOrCreateContext("PanContext"); }
        }

        public static InteractionContext PreCreateObjectContext
        {
            get { return GetOrCreateContext("PreCreateObjectContext"); }
        }

        public static InteractionContext CreateObjectContext
        {
            get { return GetOrCreateContext("CreateObjectContext"); }
        }
    }
}
