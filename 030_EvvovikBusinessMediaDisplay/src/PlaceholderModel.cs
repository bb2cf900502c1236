/*
 * Models one rectangular slot of a viewset: a position and size tied to the Guid of its host model
 * and an order position. The coordinate and size setters clamp the incoming value to its range,
 * assert that the result is not NaN, and then store it. The Guid can be swapped through UpdateGuid
 * and reverted one step through ResetGuid, with the previous value kept in a backup field between
 * the two calls. The key calls and UpdateDependencies leave the model unchanged. Persistence goes
 * through a static mapper whose version-1 map rebuilds instances through the private constructor.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.TypeMapping;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Evvovik.Business.MediaDisplay
{
    /// <summary>
    /// Represents a placeholder in the ViewSet
    /// </summary>
    public sealed class PlaceholderModel : NotifyPropertyChangedBase, IPlaceholderModel
    {
        private double _width;
        private double _height;
        private double _x;
        private double _y;
        /// <summary>
        /// Guid.Empty here means no swap is pending; ResetGuid relies on this value to tell whether
        /// there is anything to revert.
        /// </summary>
        private Guid _backupGuid = Guid.Empty;

        /// <summary>
        /// Defines mapping which is registered towards <see cref="MetaDataMapping"/>
        /// </summary>
        [MapperAttribute] private static GenericTypeMapper MetaDataMapper { get; } = new GenericTypeMapper();

        /// <summary>
        /// Registers the version-1 map on the static mapper when the mapper is initialized.
        /// </summary>
        [MapperInitializationAttribute]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        /// <summary>
        /// Used only by the mapper, so a restored instance keeps its persisted Guid instead of
        /// drawing a new one.
        /// </summary>
        private PlaceholderModel(Guid guid, Guid viewSetHostModelGuid, int orderPosition)
        {
            Guid = guid;
            ViewsetHostModelGuid = viewSetHostModelGuid;
            OrderPosition = orderPosition;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public PlaceholderModel(Guid viewSetHostModelGuid, int orderPosition)
        {
            // Each instance built through this public constructor gets a fresh Guid.
            Guid = System.Guid.NewGuid();
            ViewsetHostModelGuid = viewSetHostModelGuid;
            OrderPosition = orderPosition;
        }

        /// <inheritdoc />
        public Guid Guid { get; private set; }

        /// <inheritdoc />
        public IEnumerable<ISessionPersistenceAware> GetPersistenceObjects() => this.AsEnumerable();

        /// <inheritdoc />
        public void ResetGuid()
        {
            // Without a preceding UpdateGuid there is nothing to revert, so a second ResetGuid in
            // a row leaves the current Guid as it is.
            if (Guid.Empty == _backupGuid)
            {
                return;
            }
            Guid = _backupGuid;
            // Clearing the backup limits the revert to one step: after A, then UpdateGuid(B), then
            // UpdateGuid(C), a reset yields B, not A.
            _backupGuid = Guid.Empty;
        }

        /// <inheritdoc />
        public void UpdateDependencies(IReadOnlyDictionary<Guid, Guid> map)
        {
        }

        /// <inheritdoc />
        public void UpdateGuid(Guid newGuid)
        {
            // The empty Guid is the backup field's "nothing pending" marker, so it is refused as
            // an id.
            if (newGuid == Guid.Empty)
            {
                throw new OwsInvalidArgumentException("The value of the given new Guid for the id is the empty Guid what is not allowed.");
            }
            // Only the Guid held just before this call is kept; any earlier backup is overwritten.
            _backupGuid = Guid;
            Guid = newGuid;
        }

        /// <inheritdoc />
        public void UpdateKey(int newKey)
        {
            // Placeholders keep no integer key, so this call, ResetKey and ClearKey leave the
            // model unchanged.
            return;
        }

        /// <inheritdoc />
        public void ResetKey()
        {
            return;
        }

        /// <inheritdoc />
        public void ClearKey()
        {
            return; 
        }

        /// <summary>
        /// Guid of the parent ViewsetHostModel<see cref="ExpandedViewset"/>
        /// </summary>
        public Guid ViewsetHostModelGuid { get; }

        /// <summary>
        /// Position in <see cref="ExpandedViewset"/> which denotes the order in which the
        /// objects shall be traveled.
        /// </summary>
        public int OrderPosition { get; set; }

        /// <inheritdoc />
        public double Width
        {
            get => _width;
            set
            {
                // The range is 0 to positive infinity, so only negative input is changed: -10
                // becomes 0, while 3000 stays 3000. The NaN check comes after the clamp.
                var newWidth = WidthRange.ClampValue(value);
                newWidth.AssertIsNotNaN();
                this.CompareSetRaiseProperty(ref _width, newWidth); ;
            }
        }

        /// <inheritdoc />
        public RangeWithDefault<double> WidthRange => RangeWithDefault.Of(0.0, double.PositiveInfinity, 512.0);

        /// <inheritdoc />
        public double Height
        {
            get => _height;
            set
            {
                var newHeight = HeightRange.ClampValue(value);
                newHeight.AssertIsNotNaN();
                this.CompareSetRaiseProperty(ref _height, newHeight);
            }
        }

        /// <inheritdoc />
        public RangeWithDefault<double> HeightRange => RangeWithDefault.Of(0.0, double.PositiveInfinity, 512.0);


        /// <inheritdoc />
        public double X
        {
            get => _x;
            set
            {
                // X and Y share the same lower bound of 0, so a placeholder cannot sit left of or
                // above the origin; -5 is stored as 0.
                var newX = XRange.ClampValue(value);
                newX.AssertIsNotNaN();
                this.CompareSetRaiseProperty(ref _x, newX);
            }
        }

        /// <inheritdoc />
        public RangeWithDefault<double> XRange => RangeWithDefault.Of(0.0, double.PositiveInfinity, 0.0);

        /// <inheritdoc />
        public double Y
        {
            get => _y;
            set
            {
                var newY = YRange.ClampValue(value);
                newY.AssertIsNotNaN();
                this.CompareSetRaiseProperty(ref _y, newY);
            }
        }

        /// <inheritdoc />
        public RangeWithDefault<double> YRange => RangeWithDefault.Of(0.0, double.PositiveInfinity, 0.0);

        private static void DefineMapV1()
        {
            // The Ctor entry reads Guid, host Guid and order position from the stored data and
            // passes them to the private constructor. The remaining properties are then assigned
            // through their setters, so restored sizes and coordinates are clamped and checked for
            // NaN again.
            MetaDataMapper.DefineMap<PlaceholderModel>(
                     typeVersion: 1
                    , typeVersionAlias: "Evvovik.Business.MediaDisplay.PlaceholderModel"
                    , skipIdGeneration: true)
                .Ctor(mo => new PlaceholderModel(
                    mo.GetValue((PlaceholderModel i) => i.Guid),
                    mo.GetValue((PlaceholderModel i) => i.ViewsetHostModelGuid),
                    mo.GetValue((PlaceholderModel i) => i.OrderPosition)
                    ))
                .Prop(i => i.Guid)
                .Prop(i => i.ViewsetHostModelGuid)
                .Prop(i => i.OrderPosition)
                .Prop(i => i.Width)
                .Prop(i => i.Height)
                .Prop(i => i.X)
                .Prop(i => i.Y);
        }
    }
}
