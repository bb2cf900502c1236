/*
 * A multi-binding converter that combines two ImportItemIssues values into one status brush:
 * warning, info or transparent. The first value is read as the wiki issue and the second as the
 * non-wiki issue, so binding order in the MultiBinding matters.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Evvovik.ImportModule.StateMachine;

namespace Evvovik.ImportModule.Converter
{
    public class IssueStateToImageMultiConverter : IMultiValueConverter
    {
        #region public properties

        public Brush IconInfo { get; set; }

        public Brush IconWarning { get; set; }

        #endregion public properties

        public Object Convert (Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            // Returning null while either input is missing or is not an ImportItemIssues, as can
            // happen before the bindings resolve, shows no icon instead of throwing.
            if (values == null || values.Length != 2 || values.Any(x => !(x is ImportItemIssues)))
            {
                // Some values are bindingnotset
                return null;
            }

            var wikiIssue = (ImportItemIssues)values[0];
            var nonWikiIssue = (ImportItemIssues)values[1];

            // These three wiki states do not count as warnings. For example, (ShowDuplicateHint,
            // NoIssue) gives Transparent and (NoIssue, any other value) gives IconInfo. Every
            // other wiki state gives IconWarning, whatever the second value is.
            if (wikiIssue == ImportItemIssues.NoIssue || wikiIssue == ImportItemIssues.ShowDuplicateHint || wikiIssue == ImportItemIssues.IsThirdPartyVolume)
            {
                if (nonWikiIssue != ImportItemIssues.NoIssue)
                {
                    return IconInfo;
                }

                return Brushes.Transparent;
            }

            return IconWarning;
        }

        public Object[] ConvertBack (Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Conversion back is not supported");
        }
    }
}
