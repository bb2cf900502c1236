/*
 * Declares the single entry point for registering a view filter from its registration info.
 */
namespace Evvovik.Api.Common.V2.ViewFilter
{
    public interface IViewFilterRegistrar
    {
        void RegisterFilter(FilterRegistrationInfo filterInfo);
    }
}
