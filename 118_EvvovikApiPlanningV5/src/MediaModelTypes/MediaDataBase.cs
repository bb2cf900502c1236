/*
 * Base for lock-holding media data objects. It keeps the media GUID, the service lock level the
 * media was obtained with and a one-shot unlock callback, all set by the constructor after it
 * rejects an empty GUID or a None lock level. ReleaseLock runs the callback at most once under a
 * private monitor. MediaLockLevel reports the stored level through GetVisibleLockLevel, which
 * derived classes may override along with ReleaseLock.
 */
using VelnoLin.Services.ReadWriteLockService.Contracts;
using System;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Fundamentals.Logging.Contracts;
using ApiLockLevel = Evvovik.Api.Planning.V5.Runtime.Media.LockLevel;

namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
	/// <summary>
	/// Base class of the V5 media data types
	/// </summary>
	public abstract class MediaDataBase
	{
		private readonly Guid _guid;
		private readonly object _lockContainer;

		private LockLevel _backupLockLevel;
		
		private Action _unlockAction;

		protected MediaDataBase(LockLevel lockLevel, Guid mediaGuid, Action unlock, ILogger logger)
		{
			_lockContainer = new object();

			if (mediaGuid == Guid.Empty)
				throw new ArgumentException("mediaGuid");

			// Rejecting None means an instance never starts without a lock level to report.
			if (lockLevel == LockLevel.None)
				throw new ArgumentException("lockLevel");

			_guid = mediaGuid;
			BackupLockLevel = lockLevel;
			UnlockAction = unlock;
			logger?.Info($"Media with Guid {Guid} created - current lock-level: {lockLevel}.");
		}

		public ApiLockLevel MediaLockLevel => GetVisibleLockLevel();

		/// <summary>
		/// Gets the media guid.
		/// </summary>		
		public Guid Guid => _guid;

		protected object Lock => _lockContainer;

		protected LockLevel BackupLockLevel
		{
			get => _backupLockLevel;
			set => _backupLockLevel = value;
		}

		protected Action UnlockAction
		{
			get => _unlockAction;
			set => _unlockAction = value;
		}

		public virtual void ReleaseLock()
		{
			lock(Lock)
			{
				var unlockAction = UnlockAction;
				if(unlockAction == null) return;
                
				// Clearing the callback inside the monitor before invoking it makes a second or
				// concurrent call return without unlocking twice.
				UnlockAction = null;

				// unlock the media.
				unlockAction();
			}
		}

		protected static ApiLockLevel ConvertToApiLockLevel(LockLevel lockLevel)
		{
			switch(lockLevel)
			{
				case LockLevel.None:
					return ApiLockLevel.None;
				case LockLevel.Read:
					return ApiLockLevel.Read;
				case LockLevel.Write:
					return ApiLockLevel.Write;
				case LockLevel.Exclusive:
					return ApiLockLevel.Exclusive;
				default:
					// Unknown service levels fall back to None rather than throwing.
					return ApiLockLevel.None;
			}
		}

		/// <summary>
		/// Collapses levels for callers: Write and Exclusive both report Write, while Read, None or
		/// any other value reports Read.
		/// </summary>
		protected virtual ApiLockLevel GetVisibleLockLevel()
		{
			var level = ConvertToApiLockLevel(BackupLockLevel);
			if(level == ApiLockLevel.Write)
				return ApiLockLevel.Write;
			if(level == ApiLockLevel.Exclusive)
				return ApiLockLevel.Write;
			return ApiLockLevel.Read;
		}
	}
}
