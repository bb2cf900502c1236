using System;
using System.Collections.Generic;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.TypeMapping;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay
{
    /// <summary>
    /// Places one item by its bounding box. It has its own Guid and refers to the item through
    /// ItemGuid, and it is persisted through the type mapper.
    /// </summary>
    public sealed class LayoutConstraint : ISessionPersistenceAware, IIdentifyable
    {
        /// <summary>
        /// Empty means no previous Guid is stored, so ResetGuid has nothing to restore.
        /// </summary>
        private Guid _backupGuid = Guid.Empty;

        #region Mapping

        [Mapper]
        private static GenericTypeMapper MetaDataMapper { get; set; }

        // This replacement reference initialization is here to be confirmative to
        // "CA1810: Initialize all static fields when those fields are declared and remove the explicit static constructor".
        // Unfortunately, there is no possibility to decorate a static constructor which would be preventing the situation.
        // CA1810 can be supressed entirely in the code, but the source of this error should be noticed,
        // since breaking the mapping can have dangerous impact on loading of legacy data.
        // Since there is no other place to initialize before the method InitializeMapper, this is the last chance.
        static LayoutConstraint()
        {
            MetaDataMapper = new GenericTypeMapper();
        }

        /// <summary>
        /// Both versions are registered under the same type name, so data stored under either
        /// version number keeps loading.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
            DefineMapV2();
        }

        #endregion

        /// <summary>
        /// Every construction creates a fresh Guid. Only the item Guid is checked, and the mapper
        /// constructors also come through here, so loaded data with an empty item Guid throws.
        /// </summary>
        public LayoutConstraint(Guid itemGuid, Rect boundingBox)
        {
            if (Guid.Empty == itemGuid)
            {
                throw new OwsInvalidArgumentException("The given item Guid (parameter: itemGuid) is the empty Guid which is not allowed.");
            }

            Guid = Guid.NewGuid();
            ItemGuid = itemGuid;
            BoundingBox = boundingBox;
        }

        #region Public properties

        public Guid Guid { get; private set; }

        public Guid ItemGuid { get; private set; }

        public Rect BoundingBox { get; }

        #endregion

        #region ISessionPersistenceAware implementation

        public IEnumerable<ISessionPersistenceAware> GetPersistenceObjects()
        {
            return new[] { this };
        }

        #endregion

        #region IIdentifyable implementation

        public void ResetGuid()
        {
            if (Guid.Empty == _backupGuid)
            {
                // there was no guid stored before, nothing to reset ...
                return;
            }

            // Restore original guid
            Guid = _backupGuid;
            // Cleared so that a second ResetGuid leaves the Guid unchanged.
            _backupGuid = Guid.Empty;
        }

        /// <summary>
        /// Changes only the item reference. An item Guid that is missing from the map is left as it
        /// is, but a mapping to the empty Guid throws.
        /// </summary>
        public void UpdateDependencies(IReadOnlyDictionary<Guid, Guid> map)
        {
            if (!map.TryGetValue(ItemGuid, out var referencedID))
            {
                // Anonymized or no referenced ids
                return;
            }

            if (Guid.Empty == referencedID)
            {
                throw new OwsInvalidDataException("The referenced replacement Guid for the item Guid is the empty Guid which is not allowed.");
            }

            ItemGuid = referencedID;
        }

        /// <summary>
        /// Keeps only the immediately previous Guid. After two updates, ResetGuid returns to the
        /// Guid from before the second update, not to the original.
        /// </summary>
        public void UpdateGuid(Guid newGuid)
        {
            if (newGuid == Guid.Empty)
            {
                throw new OwsInvalidArgumentException("The value of the given new Guid for the id is the empty Guid what is not allowed.");
            }

            _backupGuid = Guid;
            Guid = newGuid;
        }

        #endregion

        #region Obsolete properties

        [Obsolete("This property is obsolete please use the property 'BoundingBox' instead.")]
        public Rect ItemPosition => BoundingBox;

        public void UpdateKey(int newKey) { /* Deprecated, do not use anymore */ }

        public void ResetKey() { /* Deprecated, do not use anymore */ }

        public void ClearKey() { /* Deprecated, do not use anymore */ }

        #endregion

        #region Mapping definition

        /// <summary>
        /// Version 1 stores only ItemGuid and ItemPosition, with no Guid of its own, so every load
        /// of such data builds a constraint with a new Guid.
        /// </summary>
        private static void DefineMapV1()
        {
            MetaDataMapper
                .DefineMap<LayoutConstraint>(1, "Evvovik.Business.MediaDisplay.Contracts.LayoutConstraint", true)

                .Ctor(m =>
                {
                    return new LayoutConstraint(m.GetValue(i => i.ItemGuid), m.GetValue(i => i.ItemPosition));
                })

                .Prop(i => i.ItemGuid)
                .Prop(i => i.ItemPosition);
        }

        /// <summary>
        /// Version 2 also stores Guid. ItemPosition is stored as well, and it always has the same
        /// value as BoundingBox.
        /// </summary>
        private static void DefineMapV2()
        {
            MetaDataMapper
                .DefineMap<LayoutConstraint>(2, "Evvovik.Business.MediaDisplay.Contracts.LayoutConstraint", false)

                .Ctor(m => new LayoutConstraint(m.GetValue(i => i.ItemGuid), m.GetValue(i => i.BoundingBox)))

                .Prop(i => i.Guid)
                .Prop(i => i.ItemGuid)
                .Prop(i => i.BoundingBox)
                .Prop(i => i.ItemPosition);
        }

        #endregion
    }
}
