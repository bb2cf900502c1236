using System;
using System.Data.SqlClient;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Services.ProvisioningService.Business
{
    /// <summary>
    /// The provisioning records kept directly in a SQL Server database (the SIDEXIS database a provisioning tool
    /// reaches by its descriptor, where the provisioning service is not running yet or any longer).
    /// </summary>
    public static class ProvisioningAdministrator
    {
        /// <summary>
        /// Saves <paramref name="job"/> in the database of <paramref name="databaseDescriptor"/>.
        /// </summary>
        public static Response Save(DatabaseDescriptor databaseDescriptor, ProvisioningJobDescriptor job)
        {
            return Run(databaseDescriptor, store =>
            {
                store.Save(job);
                return new Response { Succeeded = true };
            });
        }

        /// <summary>
        /// Deletes the job of <paramref name="request"/> from the database of <paramref name="databaseDescriptor"/>;
        /// the response fails when there is no such job.
        /// </summary>
        public static Response Delete(DatabaseDescriptor databaseDescriptor, DeleteProvisioningJobRequest request)
        {
            return Run(databaseDescriptor, store =>
            {
                var response = new Response { Succeeded = true };
                if (!store.Delete(request))
                {
                    response.AppendError("No provisioning job {0} of package {1} and version {2}.", request.ProvisioningJobId, request.PackageId, request.VersionId);
                }

                return response;
            });
        }

        private static Response Run(DatabaseDescriptor databaseDescriptor, Func<ProvisioningJobStore, Response> action)
        {
            if (databaseDescriptor == null) throw new ArgumentNullException(nameof(databaseDescriptor));

            try
            {
                using (var connection = new SqlConnection(databaseDescriptor.BuildConnectionString()))
                {
                    return action(new ProvisioningJobStore(connection));
                }
            }
            catch (Exception ex)
            {
                var response = new Response();
                response.AppendError(ex);
                return response;
            }
        }
    }
}
