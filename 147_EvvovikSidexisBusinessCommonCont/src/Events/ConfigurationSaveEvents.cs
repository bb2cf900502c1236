/*
 * Partial container for three configuration-save presentation events: one for the order config
 * model, one for the order production config model and one for the IO template config. All carry
 * an object payload.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    using VelnoLin.Tools.Extensions.Events;

    public partial class ConfigurationSaveEvents
    {
        public class OrderConfigModelSaveEvent : OwsCompositePresentationEvent<object>
        {
        }

        public class OrderProductionConfigModelSaveEvent : OwsCompositePresentationEvent<object>
        {
        }

        public class IOTemplateConfigSavedEvent : OwsCompositePresentationEvent<object>
        {
        }
    }
}
