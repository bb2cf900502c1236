/*
 * Stores lists of file paths under series names, each path prefixed with a fixed directory prefix.
 * Lookup gathers the paths of every stored series whose name contains the searched text.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;

namespace Evvovik.MediaImExport.FileImport.Directory
{
    public class SeriesPathsHolder
    {
        private readonly Dictionary<string, List<string>> _pathsBySeries;
        private readonly string _pathPrefix;

        public SeriesPathsHolder(string pathPrefix)
        {
            _pathPrefix = pathPrefix;
            _pathsBySeries = new Dictionary<string, List<string>>();
        }

        public void AddSeriesPaths(string series, IEnumerable<string> paths)
        {
            // Because the string is verbatim, both backslashes are kept, so the prefix and the
            // path are joined by a two-character separator.
            var realPaths = paths.Select(path => $@"{_pathPrefix}\\{path}").ToList();
            // Dictionary.Add throws if the same series is added a second time.
            _pathsBySeries.Add(series, realPaths);
        }

        public IList<string> GetAllPathsBySeries(string series)
        {
            // Matching is by substring, so searching "S1" returns the paths of both "S1" and
            // "S10", concatenated in key order.
            return _pathsBySeries.Keys
                .Where(path => Matches(path, series))
                .SelectMany(path => _pathsBySeries[path])
                .ToList();
        }

        private static bool Matches(string storedSeries, string searchedSeries)
        {
            return storedSeries == searchedSeries || storedSeries.Contains(searchedSeries);
        }
    }
}
