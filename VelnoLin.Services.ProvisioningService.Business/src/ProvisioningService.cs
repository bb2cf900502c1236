using System;
using System.Data;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Services.ProvisioningService.Business
{
    /// <summary>
    /// The server's provisioning service over the server's database (each call on a connection of its own): the jobs
    /// run on the server and on the stations, and the classic stations registered for the migration.
    /// </summary>
    public class ProvisioningService : IProvisioningService
    {
        private readonly Func<IDbConnection> _openConnection;

        /// <param name="openConnection">Gives a connection to the server's database; the service disposes it after the call.</param>
        public ProvisioningService(Func<IDbConnection> openConnection)
        {
            _openConnection = openConnection ?? throw new ArgumentNullException(nameof(openConnection));
        }

        public Response<ProvisioningJobDescriptor> GetServerInitialJob(GetServerProvisioningJobRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            return Run(store => store.GetInitialJob(request.PackageId, request.VersionId, TargetType.Server, null));
        }

        public Response<ProvisioningJobDescriptor> GetClientInitialJob(GetClientProvisioningJobRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            return Run(store => store.GetInitialJob(request.PackageId, request.VersionId, TargetType.Station, request.ClientNetBiosName ?? string.Empty));
        }

        public Response<LegacyDataDescriptor> GetLegacyData()
        {
            return Run(store => store.GetLegacyData());
        }

        public Response SaveJob(ProvisioningJobDescriptor job)
        {
            return Run(store =>
            {
                store.Save(job);
                return true;
            });
        }

        public Response Delete(DeleteProvisioningJobRequest request)
        {
            var response = Run(store => store.Delete(request));
            if (response.Succeeded && !response.Result)
            {
                response.AppendError("No provisioning job {0}.", request.ProvisioningJobId);
            }

            return response;
        }

        public Response RegisterLegacyStation(RegisterLegacyStationRequest request)
        {
            return Run(store =>
            {
                store.RegisterLegacyStation(request);
                return true;
            });
        }

        public Response UnregisterLegacyStation(UnregisterLegacyStationRequest request)
        {
            var response = Run(store => store.UnregisterLegacyStation(request));
            if (response.Succeeded && !response.Result)
            {
                response.AppendError("The station '{0}' is not registered.", request.StationName);
            }

            return response;
        }

        private Response<TResult> Run<TResult>(Func<ProvisioningJobStore, TResult> action)
        {
            try
            {
                using (var connection = _openConnection())
                {
                    return new Response<TResult> { Succeeded = true, Result = action(new ProvisioningJobStore(connection)) };
                }
            }
            catch (Exception ex)
            {
                return Response<TResult>.CreateErrorResponse(ex, "The provisioning service call failed.");
            }
        }
    }
}
