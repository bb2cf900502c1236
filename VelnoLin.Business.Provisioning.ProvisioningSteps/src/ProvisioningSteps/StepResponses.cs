using System.Collections.Generic;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// The response of a step whose operation ran through: succeeded, with the operation's messages
    /// as info hints. A failing operation throws; the job engine turns that into a failed response.
    /// </summary>
    internal static class StepResponses
    {
        public static IResponse Succeeded(IEnumerable<string> infos = null)
        {
            var response = new Response { Succeeded = true };
            if (infos != null)
            {
                foreach (var info in infos)
                {
                    response.AppendInfo("{0}", info);
                }
            }

            return response;
        }
    }
}
