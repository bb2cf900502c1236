using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Services.ReadWriteLockService
{
	/// <summary>
	/// Represents a lock client (<see cref="LockLogic"/>).
	/// </summary>
	internal sealed class LockClient : LockLogic, IPingable, IDisposable
	{
		#region Internals (Constants)

		/// <summary>
		/// States the default client ping period in seconds (<see cref="PingPeriod"/>).
		/// </summary>
		public const int DEFAULT_CLIENT_PING_PERIOD = 90;

		/// <summary>
		/// States the default server ping period in seconds (<see cref="PingPeriod"/>).
		/// </summary>
		public const int DEFAULT_SERVER_PING_PERIOD = 0;

		#endregion

		#region Privates

		/// <summary>
		/// A ping is due once 80% of PingPeriod has passed since the last life sign, leaving a
		/// margin before the service's deadline. With the default 90 s, that is after 72 s.
		/// </summary>
		private const double RELATIVE_BUFFERED_PERIOD = 0.8;
		private const int DEFAULT_THREAD_STOP_JOIN_TRIES = 5;
		private const int DEFAULT_THREAD_STOP_JOIN_TIME_IN_MILLISECONDS = 200;
		private const string DEFAULT_THREAD_NAME_FORMAT_STRING = "Monitor Thread - {0} - {1}";

		/// <summary>
		/// _processLock serializes service calls and monitor passes. _dataLock guards timestamps,
		/// periods, the local lock list and the registration flag, and is held only briefly. In
		/// this class _dataLock is taken inside _processLock, never around it.
		/// </summary>
		private readonly object _processLock = new object();
		private readonly object _dataLock = new object();
		private readonly List<ILockInfo> _localLocks = new List<ILockInfo>();

		private readonly Thread _monitorThread;

		private readonly ManualResetEventSlim _threadSignal = new ManualResetEventSlim(false);

		private bool _isRegistered;
		/// <summary>
		/// Starting at construction time makes the ping and timeout periods count from creation.
		/// </summary>
		private DateTime _latestLifeSignsSignalled = DateTime.Now;
		private int _servicePingPeriod;
		private DateTime _latestServiceSignal = DateTime.Now;

		#endregion

		#region Constructors & Destructors

		/// <summary>
		/// Initializes a new class instance.
		/// </summary>
		/// <param name="service">The service instance the client shall be registered to.</param>
		/// <param name="name">The name of the client.</param>
		/// <param name="pingPeriod">The period in seconds defining after which time the registered service needs to be pinged (0 indicates no ping required, i.e. value meaning to be ignored).</param>
		/// <param name="loggerService">The logger service to be used during operation (may be <c>null</c> in order to run without logging).</param>
		public LockClient(ILockService service, string name, int pingPeriod, ILoggerService loggerService)
		: base(name, LockPartnerType.Client, loggerService)
		{
			if (service == null)
			{
				throw new ArgumentNullException(nameof(service), $@"The service instance that shall be used by the client must not be null.");
			}

			Service = service;
			ServiceName = string.Empty;
			// A negative period falls back to 90 s; 0 is kept and means no pinging.
			PingPeriod = pingPeriod < 0 ? DEFAULT_CLIENT_PING_PERIOD : pingPeriod;

			_monitorThread =
			new Thread(DoMonitoring)
			{
				Name =
				string.Format
				(
					DEFAULT_THREAD_NAME_FORMAT_STRING,
					nameof(LockClient),
					Name
				),
				IsBackground = true
			};

			// init logging and start thread...
			Logger?.Info($"Created read/write lock manager with name '{GetNameOrDefault(Name)}'.");

			// The thread runs in the background, so it does not keep the process alive.
			_monitorThread.Start();
		}

		/// <summary>
		/// Finalizes an instance of the <see cref="LockClient"/> class.
		/// </summary>
		~LockClient()
		{
			// clean up...
			Dispose(false);
		}

		#endregion

		#region Properties	

		/// <summary>
		/// States whether the client is running or not.
		/// </summary>
		public bool IsRunning
		{
			get;
			private set;
		}

		/// <summary>
		/// States whether the client is faulted or not. A client is faulted if is no
		/// longer working properly, but the object cannot cleanly be disposed (Doing
		/// a dispose on the instance becomes illegal then).
		/// </summary>
		public bool IsFaulted
		{
			get;
			private set;
		}

		/// <summary>
		/// States whether the client is disposed or not.
		/// </summary>
		public bool IsDisposed
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the service instance the client is registered to.
		/// </summary>
		public ILockService Service
		{
			get;
		}

		/// <summary>
		/// Gets the service name.
		/// </summary>
		public string ServiceName
		{
			get;
			private set;
		}

		/// <summary>
		/// The period in seconds defining after which time the registered service needs to be pinged (0 indicates no ping required, i.e. value meaning to be ignored).
		/// </summary>
		public int PingPeriod { get; }

		/// <summary>
		/// States whether the client is registered to a service or not.
		/// </summary>
		public bool IsRegistered
		{
			get
			{
				lock (_dataLock)
				{
					return _isRegistered;
				}
			}

			private set
			{
				lock (_dataLock)
				{
					// Logs only actual changes, so repeated assignments of the same state stay
					// silent.
					var doLog = (_isRegistered != value);
					_isRegistered = value;

					if (doLog)
					{
						Logger?.Info
						(
							$@"The read/write lock manager with name '{GetNameOrDefault(Name)}' has changed" +
							$@" its registration state to '{value}'."
						);
					}
				}
			}
		}

		#endregion

		#region IPingable Members

		/// <summary>
		/// Off-load client life signal event. The partner will be requested to send a
		/// ping period.
		/// </summary>
		/// <param name="requester">The name of the requesting partner.</param>
		public void RequestPingPeriod(string requester)
		{
			if (IsDisposed || IsFaulted)
			{
				// no operations anymore...
				return;
			}

			try
			{
				Service.RequestPingPeriod(Name);
			}
			catch (Exception e)
			{
				Logger?.Error
				(
					$@"An exception occurred while pinging the read/write lock" +
					$@" service with name '{GetNameOrDefault(ServiceName)}'.",
					e
				);
			}
		}

		/// <summary>
		/// Off-load client life signal event. The client receives the ping period.
		/// </summary>
		/// <param name="sender">The name of the sending partner.</param>
		/// <param name="pingPeriod">The period in seconds defining after which time the registered registrationPartner needs to be pinged (0 indicates no ping required).</param>
		public void ReceivePingPeriod(string sender, int pingPeriod)
		{
			if (IsDisposed || IsFaulted)
			{
				// no operations anymore...
				return;
			}

			try
			{
				var now = DateTime.Now;

				#region Check sender

				// Period announcements from partners other than the registered service are
				// ignored.
				if (sender != ServiceName)
				{
					// not relevant...
					return;
				}

				#endregion

				lock (_dataLock)
				{
					// Keeps the timestamp from moving backwards when callers race with older "now"
					// values.
					_latestServiceSignal = GetLatestValue(_latestServiceSignal, now);

					// A negative period is stored as 0, which turns the service timeout check off.
					_servicePingPeriod = pingPeriod < 0 ? 0 : pingPeriod;
				}
			}
			catch (Exception e)
			{
				Logger?.Error
				(
					$@"An exception occurred while receiving ping period of read/write lock" +
					$@" service with name '{GetNameOrDefault(ServiceName)}'.",
					e
				);
			}
		}

		/// <summary>
		/// Off-load client life signal event. The client receives a ping.
		/// </summary>
		/// <param name="sender">The name of the sending partner.</param>
		/// <param name="isInitial">Indicates whether this ping is an initial ping or not.</param>
		public void Ping(string sender, bool isInitial)
		{
			if (IsDisposed || IsFaulted)
			{
				// no operations anymore...
				return;
			}

			try
			{
				var now = DateTime.Now;

				#region Check sender

				// Only the service's pings refresh its timestamp, but an initial ping from any
				// sender is still answered.
				if (sender == ServiceName)
				{
					lock (_dataLock)
					{
						_latestServiceSignal = GetLatestValue(_latestServiceSignal, now);
					}
				}
				#endregion

				// send ping if this is an initial ping...
				if (isInitial)
				{
					// Replying with a non-initial ping keeps two partners from answering each
					// other forever.
					PerformServicePing(false);
				}
			}
			catch (Exception e)
			{
				Logger?.Error
				(
					$@"An exception occurred while pinging the read/write lock" +
					$@" service with name '{GetNameOrDefault(ServiceName)}'.",
					e
				);
			}
		}

		#endregion

		#region Public Members

		/// <summary>
		/// Enters the lock for the class.
		/// </summary>
		/// <returns>Enter success state.</returns>
		public bool EnterLock()
		{
			// Returns true only when this call took the monitor itself. Nested calls on the same
			// thread (Connect calling Synchronize, or a monitor pass calling Connect) get false,
			// so only the outermost ExitLock releases.
			var isEntered = Monitor.IsEntered(_processLock);
			if (!isEntered)
			{
				Monitor.Enter(_processLock);
			}

			return !isEntered;
		}

		/// <summary>
		/// Exits the lock for the class.
		/// </summary>
		/// <param name="isEntered">Enter state.</param>
		public void ExitLock(bool isEntered)
		{
			if (isEntered)
			{
				Monitor.Exit(_processLock);
			}
		}

		/// <summary>
		/// Gets the currently held locks from the service.
		/// </summary>
		/// <param name="requester">The name of the requesting partner.</param>
		/// <param name="scope">The owner scope of the locks to get.</param>
		/// <param name="lockFilter">The locks to filter for.</param>
		/// <returns>The currently known list of held locks of other partners, or <c>null</c> if the locks couldn't be determined.</returns>
		public override IList<ILockInfo> TryGetHeldLocks(string requester, LockOwnerScope scope, IEnumerable<ILockInfo> lockFilter)
		{
			if (ThrowExceptionIfObjectIsDisposedOrFaulted())
			{
				return null;
			}

			var isEntered = EnterLock();
			try
			{
				if (!IsRegistered)
				{
					Logger?.Warn
					(
						$@"While trying to get held locks from the read/write" +
						$@" lock service with name '{GetNameOrDefault(ServiceName)}'" +
						$@" it was recognized that this read/write lock manager is not" +
						$@" registered. The read/write lock manager will try to re-connect to" +
						$@" the service and returns NULL for this call."
					);

					// Wakes the monitor thread to reconnect now instead of after the remaining
					// period.
					_threadSignal.Set();
					return null;
				}

				// Taken before the call, so the life sign counts from when the request went out.
				// The service signal uses the time after the reply.
				var executionTime = DateTime.Now;
				var heldLocks = Service.TryGetHeldLocks(Name, scope, lockFilter);

				lock (_dataLock)
				{
					_latestServiceSignal = GetLatestValue(_latestServiceSignal, DateTime.Now);
					_latestLifeSignsSignalled = GetLatestValue(_latestLifeSignsSignalled, executionTime);
				}

				return heldLocks;
			}
			catch (Exception e)
			{
				Logger?.Error
				(
					$@"An exception occurred while trying to get held locks from" +
					$@" the read/write lock service with name '{GetNameOrDefault(ServiceName)}'." +
					$@" The read/write lock manager will set its state to not registered" +
					$@" and returns NULL for this call.",
					e
				);

				// we assume to have lost connection...
				IsRegistered = false;

				return null;
			}
			finally
			{
				ExitLock(isEntered);
			}
		}

		/// <summary>
		/// Synchronizes the client with the service.
		/// </summary>
		/// <param name="requester">The name of the requesting partner.</param>
		/// <param name="locksToSynchronize">The list of locks to synchronize with, or <c>null</c> if nothing to synchronize with (this is only useful for receiving the current list of locks). For locks not included in the list, the other partner will assume their lock level to be <see cref="LockLevel.None"/> and will assume that the requesting partner doesn't care about this locking. This parameter is used to determine the distribution of lock state between the partners if synchronization is needed.</param>
		/// <returns>The currently known list of held locks of other partners, including the requesting partner's state of locks for synchronization purposes (above list could be empty), or <c>null</c> if the locks couldn't be determined.</returns>
		public override IList<ILockInfo> Synchronize
		(
			string requester,
			IEnumerable<ILockInfo> locksToSynchronize
		)
		{
			if (ThrowExceptionIfObjectIsDisposedOrFaulted())
			{
				return null;
			}

			var isEntered = EnterLock();
			try
			{
				// get local known locks...
				IList<ILockInfo> localLocks;
				lock (_dataLock)
				{
					// Copied under _dataLock so the service call and the fallback return work on a
					// snapshot, not the live list.
					localLocks = _localLocks.ToList();
				}

				try
				{
					#region Registered?

					if (!IsRegistered)
					{
						Logger?.Warn
						(
							$@"While trying to synchronize with the read/write lock" +
							$@" service with name '{GetNameOrDefault(ServiceName)}'" +
							$@" it was recognized that this read/write lock manager is not" +
							$@" registered. The read/write lock manager will try to re-connect to" +
							$@" the service and returns the state of the locally known own held locks" +
							$@" for this call."
						);

						_threadSignal.Set();
						// While unregistered, the caller gets the locally recorded locks rather
						// than null.
						return localLocks;
					}

					#endregion

					var executionTime = DateTime.Now;
					localLocks = Service.Synchronize(Name, localLocks);

					lock (_dataLock)
					{
						_latestServiceSignal = GetLatestValue(_latestServiceSignal, DateTime.Now);
						_latestLifeSignsSignalled = GetLatestValue(_latestLifeSignsSignalled, executionTime);
						// The service's answer replaces the local record as a whole.
						_localLocks.Clear();
						_localLocks.AddRange(localLocks);
					}

					// success...
					return localLocks;
				}
				catch (Exception e)
				{
					Logger?.Error
					(
						$@"An exception occurred while trying to synchronize with the" +
						$@" read/write lock service with name '{GetNameOrDefault(ServiceName)}'." +
						$@" The read/write lock manager will set its state to not registered" +
						$@" and returns the state of the locally known own held locks" +
						$@" for this call.", e
					);

					// we assume to have lost connection...
					IsRegistered = false;
					return localLocks;
				}
			}
			finally
			{
				ExitLock(isEntered);
			}
		}

		/// <summary>
		/// Acquires locks at the service using the client as identification.
		/// </summary>
		/// <param name="requester">The name of the requesting partner.</param>
		/// <param name="locksToAcquire">The list of locks to acquire (name and desired new lock value).</param>
		/// <returns>List of locks held at the service (could exceed the list of desired acquisitions as it represents the state after the locks have been acquired, failed ones will indicate this by a resulting field), or <c>null</c> if the locks couldn't be acquired.</returns>
		public override IList<ILockInfo> AcquireLocks(string requester, IEnumerable<ILockInfo> locksToAcquire) => PerformLockOperation(LockOperation.Acquisition, Name, locksToAcquire);

		/// <summary>
		/// Releases locks at the service using the client as identification.
		/// </summary>
		/// <param name="requester">The name of the requesting partner.</param>
		/// <param name="locksToRelease">The list of locks to release (name and desired new lock value).</param>
		/// <returns>List of locks held at the service (could exceed the list of desired releases as it represents the state after the locks have been releases, failed ones will indicate this by a resulting field), or <c>null</c> if the locks couldn't be releases.</returns>
		public override IList<ILockInfo> ReleaseLocks(string requester, IEnumerable<ILockInfo> locksToRelease) => PerformLockOperation(LockOperation.Release, Name, locksToRelease);

		#endregion

		#region Members: IDisponable interface

		/// <summary>
		/// Dispose the object. Free all resources and mark cleanup routine as done.
		/// </summary>
		public void Dispose()
		{
			// Clean up
			Dispose(true);

			// Tell the garbage collector that it doesn't need to clean up this object (cause done manually)
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Privates (Helpers)

		private static DateTime GetLatestValue(DateTime oldValue, DateTime newValue) => (oldValue < newValue ? newValue : oldValue);

		private void Dispose(bool disposing)
		{
			// only free resources if not already done...
			if (!IsDisposed)
			{
				// stop all...
				IsRunning = false;
				// Wakes the monitor thread so it sees IsRunning cleared without waiting out its
				// timeout.
				_threadSignal.Set();

				try
				{
					// join thread for defined period of time, kill after that...
					var joinTry = 0;
					// The thread gets up to 5 × 200 ms = 1 s to finish before it is aborted.
					while (_monitorThread.IsAlive && joinTry < DEFAULT_THREAD_STOP_JOIN_TRIES)
					{
						_monitorThread.Join(DEFAULT_THREAD_STOP_JOIN_TIME_IN_MILLISECONDS);
						++joinTry;
					}

					if (_monitorThread.IsAlive)
					{
						// The abort lands in DoMonitoring's ThreadAbortException handler, which
						// marks the client faulted.
						_monitorThread.Abort();
					}
				}
				catch
				{
					// ignored as it could fail due to thread ended already...
				}

				// disconnect...
				Disconnect();

				// mark all done...
				IsDisposed = true;
			}
		}

		/// <summary>
		/// Never throws. It returns true to make the caller give up with null.
		/// </summary>
		private bool ThrowExceptionIfObjectIsDisposedOrFaulted()
		{
			if (IsDisposed)
			{
				Logger?.Warn($@"This instance with name '{Name}' of type '{typeof(LockClient).FullName}' has already been disposed.");
				return true;
			}

			if (IsFaulted)
			{
				Logger?.Warn($@"This instance with name '{Name}' of type '{typeof(LockClient).FullName}' is faulted.");
				return true;
			}

			return false;
		}

		private bool CheckServiceTimeout()
		{
			lock (_dataLock)
			{
				// Only checked when the service announced a period above 0. With a period of 30 s
				// and the last signal at 10:00:00, the service counts as timed out from 10:00:30.
				return _servicePingPeriod > 0 &&
				       DateTime.Now >= _latestServiceSignal + TimeSpan.FromSeconds(_servicePingPeriod);
			}
		}

		private bool IsPingNeeded()
		{
			lock (_dataLock)
			{
				return PingPeriod > 0 &&
				       DateTime.Now >= _latestLifeSignsSignalled + TimeSpan.FromSeconds(PingPeriod * RELATIVE_BUFFERED_PERIOD);
			}
		}

		private int GetRemainingPeriodInMilliseconds()
		{
			lock (_dataLock)
			{
				var minResult = 0;
				// Time left until the next ping is due. With PingPeriod 90, the due point is 72 s;
				// if the last life sign was 30 s ago, this gives 42000 ms. An overdue ping gives a
				// negative value, which is clamped to 0 so the wait returns at once.
				var remainingPeriod = (TimeSpan.FromSeconds(PingPeriod * RELATIVE_BUFFERED_PERIOD) - (DateTime.Now - _latestLifeSignsSignalled)).TotalMilliseconds;
				return Math.Max(minResult, (int)Math.Floor(remainingPeriod));
			}
		}

		private void LetClientFail()
		{
			// After this, public operations return null and callbacks are ignored. The monitor
			// loop also ends because IsRunning is false.
			IsFaulted = true;
			IsRunning = false;
			IsRegistered = false;
		}

		private void DoMonitoring()
		{
			try
			{
				IsRunning = true;
				Logger?.Info($"The read/write lock manager with name '{GetNameOrDefault(Name)}' is running.");

				var timeoutPeriodInMilliseconds = 0;
				while (IsRunning)
				{
					// The first wait uses a timeout of 0, so the first pass connects right after
					// the thread starts.
					_threadSignal.Wait(timeoutPeriodInMilliseconds);

					// Dispose clears IsRunning and then sets the signal, so the flag is checked
					// again after waking to avoid a pass during shutdown.
					if (IsRunning)
					{
						// reset thread signal...
						_threadSignal.Reset();

						// The whole pass runs under _processLock, so timeout checks, reconnects
						// and pings never interleave with lock operations.
						var isEntered = EnterLock();
						try
						{
							// consider timeout...
							if (CheckServiceTimeout())
							{
								// A silent service is treated as lost, so the same pass
								// reconnects.
								IsRegistered = false;
							}

							// do connect if needed...
							if (!IsRegistered)
							{
								Connect();
							}

							// do ping...
							if (IsPingNeeded())
							{
								// While the service has not announced a ping period, the ping is
								// marked initial, which asks the partner to ping back (see Ping).
								PerformServicePing(_servicePingPeriod <= 0);
							}

							// calculate next run...
							timeoutPeriodInMilliseconds = GetRemainingPeriodInMilliseconds();
						}
						finally
						{
							ExitLock(isEntered);
						}
					}
				}
			}
			catch (ThreadAbortException e)
			{
				Logger?.Error
				(
					$@"The monitor thread with" +
					$@" name '{Thread.CurrentThread.Name}' and id '{Thread.CurrentThread.ManagedThreadId}'" +
					$@" of the read/write lock manager with name '{GetNameOrDefault(Name)}'" +
					$@" is killed by a thread abortion. The thread abortion will be reset" +
					$@" to keep the system robust, but the read/write lock manager is going" +
					$@" out of order and cannot be used anymore.", e
				);

				// fail object
				LetClientFail();

				// reset to keep runtime robust... nevertheless the client is going out of order...
				Thread.ResetAbort();
			}
			catch (Exception e)
			{
				Logger?.Error
				(
					$@"The monitor thread with name '{Thread.CurrentThread.Name}' and" +
					$@" id '{Thread.CurrentThread.ManagedThreadId}'" +
					$@" of the read/write lock manager with name '{GetNameOrDefault(Name)}'" +
					$@" dies due to an exception. The read/write lock manager is going" +
					$@" out of order and cannot be used anymore.", e
				);

				// fail
				LetClientFail();
			}
		}

		#region comm stuff...

		private void Connect()
		{
			var isEntered = EnterLock();
			try
			{
				// setup service...
				if (String.IsNullOrWhiteSpace(ServiceName))
				{
					// Fetched once and kept for later reconnects. Ping and ReceivePingPeriod
					// compare their sender against this name.
					ServiceName = Service.GetName();
				}

				// Registration is confirmed by asking the service, not assumed from Register.
				// IsRegistered must already be true before the initial Synchronize, because
				// Synchronize only contacts the service when registered.
				Logger?.Info
				(
					$@"The read/write lock manager with name '{GetNameOrDefault(Name)}' is trying to register" +
					$@" itself at the read/write lock service with name '{GetNameOrDefault(ServiceName)}'."
				);

				// INIT: register client (subscribe as a client)...
				Service.Register(Name);

				// check registration status...
				var isRegistered = Service.GetIsClientRegistered(Name);

				// update only if status changed...
				IsRegistered = isRegistered;

				// check success and log accordingly...
				if (isRegistered)
				{
					// signal ping period...
					Service.ReceivePingPeriod(Name, PingPeriod);

					// do initial synchronization...
					Synchronize(Name, null);

					Logger?.Info
					(
						$@"The read/write lock manager with name '{GetNameOrDefault(Name)}' has registered" +
						$@" itself at the read/write lock service with name '{GetNameOrDefault(ServiceName)}'."
					);
				}
				else
				{
					Logger?.Warn
					(
						$@"The read/write lock manager with name '{GetNameOrDefault(Name)}' failed to register" +
						$@" itself at the read/write lock service with name '{GetNameOrDefault(ServiceName)}'."
					);
				}
			}
			catch (Exception e)
			{
				Logger?.Error
				(
					$@"An exception occurred while trying to connect to the read/write" +
					$@" lock service with name '{GetNameOrDefault(ServiceName)}'.", e
				);
			}
			finally
			{
				ExitLock(isEntered);
			}
		}

		private void Disconnect()
		{
			// enter lock...
			var isEntered = EnterLock();
			try
			{
				Logger?.Info
				(
					$@"The read/write lock manager with name '{GetNameOrDefault(Name)}' is deregistering" +
					$@" itself from the read/write lock service with name '{GetNameOrDefault(ServiceName)}'."
				);

				// set locally than at the service...
				IsRegistered = false;
				// The flag is cleared before the remote call, so it stays false even if Deregister
				// throws.
				Service.Deregister(Name);

				Logger?.Info
				(
					$@"The read/write lock manager with name '{GetNameOrDefault(Name)}' has deregistered" +
					$@" itself from the read/write lock service with name '{GetNameOrDefault(ServiceName)}'."
				);
			}
			catch (Exception e)
			{
				Logger?.Error
				(
					$@"An exception occurred while trying to disconnect from the read/write" +
					$@" lock service with name '{GetNameOrDefault(ServiceName)}'.", e
				);
			}
			finally
			{
				ExitLock(isEntered);
			}
		}

		private void PerformServicePing(bool isInitial)
		{
			try
			{
				Service.Ping(Name, isInitial);
			}
			catch (Exception e)
			{
				Logger?.Error
				(
					$@"An exception occurred while trying to perform a service ping call" +
					$@" to the read/write lock service with name '{GetNameOrDefault(ServiceName)}'.",
					e
				);
			}
			finally
			{
				// The life-sign time moves forward even when the ping failed, so a failing service
				// is not pinged again before the next period.
				lock (_dataLock)
				{
					_latestLifeSignsSignalled = GetLatestValue(_latestLifeSignsSignalled, DateTime.Now);
				}
			}
		}

		private IList<ILockInfo> PerformLockOperationServiceCall(LockOperation lockOperation, string requester, IEnumerable<ILockInfo> inputLocks)
		{
			IList<ILockInfo> result;
			var executionTime = DateTime.Now;

			switch (lockOperation)
			{
				case LockOperation.Acquisition:
					result = Service.AcquireLocks(requester, inputLocks);
					break;

				case LockOperation.Release:
					result = Service.ReleaseLocks(requester, inputLocks);
					break;

				default:
					throw new ArgumentOutOfRangeException(nameof(lockOperation), $@"The given lock operation '{lockOperation}' is unknown and invalid.");
			}

			lock (_dataLock)
			{
				_latestServiceSignal = GetLatestValue(_latestServiceSignal, DateTime.Now);
				_latestLifeSignsSignalled = GetLatestValue(_latestLifeSignsSignalled, executionTime);
			}

			return result;
		}

		private void ProcessLockOperationLocalUpdate(LockOperation lockOperation, IEnumerable<ILockInfo> inputLocks, IList<ILockInfo> outputLocks)
		{
			// Pairs each requested lock with the service's entry of the same InstanceId and keeps
			// only successful operations. SingleOrDefault throws InvalidOperationException if the
			// answer holds two entries with one InstanceId; PerformLockOperation then takes its
			// failure path.
			var locks =
			inputLocks
			.Select
			(
				inputLock => new
				{
					inputLock = inputLock,
					outputLock =
					outputLocks
					.SingleOrDefault
					(
						currentLock =>
						(currentLock.InstanceId == inputLock.InstanceId)
					)
				}
			)
			.Where
			(
				@t =>
				(@t.outputLock != null) &&
				IsLockOperationSuccessful(lockOperation, @t.inputLock.Owner, @t.inputLock, @t.outputLock)
			)
			.Select
			(
				@t =>
				@t.outputLock
			)
			.ToList();

			lock (_dataLock)
			{
				// purge old...
				foreach (var lockToUpdate in locks)
				{
					_localLocks.RemoveAll
					(
						localLock => (localLock.InstanceId == lockToUpdate.InstanceId)
					);
				}

				// add new...
				_localLocks.AddRange(locks.Where(lockToUpdate => lockToUpdate.Level != LockLevel.None));
			}
		}

		/// <summary>
		/// Each requested lock is echoed back with an empty owner, marking it as not acquired. Null
		/// inputs stay null so positions line up with the request.
		/// </summary>
		private IList<ILockInfo> ProcessLockAcquisitionFailure(IEnumerable<ILockInfo> inputLocks) => inputLocks.Select(inputLock => inputLock != null ? CreateLockInfo(string.Empty, inputLock.InstanceId, inputLock.Level) : null).ToList();

		/// <summary>
		/// Without the service, a release is applied to the local record only. Locks not held
		/// locally by the same owner are left out of the result.
		/// </summary>
		private IList<ILockInfo> ProcessLockReleaseFailure(IEnumerable<ILockInfo> inputLocks)
		{
			IList<ILockInfo> localHeldLocks;
			lock (_dataLock)
			{
				localHeldLocks = _localLocks.ToList();
			}

			var outputLocks = new List<ILockInfo>();
			foreach (var inputLock in inputLocks)
			{
				var localLock =
				localHeldLocks
				.SingleOrDefault
				(
					currentLock =>
					(currentLock.InstanceId == inputLock.InstanceId) &&
					(currentLock.Owner == inputLock.Owner)
				);

				if (localLock != null)
				{
					// A release to a level at or below the held level is applied; a release to
					// None removes the entry. Otherwise the lock is reported at its held level and
					// the record is left unchanged.
					var levelMatches = (inputLock.Level <= localLock.Level);
					var outputLock = CreateLockInfo(inputLock.Owner, inputLock.InstanceId, levelMatches ? inputLock.Level : localLock.Level);
					outputLocks.Add(outputLock);

					if (levelMatches)
					{
						lock (_dataLock)
						{
							_localLocks.Remove(localLock);
							if (outputLock.Level != LockLevel.None)
							{
								_localLocks.Add(outputLock);
							}
						}
					}
				}
			}

			return outputLocks;
		}

		private IList<ILockInfo> ProcessLockOperationFailure(LockOperation lockOperation, IEnumerable<ILockInfo> inputLocks)
		{
			switch (lockOperation)
			{
				case LockOperation.Acquisition:
					return ProcessLockAcquisitionFailure(inputLocks);

				case LockOperation.Release:
					return ProcessLockReleaseFailure(inputLocks);

				default:
					throw new ArgumentOutOfRangeException(nameof(lockOperation), $@"The given lock operation '{lockOperation}' is unknown and invalid.");
			}
		}

		private IList<ILockInfo> PerformLockOperation
		(
			LockOperation lockOperation, string requester, IEnumerable<ILockInfo> inputLocks)
		{
			if (ThrowExceptionIfObjectIsDisposedOrFaulted())
			{
				return null;
			}

			// An input that is already a list is reused; anything else is enumerated once into a
			// list. A null input returns null without contacting the service.
			var inputLocksNotEmpty = (inputLocks as IList<ILockInfo> ?? inputLocks?.ToList());
			if (inputLocksNotEmpty == null)
			{
				return null;
			}

			IList<ILockInfo> outputLocks;

			// enter lock...
			var isEntered = EnterLock();
			try
			{
				outputLocks = PerformLockOperationServiceCall(lockOperation, requester, inputLocksNotEmpty);

				#region Registered?

				// A non-empty request answered with an empty list is taken as a sign that the
				// service no longer knows this client. Local processing still continues below.
				if (inputLocksNotEmpty.Any() && !outputLocks.Any())
				{
					IsRegistered = false;
					Logger?.Warn
					(
						$@"While trying to perform a lock operation of type '{lockOperation}'" +
						$@" at the read/write lock service with name '{GetNameOrDefault(ServiceName)}'." +
						$@" The read/write lock manager recognized that it is not registered and will" +
						$@" try to re-connect to the service."
					);

					_threadSignal.Set();
				}

				#endregion

				ProcessLockOperationLocalUpdate(lockOperation, inputLocksNotEmpty, outputLocks);

				// success...
			}
			catch (Exception e)
			{
				Logger?.Error
				(
					$@"An exception occurred while trying to perform a lock operation" +
					$@" of type '{lockOperation}' at the read/write lock service with name '{GetNameOrDefault(ServiceName)}'." +
					$@" The read/write lock manager will set its state to not registered and returns" +
					$@" an appropriate fail list of locks for this call.", e
				);

				// we assume to have lost connection...
				IsRegistered = false;

				// Each operation builds its own fallback result; see the two failure helpers.
				outputLocks = ProcessLockOperationFailure(lockOperation, inputLocksNotEmpty);
			}
			finally
			{
				ExitLock(isEntered);
			}

			return outputLocks;
		}

		#endregion

		#endregion
	}
}
