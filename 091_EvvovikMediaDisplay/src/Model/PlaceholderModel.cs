using System;
using System.Collections.Generic;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using System.Linq.Expressions;
using VelnoLin.Tools.Extensions;

namespace Evvovik.MediaDisplay.Model
{
	public sealed class PlaceholderModel : NotifyPropertyChangedBase, IPlaceholderModel
	{
        #region SessionPersistence: Guid

        public Guid Guid
        {
	        get => _guid;
            private set
            {
                _guid = value;
            }
        }

		public IEnumerable<ISessionPersistenceAware> GetPersistenceObjects()
		{
			// The object returns itself as its only persistence object because a placeholder holds
			// no nested persistent children.
			return this.AsEnumerable();
		}

        /// <summary>
        /// Resets the Guid of the session persistent object to the last known value
        /// if some action with this had changed the Guid to the empty Guid.
        /// </summary>
        /// <remarks>
        /// Do not use this method if you would like to update the Guid outside of the persistence handling.
        /// In this case use <see cref="UpdateGuid"/>. OTOH if a session persistence component set the Guid to empty
        /// of the given Guid for any reason and in this case you would like to reset the Guid to the last valid value
        /// than you can use this method to do that.
        /// This is the only way to set the Guid back after it was set to the empty Guid.
        /// </remarks>
        public void ResetGuid()
        {
            // With no backup stored, this does nothing, so a second call after a successful reset
            // leaves the Guid unchanged.
            if (_backupGuid != Guid.Empty)
            {
                Guid = _backupGuid;
                // The backup is cleared after use, so each UpdateGuid allows at most one reset.
                _backupGuid = Guid.Empty;
            }
        }

        /// <summary>
        /// Updates all to the session related aspects dependencies with the help
        /// of the given map which contains the mapping from the old Guids to the new Guids.
        /// </summary>
        /// <param name="map">The map with the old Guids and the new ones which are used for the updating of dependencies.</param>
        public void UpdateDependencies(IReadOnlyDictionary<Guid, Guid> map)
        {
            // There are no dependencies.
        }

        /// <summary>
        /// Replaces the Guid part of the session persistent identification by another one.
        /// </summary>
        /// <param name="newGuid">
        /// The new Guid used to update the one of the session persistence identification aspect.
        /// </param>
        /// <remarks>
        /// Do not use this method if you are wanting to reset the Guid in the persistence handling after it was set to empty.
        /// In this case use <see cref="ResetGuid"/>. OTOH use this method to replace the old Guid by a new one.
        /// The value of the Guid parameter must not be empty Guid.
        /// </remarks>
        public void UpdateGuid(Guid newGuid)
        {
            if (newGuid == Guid.Empty)
            {
                throw new OwsInvalidArgumentException("The value of the given new Guid for the id is the empty Guid what is not allowed.");
            }

            // The current Guid is kept so ResetGuid can restore it later; calling UpdateGuid twice
            // keeps only the Guid that was current just before the second call.
            _backupGuid = Guid;
            Guid = newGuid;
        }
        #endregion

        #region SessionPersistence: Key

        /// <summary>
        /// Updates the key of the persistence handling aspect.
        /// </summary>
        /// <param name="newKey">The new key of the persistence handling aspect.</param>
        /// <remarks>This method does nothing here. It is only for the interface implementation.</remarks>
        public void UpdateKey(int newKey)
        {
            // Nothing to do
        }

        /// <summary>
        /// Resets the key of the session persistent object to the last known value
        /// if some action with this had changed the key to 0.
        /// </summary>
        /// <remarks>
        /// This method does nothing here. It is only for the interface implementation.
        /// Do not use this method if you would like to update the key outside of the persistence handling.
        /// In this case use <see cref="UpdateKey"/>. OTOH if a session persistence component set the key to 0
        /// of the given new key for any reason you can use this method to do that.
        /// If the key is not 0 when this method is called the behavior is undefined.
        /// This is the only way to set the key back after it is set to 0.
        /// </remarks>
        public void ResetKey()
        {
            // Nothing to do
        }

        /// <summary>
        /// Resets the key which is used for linking of session persistend objects to 0.
        /// Normally this used in before a object is saved (serialized) as value to save.
        /// After loading the object will be updated with the help of the new keys generated during loading.
        /// </summary>
        /// <remarks>
        /// This method does nothing here. It is only for the interface implementation.
        /// Normally you should not use this method directly because that is done by the underlying session persistence context.
        /// If you need to reset the key call <see cref="ResetKey"/>.
        /// </remarks>
        public void ClearKey()
        {
            // Nothing to do.
        }

        #endregion

        private Guid _backupGuid;
        private double _width;
        private double _height;
        private double _x;
        private double _y;

        private Guid _guid;
        private readonly Guid viewsetHostModelGuid;
		private int orderPosition;

        static PlaceholderModel()
	    {
	        // The mapper must exist before InitializeMapper runs DefineMapV1, which defines its
	        // maps on it.
	        MetaDataMapper = new GenericTypeMapper();
	    }

	    [MapperInitialization]
	    static void InitializeMapper()
	    {
	        DefineMapV1();
	    }

        /// <summary>
        /// Used only by the mapper when loading a session, so the saved Guid is reused instead of
        /// creating a new one; width, height and position are filled in afterwards through their
        /// setters.
        /// </summary>
        private PlaceholderModel(Guid guid, Guid viewSetHostModelGuid, int orderPosition)
	    {
		    _backupGuid = Guid.Empty;
		    Guid = guid;
		    this.viewsetHostModelGuid = viewSetHostModelGuid;
		    OrderPosition = orderPosition;
		}

		public PlaceholderModel(Guid viewSetHostModelGuid, int orderPosition)
		{
			_backupGuid = Guid.Empty;
			// Each new placeholder gets a fresh Guid, while the owning view set is given by the
			// caller and never changes afterwards.
			Guid = System.Guid.NewGuid();
			this.viewsetHostModelGuid = viewSetHostModelGuid;
			OrderPosition = orderPosition;
		}

		public Guid ViewsetHostModelGuid
		{
			get => viewsetHostModelGuid;
		}

	    public int OrderPosition
	    {
		    get => orderPosition;
		    // Order position is stored as given, with no range check and no change notification,
		    // unlike the size and position properties.
		    set => orderPosition = value;
	    }

        #region Size

        public double Width
        {
            get { return _width; }

            set
            {
                // Clamping comes before the NaN check, so out-of-range input such as a negative
                // width becomes 0.0, but NaN must still be rejected because it cannot be clamped
                // into the range.
                var v = WidthRange.ClampValue(value);
                v.AssertIsNotNaN();
                // Raises the change notification only when the clamped value differs from the
                // stored one, so setting the same width twice notifies once.
                CompareSetRaiseProperty(ref _width, v, () => Width);
            }
        }
        public RangeWithDefault<double> WidthRange
        {
            // Width may be any value from 0 upward; 512.0 is only the range default and is not
            // applied to _width, which starts at 0.0 until it is set.
            get { return RangeWithDefault.Of(0.0, double.PositiveInfinity, 512.0); }
        }

        public double Height
        {
            get { return _height; }

            set
            {
                var v = HeightRange.ClampValue(value);
                v.AssertIsNotNaN();
                CompareSetRaiseProperty(ref _height, v, () => Height);
            }
        }
        public RangeWithDefault<double> HeightRange
        {
            get { return RangeWithDefault.Of(0.0, double.PositiveInfinity, 512.0); }
        }
        #endregion

        #region Position

        public double X
        {
            get { return _x; }

            set
            {
                // Negative positions are clamped to 0.0, so X = -10 is stored as 0 and the
                // placeholder is never placed left of the origin.
                var v = XRange.ClampValue(value);
                v.AssertIsNotNaN();
                this.CompareSetRaiseProperty(ref _x, v, () => X);
            }
        }

        public RangeWithDefault<double> XRange
        {
            get { return RangeWithDefault.Of(0.0, double.PositiveInfinity, 0.0); }
        }

        public double Y
        {
            get { return _y; }

            set
            {
                var v = YRange.ClampValue(value);
                v.AssertIsNotNaN();
                this.CompareSetRaiseProperty(ref _y, v, () => Y);
            }
        }
        public RangeWithDefault<double> YRange
        {
            get { return RangeWithDefault.Of(0.0, double.PositiveInfinity, 0.0); }
        }
        #endregion


        [Mapper]
        static GenericTypeMapper MetaDataMapper { get; }

        static void DefineMapV1()
		{
			// The persistent type name is written into saved sessions, so changing it or the
			// version number stops older sessions from loading as this type.
			var type = MetaDataMapper
			   .DefineMap<PlaceholderModel>
			   (
				  version: 1,
				  persistentTypeName: "Evvovik.Business.MediaDisplay.PlaceholderModel",
				  async: true
			   )
			   .Ctor
			   (
				  ctor: mo => new PlaceholderModel
				  (
					mo.GetValue<Guid>(i => i.Guid),
					mo.GetValue<Guid>(i => i.ViewsetHostModelGuid),
					mo.GetValue<int>(i => i.OrderPosition )
				  )
			   )
			   .Prop
			   (
				  getter: i => i.Guid
			   )
			   .Prop
			   (
					getter: i => i.ViewsetHostModelGuid
			   )
			   .Prop
			   (
					getter: i => i.OrderPosition
			   )
			   .Prop
			   (
				   getter: i => i.Width
			   )
			   .Prop
			   (
					getter: i => i.Height
			   )
			   .Prop
			   (
					getter: i => i.X
			   )
			   .Prop
			   (
					getter: i => i.Y
			   );
		}
	}
}
