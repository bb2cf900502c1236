/*
 * Combines two sequential GET calls to the health service into one server system information
 * result. The base system information is fetched first, then a dictionary of database file
 * details. Four of those values are copied into the result. Each response is disposed once its
 * content has been read with the client's Serializer.
 */
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools.Extensions.WebApi;
using Evvovik.GlobalTools;
using Evvovik.SystemHealth.ClientModule.Master;
using Evvovik.SystemHealth.Contracts;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.SystemHealth.ClientModule.RestClients
{
    public partial class SystemHealthClient : ClientBase
    {
        #region Api calls
        /// <summary>
        /// The two requests run one after another, so the database call starts only after the first
        /// response is read; both calls use the same cancellation token.
        /// </summary>
        public async Task<ServerSystemInformation> GetServerSystemInformation(CancellationToken cancellationToken = default)
        {
            ServerSystemInformation serverSystemInfo;
            using (HttpResponseMessage responseMessage = await this.HttpClient.GetAsync($"{this.ServiceName}/GetServerSystemInformationAsync", HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
            {
                serverSystemInfo = (await responseMessage.GetContentResultAsync<ServerSystemInformation>(this.Serializer).ConfigureAwait(false));
            }

            Dictionary <string, string > dbInfo;
            using (HttpResponseMessage dbInfoResponse = await this.HttpClient.GetAsync($"{this.ServiceName}/GetDatabaseInfo", HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
            {
                dbInfo = (await dbInfoResponse.GetContentResultAsync<Dictionary<string, string>>(this.Serializer).ConfigureAwait(false));
            }

            // Each lookup key is the enum member's name; an absent key yields "n.a.", e.g. a
            // dictionary holding only DATA leaves the other three fields "n.a.".
            serverSystemInfo.DBDataPath = dbInfo.ContainsKey(EnumDatabaseFileInfo.DATA.ToString()) ? dbInfo[EnumDatabaseFileInfo.DATA.ToString()] : "n.a.";
            serverSystemInfo.DBLogPath = dbInfo.ContainsKey(EnumDatabaseFileInfo.LOG.ToString()) ? dbInfo[EnumDatabaseFileInfo.LOG.ToString()] : "n.a.";
            serverSystemInfo.DBTempPath = dbInfo.ContainsKey(EnumDatabaseFileInfo.TEMP.ToString()) ? dbInfo[EnumDatabaseFileInfo.TEMP.ToString()] : "n.a.";
            serverSystemInfo.DBServerName = dbInfo.ContainsKey(EnumDatabaseFileInfo.SERVERNAME.ToString()) ? dbInfo[EnumDatabaseFileInfo.SERVERNAME.ToString()] : "n.a.";


            return serverSystemInfo;
        }

        #endregion
    }
}
