/*
 * Picks the culture for an API request: an explicit culture name wins, otherwise the first
 * Accept-Language entry, otherwise the thread's UI culture.
 */
using System.Globalization;
using System.Linq;
using System.Web.Http;

namespace Evvovik.Api.AppServicesTools
{
    public static class CultureExtensions
    {
        public static CultureInfo GetCurrentCulture(this ApiController apiController, string resourceCulture = null)
        {
            if (resourceCulture != null)
            {
                return CultureInfo.GetCultureInfo(resourceCulture);
            }

            // Takes the first listed entry without weighing q values, so "en;q=0.5,de-DE" yields
            // "en".
            var bestMatch = apiController.Request.Headers.AcceptLanguage.FirstOrDefault();

            return bestMatch != null
                ? CultureInfo.GetCultureInfo(bestMatch.Value)
                : CultureInfo.CurrentUICulture;
        }
    }
}
