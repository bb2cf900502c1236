using System;
using System.IO;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Processes;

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
            var shell = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "cmd.exe");
            var exitCode = ProcessHandler.StartProcessAndWait(shell, arguments, operation.WorkingDirectory,
                ProcessHandler.Options.Sync | ProcessHandler.Options.WaitForExit | ProcessHandler.Options.NoWindow, out var error);

            if (!string.IsNullOrEmpty(error))
            {
                throw new InvalidOperationException($"The COM {purpose} batch file '{operation.BatchFile}' could not be run. {error}");
            }

            var code = exitCode.GetValueOrDefault();
            if (code != 0)
            {
                throw new InvalidOperationException($"The COM {purpose} batch file '{operation.BatchFile}' failed with exit code {code}.");
            }
        }
    }
}
