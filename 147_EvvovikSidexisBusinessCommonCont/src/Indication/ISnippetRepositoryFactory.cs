/*
 * Creates a snippet repository localized to the given culture.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Indication
{
    using System.Globalization;

    public interface ISnippetRepositoryFactory
    {
        ISnippetRepository CreateLocalizedRepo(CultureInfo culture);
    }
}
