using System;
using System.Runtime.InteropServices;
using System.Threading;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace SIDEXISNG
{
    /// <summary>
    /// Out-of-process COM server of the options manager: registers its class factory with COM and keeps the
    /// process alive while COM objects are alive (their count is kept by <see cref="ReferenceCountedObject"/>).
    /// </summary>
    public class OutProcComServer
    {
        /// <summary>The CLSID the options manager is registered under.</summary>
        private static readonly Guid OptionsManagerClassId = new Guid("A18DA11D-3CBC-4614-8D64-955818822CAF");

        /// <summary>
        /// Objects give up their lock from their finalizers, so finalizers are made to run this often.
        /// </summary>
        private static readonly TimeSpan GarbageCollectionInterval = TimeSpan.FromSeconds(5);

        private readonly OptionsManager3GClassFactory _classFactory;
        private readonly ILogger _logger;
        private readonly ManualResetEvent _noMoreObjects = new ManualResetEvent(false);
        private int _lockCount;

        public OutProcComServer(OptionsManager3GClassFactory classFactory, ILoggerService loggerService)
        {
            _classFactory = classFactory ?? throw new ArgumentNullException(nameof(classFactory));
            _logger = loggerService.GetLogger(GetType());
        }

        /// <summary>
        /// The server of this process; set before <see cref="Run"/>.
        /// </summary>
        public static OutProcComServer Instance { get; set; }

        /// <summary>
        /// Registers the class factory and blocks until the last COM object of this server is released.
        /// </summary>
        public void Run()
        {
            var classId = OptionsManagerClassId;
            var hResult = OleHelper.CoRegisterClassObject(ref classId, _classFactory, OleHelper.CLSCTX_LOCAL_SERVER,
                OleHelper.REGCLS_MULTIPLEUSE | OleHelper.REGCLS_SUSPENDED, out var cookie);
            if (hResult != OleHelper.S_OK)
            {
                Marshal.ThrowExceptionForHR(hResult);
            }

            try
            {
                hResult = OleHelper.CoResumeClassObjects();
                if (hResult != OleHelper.S_OK)
                {
                    Marshal.ThrowExceptionForHR(hResult);
                }

                _logger.Info("[OutProcComServer] The options manager class factory is registered.");

                using (new Timer(_ => GC.Collect(), null, GarbageCollectionInterval, GarbageCollectionInterval))
                {
                    _noMoreObjects.WaitOne();
                }
            }
            finally
            {
                OleHelper.CoRevokeClassObject(cookie);
                _logger.Info("[OutProcComServer] The options manager class factory is revoked.");
            }
        }

        /// <summary>
        /// One more COM object is alive.
        /// </summary>
        public int Lock()
        {
            return Interlocked.Increment(ref _lockCount);
        }

        /// <summary>
        /// One COM object fewer is alive; when none is left, <see cref="Run"/> returns.
        /// </summary>
        public int Unlock()
        {
            var count = Interlocked.Decrement(ref _lockCount);
            if (count == 0)
            {
                _noMoreObjects.Set();
            }

            return count;
        }
    }
}
