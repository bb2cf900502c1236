using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.TypeMapping;
using System.Windows;

namespace Evvovik.Business.MediaDisplay.Contracts
{ 
    /// <summary>
    /// A layout constraint restricts the position of an item within one layout to a bounding box.
    /// </summary>
    public sealed class LayoutConstraint : ISessionPersistenceAware
    {
        /// <summary>
        /// Data storage for the guid which is used for referencing this element in case a backup is requested for a patient.
        /// Initially this guid is empty which means that a backup is not possible and not requested for the patient.
        /// </summary>
        private Guid _backupGuid = Guid.Empty;

        /// <summary>
        /// Creates a new instance of a LayoutConstraint.
        /// </summary>
        /// <param name="itemGuid">the item guid which is an argument must not be an empty Guid</param>
        /// <param name="boundingBox">the bounding box in which the item must be located</param>
        public LayoutConstraint(Guid itemGuid, Rect boundingBox)
        {
            // An empty item Guid could never be matched in the map passed to UpdateDependencies,
            // so the constraint would be bound to no item.
            if (Guid.Empty == itemGuid)
                throw new OwsInvalidArgumentException($"The given item Guid (parameter: {nameof(itemGuid)}) is the empty Guid which is not allowed.");
            // The constraint's own identity is always fresh here; a restored instance gets its
            // stored Guid through the V2 mapper's Guid property.
            Guid = Guid.NewGuid();

            ItemGuid = itemGuid;
            BoundingBox = boundingBox;
        }

        #region - From ISessionPersistenceAware -

        /// <summary>
        /// Holds the Guid what is used throughout the library to reference an instance of this class.
        /// </summary>
        public Guid Guid { get; private set; }

        /// <summary>
        /// Determines and provides all objects inside the given element which implement the <see cref="ISessionPersistenceAware"/> interface.
        /// </summary>
        /// <returns>An enumeration of all objects found which implement the <see cref="ISessionPersistenceAware"/> interface.</returns>
        public IEnumerable<ISessionPersistenceAware> GetPersistenceObjects()
        {
            // The constraint holds no nested persistence-aware objects, so it yields only itself.
            return this.AsEnumerable();
        }

        /// <summary>
        /// Restores the guid stored during a call of <see cref="UpdateGuid"/> and empties the internally stored backup guid.
        /// Without a stored backup guid nothing is changed.
        /// </summary>
        public void ResetGuid()
        {
            // The empty Guid marks "no backup stored", so calling this twice, or before
            // UpdateGuid, leaves Guid untouched.
            if (Guid.Empty == _backupGuid) return;

            Guid = _backupGuid;
            // Clearing the backup makes a second ResetGuid a no-op instead of restoring the same
            // value again.
            _backupGuid = Guid.Empty;
        }

        /// <summary>
        /// Updates dependencies (eg. media creator guid) based on the following map of old->new guids.
        /// If no matching for old-> value is found, then the guid value is not changed as this
        /// means that the new Guid does not have any relationship to the old Guid.
        /// </summary>
        /// <param name="map">An instance of a <see cref="IReadOnlyDictionary{TKey,TValue}"/> which is used to lookup a new Guid based on the old one.</param>
        public void UpdateDependencies(IReadOnlyDictionary<Guid, Guid> map)
        {
            // An item Guid with no entry in the map keeps its value, since the item was not
            // re-identified.
            if (!map.TryGetValue(ItemGuid, out var liveGuid)) return;
            // An empty replacement would break the rule the constructor enforces on ItemGuid, so
            // it is rejected rather than stored.
            if (Guid.Empty == liveGuid)
                throw new OwsInvalidDataException("The referenced replacement Guid for the item Guid is the empty Guid which is not allowed.");

            ItemGuid = liveGuid;
        }

        /// <summary>
        /// Updates the internally stored guid which is a result of all Guid circulations after cloning occurred.
        /// The old guid is stored as it is required in the process of loading a backup into the system.
        /// The <see cref="UpdateDependencies"/> method requires the old Guid to correctly identify all objects what must be updated.
        /// </summary>
        /// <param name="newGuid">The new Guid which must not be the empty Guid.</param>
        public void UpdateGuid(Guid newGuid)
        {
            // Rejecting the empty Guid also keeps ResetGuid working, as an empty backup would
            // otherwise read as "nothing stored".
            if (newGuid == Guid.Empty)
                throw new OwsInvalidArgumentException("The value of the given new Guid for the id is the empty Guid what is not allowed.");

            // The old Guid is kept before overwriting so ResetGuid can undo this; a second
            // UpdateGuid before a reset overwrites the backup, so only one step can be undone.
            _backupGuid = Guid;
            Guid = newGuid;
        }

        /// <summary>
        /// Does nothing as a layout constraint holds no key.
        /// </summary>
        /// <param name="newKey">the new key value which is generated by a MediaSessionProvider</param>
        public void UpdateKey(int newKey)
        {
        }

        /// <summary>
        /// Does nothing as a layout constraint holds no key.
        /// </summary>
        public void ResetKey()
        {
        }

        /// <summary>
        /// Does nothing as a layout constraint holds no key.
        /// </summary>
        public void ClearKey()
        {
        }

        #endregion

        /// <summary>
        /// Guid of the item which is positioned within the layout containing this constraint.
        /// </summary>
        public Guid ItemGuid { get; private set; }

        /// <summary>
        /// The bounding box in which the item must be located.
        /// Note: The amount of free space depends on the layout template. Some may have more free space using blend-behavior; others may not.
        /// </summary>
        public Rect BoundingBox { get; }

        /// <summary>
        /// Kept as an alias of BoundingBox because the V1 map reads and writes ItemPosition.
        /// </summary>
        [Obsolete("This property is obsolete please use the property 'BoundingBox' instead.")]
        public Rect ItemPosition => BoundingBox;

        #region - V1 -

        /// <summary>
        /// One mapper per type; both the V1 and V2 maps are registered on it under the same type
        /// name.
        /// </summary>
        [Mapper]
        private static GenericTypeMapper MetaDataMapper { get; set; }

        static LayoutConstraint() => MetaDataMapper = new GenericTypeMapper();

        /// <summary>
        /// V1 is defined before V2; the same type name is registered under versions 1 and 2.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
            DefineMapV2();
        }

        /// <summary>
        /// V2 adds Guid, so the constraint's own identity persists across a backup; ItemPosition is
        /// still written so the data keeps the V1 property.
        /// </summary>
        private static void DefineMapV2()
        {
            // The constructor is fed ItemGuid and BoundingBox first, because it needs a non-empty
            // item Guid; the Prop entries then map the remaining values.
            MetaDataMapper.DefineMap<LayoutConstraint>(2, "Evvovik.Business.MediaDisplay.Contracts.LayoutConstraint", false).Ctor(m => new LayoutConstraint(
                    // required for ctor
                    m.GetValue(i => i.ItemGuid),
                    m.GetValue(i => i.BoundingBox)))
                .Prop(i => i.Guid)
                .Prop(i => i.ItemGuid)
                .Prop(i => i.BoundingBox)
                .Prop(i => i.ItemPosition);
        }

        /// <summary>
        /// V1 data has no Guid entry, so a constraint loaded from it keeps the fresh Guid from its
        /// constructor.
        /// </summary>
        private static void DefineMapV1()
        {
            // V1 stored the box as ItemPosition, so the constructor's bounding box is read from
            // that property.
            MetaDataMapper.DefineMap<LayoutConstraint>(1, "Evvovik.Business.MediaDisplay.Contracts.LayoutConstraint", true).Ctor(m => new LayoutConstraint(
                    // required for ctor
                    m.GetValue(i => i.ItemGuid),
                    m.GetValue(i => i.ItemPosition)))
                .Prop(i => i.ItemGuid)
                .Prop(i => i.ItemPosition);
        }
        #endregion V1

    }
}
