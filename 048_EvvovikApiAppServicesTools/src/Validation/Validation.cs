/*
 * Base for property rules, which can only be implemented inside this assembly because Validate is
 * internal.
 */
namespace Evvovik.Api.AppServicesTools.Validation
{
    public abstract class Validation
    {
        internal abstract ValidationResult Validate(object instance);
    }
}
