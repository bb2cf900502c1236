/*
 * Immutable pair of a parent Guid and an initial Guid, set in the constructor and exposed through
 * read-only properties.
 */
using System;

namespace Evvovik.MediaImExport.GenericImExport.Import
{
    public class FfpTreeGuids
    {
        private readonly Guid _parent;
        private readonly Guid _initial;

        public Guid Parent
        {
            get
            {
                return _parent;
            }
        }

        public Guid Initial
        {
            get
            {
                return _initial;
            }
        }

        public FfpTreeGuids(Guid parent, Guid initial)
        {
            _parent = parent;
            _initial = initial;
        }
    }
}
