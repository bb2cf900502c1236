using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Data.DeviceManagement.V3
{
    /// <summary>
    /// Tracks the hops taken through the repository map.
    /// </summary>
    internal class MapContext
    {
        /// <summary>
        /// Hops are kept in the order taken, because Matches compares them as an ordered sequence.
        /// </summary>
        private readonly List<Route> _hops;

        /// <summary>
        /// Start a new map context and track hops.
        /// </summary>
        public static MapContext Start(SlimDtoRepository repository)
        {
            return new MapContext(repository, Enumerable.Empty<Route>());
        }

        /// <summary>
        /// Ctor
        /// </summary>
        private MapContext(SlimDtoRepository repository, IEnumerable<Route> routes)
        {
            _hops = new List<Route>();
            Repository = repository;
            _hops.AddRange(routes);
        }

        /// <summary>
        /// Continue to track hops within the map context.
        /// </summary>
        public MapContext Continue(Route route)
        {
            // Returns a new context and leaves this one unchanged, so sibling branches of the map
            // never see each other's hops. The repository is carried over as is.
            return new MapContext(Repository, _hops.Concat(route.AsEnumerable()).ToList());
        }

        /// <summary>
        /// Returns true if this context has followed any of the given routes.
        /// </summary>
        public bool Matches(params IEnumerable<Route>[] possibleRoutes)
        {
            // A route matches only if it has the same hops in the same order and is the same
            // length. A route that is just a prefix of the path taken does not match. With no
            // routes given, this returns false.
            return possibleRoutes.Any(route => route.SequenceEqual(_hops));
        }

        /// <summary>
        /// The repository that the modification request came from.
        /// </summary>
        public SlimDtoRepository Repository { get; }
    }
}
