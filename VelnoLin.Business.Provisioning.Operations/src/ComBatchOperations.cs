using System;
using System.IO;
using System.Reflection;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Registers COM servers by running their registration batch file.
    /// </summary>
    public static class ComRegistrationOperations
    {
        /// <summary>
        /// Runs <see cref="IComBatchExecutionOperation.BatchFile"/> with its arguments in its working
        /// directory and waits for it. Throws when the file is missing or the batch fails.
        /// </summary>
        public static void ExecuteRegistrationBatch(IComBatchExecutionOperation operation, CancellationToken cancellationToken)
        {
            ComBatch.Run(operation, "registration", cancellationToken);
        }

        /// <summary>
        /// Sets the identity of the COM+ application to its user through the COM+ catalog.
        /// </summary>
        public static void GrantComPrivileges(IComPrivilegesOperation operation, CancellationToken cancellationToken)
        {
            if (operation == null) throw new ArgumentNullException(nameof(operation));
            cancellationToken.ThrowIfCancellationRequested();

            var catalogType = Type.GetTypeFromProgID("COMAdmin.COMAdminCatalog")
                              ?? throw new InvalidOperationException("The COM+ catalog is not available on this machine.");
            var catalog = Activator.CreateInstance(catalogType);
            var applications = Invoke(catalog, "GetCollection", "Applications");
            Invoke(applications, "Populate");
            var count = (int)applications.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, applications, null);
            for (var i = 0; i < count; i++)
            {
                var application = applications.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, applications, new object[] { i });
                var key = application.GetType().InvokeMember("Key", BindingFlags.GetProperty, null, application, null)?.ToString();
                if (Guid.TryParse(key, out var id) && id == operation.ComApplicationId)
                {
                    application.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, application, new object[] { "Identity", operation.ComApplicationUser });
                    Invoke(applications, "SaveChanges");
                    return;
                }
            }

            throw new InvalidOperationException($"The COM+ application '{operation.ComApplicationName}' ({operation.ComApplicationId}) is not registered.");
        }

        private static object Invoke(object target, string method, params object[] arguments)
        {
            return target.GetType().InvokeMember(method, BindingFlags.InvokeMethod, null, target, arguments);
        }
    }

    /// <summary>
    /// Unregisters COM servers by running their unregistration batch file.
    /// </summary>
    public static class ComUnregistrationOperations
    {
        /// <summary>
        /// Runs <see cref="IComBatchExecutionOperation.BatchFile"/> with its arguments in its working
        /// directory and waits for it. Throws when the file is missing or the batch fails.
        /// </summary>
        public static void ExecuteUnregistrationBatch(IComBatchExecutionOperation operation, CancellationToken cancellationToken)
        {
            ComBatch.Run(operation, "unregistration", cancellationToken);
        }
    }

    internal static class ComBatch
    {
        public static void Run(IComBatchExecutionOperation operation, string purpose, CancellationToken cancellationToken)
        {
            if (operation == null) throw new ArgumentNullException(nameof(operation));
            if (string.IsNullOrWhiteSpace(operation.BatchFile)) throw new ArgumentException($"No COM {purpose} batch file is given.", nameof(operation));
            cancellationToken.ThrowIfCancellationRequested();

            if (!File.Exists(operation.BatchFile))
            {
                throw new FileNotFoundException($"The COM {purpose} batch file '{operation.BatchFile}' does not exist.", operation.BatchFile);
            }

            // cmd /c strips the outer quotes, so the quoted batch file and its arguments are
            // wrapped in one more pair.
            var arguments = $"/c \"\"{operation.BatchFile}\" {operation.Arguments}\"";
            SystemTool.Run("cmd.exe", arguments, $"run the COM {purpose} batch file '{operation.BatchFile}'", workingDirectory: operation.WorkingDirectory);
        }
    }
}
