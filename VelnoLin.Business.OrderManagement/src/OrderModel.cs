using VelnoLin.Business.Model.MediaBaseDescriptor;
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.OrderManagement
{
    /// <summary>
    /// An order backed by its order record: the simple values are read from and written to the
    /// record, the media type, patient, users and regions are kept here and written to the record
    /// by <see cref="ToDto"/>.
    /// </summary>
    public class OrderModel : IOrderModel, IAccessRadiologyTech, IAccessOrderModelKey
    {
        private readonly OrderDto _order;
        private ClassicRegionCollection _classicRegions;

        /// <param name="order">The record the model reads and writes.</param>
        /// <param name="findUser">The user model of a stored user, or null (may be null: the stored user is shown as stored).</param>
        public OrderModel(OrderDto order, Func<UserDto, IUserModel> findUser = null)
        {
            _order = order ?? throw new ArgumentNullException(nameof(order));
            OrderMediaType = order.OrderMediaType != null ? new MediaBaseDescriptorModel(order.OrderMediaType) : null;
            Patient = new PatientSnapshot(order.PatientId, order.PatientGuid, order.PatientFirstName, order.PatientLastName, order.PatientBirthDate, order.PatientSex)
            {
                IsPatientPregnant = order.IsPatientPregnant,
                WeekOfPregnancy = order.WeekOfPregnancy > 0 ? order.WeekOfPregnancy : (int?)null
            };
            IndicatingDoctor = ToUserModel(order.IndicatingDoctor, findUser);
            RadiologyTech = ToUserModel(order.RadiologyTech, findUser);
            _classicRegions = ClassicRegionCollection.SafeDeserialize(order.AnatomicRegions);
        }

        public Guid Guid => _order.Guid;

        public int Key => _order.Key;

        public Guid? Parent
        {
            get => _order.Parent;
            set => _order.Parent = value;
        }

        public DateTime CreationTimeStamp => _order.CreationTimeStamp;

        public OrderState State
        {
            get => _order.State;
            internal set => _order.State = value;
        }

        public OrderExecutionMode ExecutionMode => _order.ExecutionMode ?? default(OrderExecutionMode);

        public IMediaBaseDescriptorModel OrderMediaType { get; set; }

        public PatientSnapshot Patient { get; set; }

        public string Reason
        {
            get => _order.Reason;
            set => _order.Reason = value;
        }

        public string RequestingStation
        {
            get => _order.RequestingStation;
            set => _order.RequestingStation = value;
        }

        public IUserModel IndicatingDoctor { get; set; }

        public IUserModel RadiologyTech { get; set; }

        public long ExternalOrderId
        {
            get => _order.ExternalOrderId;
            set => _order.ExternalOrderId = value;
        }

        public string ExternalAccessionNumber
        {
            get => _order.ExternalAccessionNumber;
            set => _order.ExternalAccessionNumber = value;
        }

        public ScanMode ScanMode
        {
            get => _order.ScanMode;
            set => _order.ScanMode = value;
        }

        /// <summary>
        /// A <see cref="ClassicRegionCollection"/>: regions can be added to it; setting it takes the
        /// non-blank names given, without repeats.
        /// </summary>
        public IEnumerable<string> ClassicRegions
        {
            get => _classicRegions;
            set => _classicRegions = ClassicRegionCollection.SafeBuild(value);
        }

        /// <summary>
        /// The record with all values of the model written to it.
        /// </summary>
        internal OrderDto ToDto()
        {
            _order.OrderMediaType = VelnoLin.Business.OrderManagement.OrderMediaType.ToDto(OrderMediaType);
            _order.AnatomicRegions = _classicRegions.Serialize();
            _order.IndicatingDoctor = ToUserDto(IndicatingDoctor);
            _order.RadiologyTech = ToUserDto(RadiologyTech);

            var patient = Patient;
            _order.PatientId = patient?.Key ?? 0;
            _order.PatientGuid = patient?.Guid ?? Guid.Empty;
            _order.PatientFirstName = patient?.FirstName;
            _order.PatientLastName = patient?.LastName;
            _order.PatientBirthDate = patient?.BirthDate;
            _order.PatientSex = patient?.Sex ?? default(VelnoLin.Tools.Sex);
            _order.IsPatientPregnant = patient?.IsPatientPregnant ?? false;
            _order.WeekOfPregnancy = patient?.WeekOfPregnancy ?? 0;
            return _order;
        }

        /// <summary>
        /// Takes the key the order was stored under.
        /// </summary>
        internal void AcceptStored(OrderDto stored)
        {
            if (stored != null && stored.Key != 0)
            {
                _order.Key = stored.Key;
            }
        }

        public override string ToString() => $"Order {Guid} ({State})";

        private static IUserModel ToUserModel(UserDto user, Func<UserDto, IUserModel> findUser)
        {
            if (user == null)
            {
                return null;
            }

            return findUser?.Invoke(user) ?? new StoredUser(user);
        }

        private static UserDto ToUserDto(IUserModel user)
        {
            if (user == null)
            {
                return null;
            }

            return new UserDto
            {
                Key = user.Key,
                Guid = user.Guid,
                Degree = user.Degree,
                FirstName = user.FirstName,
                LastName = user.LastName,
                IsActive = user.IsActive,
                Roles = (user.Roles ?? Enumerable.Empty<RoleNames>()).Select(role => new RoleDto { RoleName = role.ToString() }).ToList()
            };
        }
    }
}
