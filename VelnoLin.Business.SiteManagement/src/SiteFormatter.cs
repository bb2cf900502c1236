using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VelnoLin.Business.SiteManagement.Contracts;

namespace VelnoLin.Business.SiteManagement
{
    /// <summary>
    /// Fills the site header layout (<see cref="ISiteModel.Format"/>) with the site's data. The
    /// layout is text with tokens such as "[NAME] [CRLF][ZIP] [CITY]": each token stands for one
    /// field of the site, "[CRLF]" starts the next line.
    /// </summary>
    public class SiteFormatter
    {
        /// <summary>The report header has four lines (see the four header font sizes).</summary>
        public const int HeaderLineCount = 4;

        private const string LineBreakToken = "CRLF";

        private static readonly Regex TokenRegex = new Regex(@"\[([^\[\]]*)\]", RegexOptions.Compiled);
        private static readonly Regex WhiteSpaceRegex = new Regex(@"\s+", RegexOptions.Compiled);

        private static readonly Dictionary<string, Func<ISiteModel, string>> Fields =
            new Dictionary<string, Func<ISiteModel, string>>(StringComparer.OrdinalIgnoreCase)
            {
                { "NAME", site => site.Name },
                { "ADDNAME", site => site.AdditionalInfo },
                { "STREET", site => site.Street },
                { "ZIP", site => site.Zip },
                { "CITY", site => site.City },
                { "COUNTRY", site => site.Country },
                { "TELEPHONE", site => site.Phone },
                { "FAX", site => site.Fax },
                { "EMAIL", site => site.EMail },
                { "WEB", site => site.WebAddress }
            };

        private readonly ISiteModel _site;

        public SiteFormatter(ISiteModel site)
        {
            _site = site;
        }

        /// <summary>
        /// True if the layout's brackets pair up without nesting and every token is a known field
        /// or the line break; an empty layout is valid. False without a site.
        /// </summary>
        public bool IsValidFormat()
        {
            if (_site == null)
            {
                return false;
            }

            var format = _site.Format;
            if (string.IsNullOrEmpty(format))
            {
                return true;
            }

            var isInsideToken = false;
            foreach (var c in format)
            {
                if (c == '[')
                {
                    if (isInsideToken)
                    {
                        return false;
                    }

                    isInsideToken = true;
                }
                else if (c == ']')
                {
                    if (!isInsideToken)
                    {
                        return false;
                    }

                    isInsideToken = false;
                }
            }

            if (isInsideToken)
            {
                return false;
            }

            return TokenRegex.Matches(format).Cast<Match>()
                .Select(match => match.Groups[1].Value)
                .All(name => Fields.ContainsKey(name) || string.Equals(name, LineBreakToken, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The header lines: the layout split at "[CRLF]", each token replaced by its field (an
        /// empty field gives nothing), runs of white space made one space, the line trimmed.
        /// Unknown tokens stay as they are written. Fewer lines than <see cref="HeaderLineCount"/>
        /// are filled up with empty ones. Empty without a site or layout.
        /// </summary>
        public IEnumerable<string> ParseFormat()
        {
            if (_site == null || string.IsNullOrEmpty(_site.Format))
            {
                return Enumerable.Empty<string>();
            }

            var lines = Regex.Split(_site.Format, @"\[" + LineBreakToken + @"\]", RegexOptions.IgnoreCase)
                .Select(FillLine)
                .ToList();

            while (lines.Count < HeaderLineCount)
            {
                lines.Add(string.Empty);
            }

            return lines;
        }

        private string FillLine(string line)
        {
            var filled = TokenRegex.Replace(line, match =>
                Fields.TryGetValue(match.Groups[1].Value, out var field) ? field(_site) ?? string.Empty : match.Value);

            return WhiteSpaceRegex.Replace(filled, " ").Trim();
        }
    }
}
