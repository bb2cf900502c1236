using System;
using Evvovik.Api.Common.V2.DomainModel;

namespace Evvovik.Api.Common.V2.Device
{
    /// <summary>
    /// Base class of device registration classes which can be used to share
    /// functionality between <see cref="DeviceRegistration{TContext}"/>  classes.
    /// </summary>
    public abstract class DeviceRegistration
    {
        /// <summary>
        /// Disallow instantiation of this class.
        /// </summary>
        protected DeviceRegistration()
        {
        }

        /// <summary>
        /// Name of the device.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Location of the device.
        /// </summary>
        public string Location { get; protected set; }

        /// <summary>
        /// Preview image of the device.
        /// </summary>
        public Uri PreviewImage { get; protected set; }

        /// <summary>
        /// Default logical name of the media descriptor of this device.
        /// <see cref="IMediaDescriptorSummary.LogicalName"/>
        /// <seealso cref="Evvovik.Api.Common.V2.Media.IMediaDescriptorService"/>
        /// </summary>
        public string DefaultMediaDescriptorLogicalName { get; protected set; }

        /// <summary>
        /// Request to check the required space for the device bypassing the
        /// type of acquisition.
        /// </summary>
        public Func<IAcquisitionType, MemorySize> GetRequiredSpace { get; protected set; }

        /// <summary>
        /// Request to check the availability of the device bypassing the
        /// type of acquisition.
        /// </summary>
        public Func<IAcquisitionType, bool> CheckAvailability { get; protected set; }

        /// <summary>
        /// Factory method to create an instance of <see cref="IAcquisitionContext"/>.
        /// </summary>
        public Func<IOrderSummary, IAcquisitionContext> AcquisitionContextFactory { get; protected set; }
    }

    /// <summary>
    /// Represents a registration of a capturing device.
    /// </summary>
    /// <typeparam name="TContext">The type of the associated <see cref="IAcquisitionContext"/>.</typeparam>
    public sealed class DeviceRegistration<TContext> : DeviceRegistration
        where TContext : IAcquisitionContext
    {
        /// <summary>
        /// Initializes a new <see cref="DeviceRegistration{TContext}"/> instance.
        /// </summary>
        /// <param name="name">name of the device.</param>
        /// <param name="location">enum value indicating the location of the device.</param>
        /// <param name="defaultMediaDescriptorLogicalName">the id of the media descriptor the device will use in its acquired media objects.</param>
        /// <param name="getRequiredSpace">A <see cref="Func{Ton,TResult}"/> returning the required space of the device.</param>
        /// <param name="checkAvailability">A <see cref="Func{Ton,TResult}"/> checking the availability of the device.</param>
        /// <param name="acquisitionContextFactory">A <see cref="Func{Ton,TResult}"/> for instantiating <see cref="IAcquisitionContext"/>s.</param>
        /// <param name="previewImage">The image of the device.</param>
        public DeviceRegistration(
            string name,
            string location,
            string defaultMediaDescriptorLogicalName,
            Func<IAcquisitionType, MemorySize> getRequiredSpace,
            Func<IAcquisitionType, bool> checkAvailability,
            Func<IOrderSummary, TContext> acquisitionContextFactory,
            Uri previewImage = null)
        {
            // Every value is stored as given and none is checked for null. Only previewImage is
            // optional.
            Name = name;
            Location = location;
            PreviewImage = previewImage;
            DefaultMediaDescriptorLogicalName = defaultMediaDescriptorLogicalName;
            CheckAvailability = checkAvailability;
            GetRequiredSpace = getRequiredSpace;

            // The typed factory is wrapped in a lambda because Func<IOrderSummary, TContext>
            // cannot be assigned to the base property's Func<IOrderSummary, IAcquisitionContext>
            // when TContext is not constrained to be a reference type. Func's variance only covers
            // reference types, so the lambda boxes a struct result.
            AcquisitionContextFactory = order => acquisitionContextFactory(order);
        }
    }
}
