using System;
using Microsoft.Win32;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Writes the deployment share into the machine's registry (64-bit view). The request's value
    /// path is a key path below HKEY_LOCAL_MACHINE whose last part names the value, e.g.
    /// SOFTWARE\Evvovik\SIDEXIS4\Provisioning\DeploymentShare.
    /// </summary>
    public class WriteDeploymentShareRegistryValueStep : ActionStep<WriteDeploymentShareRegistryValueRequest>
    {
        protected override IResponse Execute(WriteDeploymentShareRegistryValueRequest request)
        {
            // A null path gives -1. Both a path with no key part and a path ending in a backslash
            // are rejected.
            var separator = request.DeploymentShareRegistryValue?.LastIndexOf('\\') ?? -1;
            if (separator <= 0 || separator == request.DeploymentShareRegistryValue.Length - 1)
            {
                throw new ArgumentException($"'{request.DeploymentShareRegistryValue}' names no registry key and value.", nameof(request));
            }

            // "SOFTWARE\X\Share" gives key "SOFTWARE\X" and value "Share".
            var keyPath = request.DeploymentShareRegistryValue.Substring(0, separator);
            var valueName = request.DeploymentShareRegistryValue.Substring(separator + 1);

            // The 64-bit view applies even in a 32-bit process, and missing keys are created.
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var key = baseKey.CreateSubKey(keyPath))
            {
                key.SetValue(valueName, request.DeploymentShare ?? string.Empty, RegistryValueKind.String);
            }

            var response = new Response { Succeeded = true };
            response.AppendInfo("Registry value '{0}' set to '{1}'.", request.DeploymentShareRegistryValue, request.DeploymentShare);
            return response;
        }
    }
}
