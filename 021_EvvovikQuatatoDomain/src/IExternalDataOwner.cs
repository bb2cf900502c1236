/*
 * Lets an object be handed the supplier of its external data.
 */
namespace Evvovik.Quatato.Domain
{
    public interface IExternalDataOwner
    {
        void SetExternalDataSupplier(IExternalDataSupplier dataSupplier);
    }
}
