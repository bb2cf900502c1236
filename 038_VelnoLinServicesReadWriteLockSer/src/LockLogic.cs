namespace VelnoLin.Services.ReadWriteLockService
{
    using VelnoLin.Services.ReadWriteLockService.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Provides the logic for lock services and managers.
    /// </summary>
    public abstract class LockLogic
    {
        /// <summary>
        /// The default name used for logging in the case of unset names.
        /// </summary>
        protected const string DEFAULT_UNKNOWN_NAME = "<Unknown>";

        /// <summary>
        /// The format of generated default names (machine, process, role and instance ID).
        /// </summary>
        private const string DEFAULT_NAMING_FORMAT = "{0}::={1}::={2}::={3}";

        public abstract IList<ILockInfo> TryGetHeldLocks(string requester, LockOwnerScope scope, IEnumerable<ILockInfo> lockFilter);

        public abstract IList<ILockInfo> Synchronize(string requester, IEnumerable<ILockInfo> locksToSynchronize);

        public abstract IList<ILockInfo> AcquireLocks(string requester, IEnumerable<ILockInfo> locksToAcquire);

        public abstract IList<ILockInfo> ReleaseLocks(string requester, IEnumerable<ILockInfo> locksToRelease);

        /// <summary>
        /// Initializes a new logic instance.
        /// </summary>
        /// <param name="name">
        /// The desired name of this instance.
        /// </param>
        /// <param name="type">
        /// The type of this instance (service / manager).
        /// </param>
        /// <param name="loggerService">
        /// The logging service that is to be used for creating a dedicated logger instance.
        /// May also be null, disabling logging of any kind.
        /// </param>
        protected LockLogic(string name, LockPartnerType type, ILoggerService loggerService)
        {
            // A blank or whitespace name is replaced by a generated name. For example, machine
            // "HOST", process "App" and a client give "HOST::=App::=ILockManager::=<new Guid>".
            // Servers use Guid.Empty, so unnamed services in the same process share one name,
            // while each unnamed client gets a unique one.
            Name = string.IsNullOrWhiteSpace(name)
                       ? string.Format(CultureInfo.InvariantCulture, DEFAULT_NAMING_FORMAT, Environment.MachineName, Process.GetCurrentProcess().ProcessName, type == LockPartnerType.Client ? nameof(ILockManager) : nameof(ILockService), type == LockPartnerType.Client ? Guid.NewGuid() : Guid.Empty)
                       : name;

            LockPartnerType = type;
            // Logger is null when no logger service is given, so every use of it must allow for
            // null.
            Logger = loggerService?.GetLogger(Name);
        }

        /// <summary>
        /// The name of this logic instance.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Signals whether this logic instance is a client or a server logic instance.
        /// </summary>
        public LockPartnerType LockPartnerType { get; }

        /// <summary>
        /// The logger that is used by this logic instance (may be null).
        /// </summary>
        protected ILogger Logger { get; }

        #region Methods
        public static ILockInfo ConstructLockInfo(string owner, Guid instanceId, LockLevel level)
        {
            // A blank owner becomes an empty string. It can then never equal a non-empty Name in
            // the success checks.
            return new LockInfo
                   {
                       Owner = string.IsNullOrWhiteSpace(owner) ? string.Empty : owner,
                       InstanceId = instanceId,
                       Level = level
                   };
        }

        public static IList<ILockInfo> ConstructLockInfos(IEnumerable<KeyValuePair<string, IEnumerable<KeyValuePair<Guid, LockLevel>>>> creationInfo)
        {
            var lockInfos = new List<ILockInfo>();
            // Null creation info gives an empty list, never null.
            if (creationInfo == null)
            {
                return lockInfos;
            }

            foreach (var outerPair in creationInfo)
            {
                // An owner with a null sequence is skipped. Entries keep their input order, and
                // duplicates are not merged.
                if (outerPair.Value != null)
                {
                    lockInfos.AddRange(outerPair.Value.Select(innerPair => ConstructLockInfo(outerPair.Key, innerPair.Key, innerPair.Value)));
                }
            }

            return lockInfos;
        }

        /// <inheritdoc />
        public ILockInfo CreateLockInfo(string owner, Guid instanceId, LockLevel level)
        {
            return ConstructLockInfo(owner, instanceId, level);
        }

        /// <inheritdoc />
        public IList<ILockInfo> CreateLockInfos(IEnumerable<KeyValuePair<string, IEnumerable<KeyValuePair<Guid, LockLevel>>>> creationInfo)
        {
            return ConstructLockInfos(creationInfo);
        }

        /// <inheritdoc />
        public bool IsAcquisitionSuccessful(ILockInfo input, ILockInfo output)
        {
            return IsLockOperationSuccessful(LockOperation.Acquisition, Name, input, output);
        }

        /// <inheritdoc />
        public bool IsAcquisitionSuccessful(IEnumerable<ILockInfo> input, IEnumerable<ILockInfo> output)
        {
            return IsLockOperationSuccessful(LockOperation.Acquisition, Name, input, output);
        }

        /// <inheritdoc />
        public bool IsReleaseSuccessful(ILockInfo input, ILockInfo output)
        {
            return IsLockOperationSuccessful(LockOperation.Release, Name, input, output);
        }

        /// <inheritdoc />
        public bool IsReleaseSuccessful(IEnumerable<ILockInfo> input, IEnumerable<ILockInfo> output)
        {
            return IsLockOperationSuccessful(LockOperation.Release, Name, input, output);
        }

        protected static bool IsLockOperationSuccessful(LockOperation lockOperation, string name, ILockInfo input, ILockInfo output)
        {
            switch (lockOperation)
            {
                case LockOperation.Acquisition:
                    // On acquisition, a returned level at or above the requested one counts as
                    // success, so a higher held level satisfies a lower request. Guid.Empty never
                    // counts as a valid instance. Input must not be null once output is non-null.
                    return output != null &&
                           output.Owner == name &&
                           output.Level >= input.Level &&
                           output.InstanceId == input.InstanceId &&
                           output.InstanceId != Guid.Empty;
                case LockOperation.Release:
                    // On release, the returned level must equal the requested one exactly.
                    return output != null &&
                           output.Owner == name &&
                           output.Level == input.Level &&
                           output.InstanceId == input.InstanceId &&
                           output.InstanceId != Guid.Empty;
                default:
                    throw new ArgumentOutOfRangeException(nameof(lockOperation), $"The given lock operation '{lockOperation}' is unknown and invalid.");
            }
        }

        protected static bool IsLockOperationSuccessful(LockOperation lockOperation, string name, IEnumerable<ILockInfo> input, IEnumerable<ILockInfo> output)
        {
            bool resultIsFinalResult;
            IList<ILockInfo> inputList, outputList;
            ConvertData(input, output, out inputList, out outputList);

            // If both lists are null, the result is true. If one is null or the counts differ, the
            // result is false. Otherwise each item is checked below.
            var result = PreCheckData(inputList, outputList, out resultIsFinalResult);
            if (resultIsFinalResult)
            {
                return result;
            }

            var counter = 0;
            result = true;
            // The loop stops at the first item that fails.
            while (result && (counter < inputList.Count))
            {
                var inputInfo = inputList[counter];
                // The returned entry is matched by instance ID, not by position. A missing entry
                // gives null and fails. Two returned entries with the same ID make SingleOrDefault
                // throw.
                var outputInfo = outputList.SingleOrDefault(lockInfo => lockInfo.InstanceId == inputInfo.InstanceId);
                result = IsLockOperationSuccessful(lockOperation, name, inputInfo, outputInfo);
                counter++;
            }

            return result;
        }

        /// <summary>
        /// Gets the provided name or the default "unknown" name in the case of an unset entry.
        /// </summary>
        /// <param name="name">
        /// The name that is to be checked.
        /// </param>
        /// <returns>
        /// The provided name in the case of a set name entry, otherwise the default "unknown" name.
        /// </returns>
        protected static string GetNameOrDefault(string name)
        {
            return !string.IsNullOrWhiteSpace(name)
                       ? name
                       : DEFAULT_UNKNOWN_NAME;
        }

        /// <summary>
        /// Converts the input data to their list variants to match the type for internal handling.
        /// </summary>
        /// <param name="input">
        /// The list of acquisitions / releases before their processing.
        /// </param>
        /// <param name="output">
        /// The list of newly acquired / released locks after their processing.
        /// </param>
        /// <param name="inputList">
        /// The converted input list variant.
        /// </param>
        /// <param name="outputList">
        /// The converted output list variant.
        /// </param>
        private static void ConvertData(IEnumerable<ILockInfo> input, IEnumerable<ILockInfo> output, out IList<ILockInfo> inputList, out IList<ILockInfo> outputList)
        {
            inputList = input as IList<ILockInfo> ?? input?.ToList();
            outputList = output as IList<ILockInfo> ?? output?.ToList();
        }

        private static bool PreCheckData(ICollection<ILockInfo> inputList, ICollection<ILockInfo> outputList, out bool resultIsFinalResult)
        {
            if (inputList == null && outputList == null)
            {
                resultIsFinalResult = true;
                return true;
            }

            if (inputList == null ||
                outputList == null ||
                inputList.Count != outputList.Count)
            {
                resultIsFinalResult = true;
                return false;
            }

            // The return value is ignored whenever resultIsFinalResult is false.
            resultIsFinalResult = false;
            return false;
        }
        #endregion Methods
    }
}
