/*
 * Converts a Windows service restart descriptor to its DTO and back, asserting first that the
 * input is not null. Reset carries the error-free period in seconds and RestartDelays the delays
 * in milliseconds, so units are unchanged across the round trip.
 */
namespace Evvovik.Business.Provisioning.Extensions
{
	using Contracts;
	using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;
	using VelnoLin.Infrastructure.Core.Assertions;

	public static class ServiceRestartConfigExtensions
	{
		public static ServiceRestartConfigDto ToServiceRestartConfigDto

			(this ServiceRestartDescriptor descriptor)
		{
			Assertion.NotNull(descriptor, nameof(descriptor));

			return new ServiceRestartConfigDto
						{	ServiceName		= descriptor.ServiceName
						,	Reset			= descriptor.ErrorFreePeriodUntilResetInSeconds
						,	RestartDelays	= descriptor.RestartDelaysInMilliseconds
						};
		}

		public static ServiceRestartDescriptor ToServiceRestartDescriptor

			(this ServiceRestartConfigDto dto)
		{
			Assertion.NotNull(dto, nameof(dto));

			// Arguments follow the constructor's order: name, reset period, then delays.
			return new ServiceRestartDescriptor(dto.ServiceName, dto.Reset, dto.RestartDelays);
		}
    }
}
