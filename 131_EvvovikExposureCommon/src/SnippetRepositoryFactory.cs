/*
 * Each call builds a new SnippetRepository for the given culture, so every call reads the resource
 * texts again.
 */
using System.Globalization;
using Evvovik.Sidexis.Business.Common.Contracts.Indication;

namespace Evvovik.Exposure.Common
{
    public class SnippetRepositoryFactory : ISnippetRepositoryFactory
    {
        public ISnippetRepository CreateLocalizedRepo(CultureInfo culture)
        {
            return new SnippetRepository(culture);
        }
    }
}
