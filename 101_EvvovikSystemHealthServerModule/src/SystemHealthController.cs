using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Mvc;
using Evvovik.SystemHealth.Common;
using Evvovik.SystemHealth.Configuration;
using Evvovik.SystemHealth.Contracts;
using Evvovik.SystemHealth.ServerModule.Database;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;

namespace Evvovik.SystemHealth.ServerModule
{
    /// <summary>
    /// The server's side of the stations' system health client, at /SystemHealth/{action} on the data services: the
    /// server's information and measurements, computed here. The speed tests time their file work on this machine:
    /// the disk tests in the test folder of the program's folder, the network tests in the test folder of the media
    /// share (PData); a cancel request stops the running test at its next step.
    /// </summary>
    [ApiController]
    [Route("[controller]/[action]")]
    public class SystemHealthController : ControllerBase
    {
        /// <summary>
        /// The prepared buffers (one per test configuration) and the cancellations of the running tests (the network
        /// tests under <see cref="EnumMeasurementType.Network"/>, the disk tests under their buffer key); a controller
        /// lives for one request.
        /// </summary>
        private static readonly ConcurrentDictionary<BufferKey, byte[]> Buffers = new ConcurrentDictionary<BufferKey, byte[]>();
        private static readonly ConcurrentDictionary<object, CancellationTokenSource> Cancellations = new ConcurrentDictionary<object, CancellationTokenSource>();

        private readonly ILoggerService _loggerService;
        private readonly IMediaShare _mediaShare;
        private readonly ISecureMediaShare _secureMediaShare;
        private readonly Func<IVolumeService> _volumeService;
        private readonly SystemHealthConfigurationSection _config;

        public SystemHealthController(ILoggerService loggerService, IMediaShare mediaShare, ISecureMediaShare secureMediaShare, Func<IVolumeService> volumeService)
        {
            _loggerService = loggerService;
            _mediaShare = mediaShare;
            _secureMediaShare = secureMediaShare;
            _volumeService = volumeService;
            _config = SystemHealthConfigurationSection.GetSystemHealthConfiguration();
        }

        private static string DiskTestFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.Testfolder);

        private string NetworkTestFolder => Path.Combine(_mediaShare.UncPath, Constants.Testfolder);

        [HttpGet]
        public IActionResult PingAsync() => Ok();

        [HttpGet]
        public ServerSystemInformation GetServerSystemInformationAsync()
        {
            return SystemInformationHelper.GetServerSystemInformation(_mediaShare.UncPath, _secureMediaShare.UncPath, _config.SystemInformation.DiskUtilization, _config.SystemInformation.RamUtilization);
        }

        [HttpGet]
        public double GetCpuUtilizationAsync() => SystemInformationHelper.GetCpuUtilization();

        [HttpGet]
        public string GetLastWinUpdateInfoAsync() => SystemInformationHelper.GetLastWinUpdateInfo();

        /// <summary>
        /// Fills one buffer of random bytes per test configuration (once per process) for the write tests.
        /// </summary>
        [HttpGet]
        public bool PrepareHealthTestBuffers()
        {
            foreach (var testConfig in TestConfigurations.Items)
            {
                Buffers.GetOrAdd(testConfig.BufferKey, _ =>
                {
                    var buffer = new byte[testConfig.NumberOfBytes];
                    new Random().NextBytes(buffer);
                    return buffer;
                });
            }

            return true;
        }

        [HttpGet]
        public IActionResult CancelNetworkSpeedTest()
        {
            Cancel(EnumMeasurementType.Network);
            return Ok();
        }

        [HttpPost]
        public IActionResult CancelDiskTest([FromBody] TestConfiguration testConfig)
        {
            Cancel(testConfig.BufferKey);
            return Ok();
        }

        /// <summary>
        /// Runs the database measurements of the comma-separated types with DBHealthMonitor on the server's SQL Server
        /// database (the measurements' configurations at their defaults, no time limit).
        /// </summary>
        [HttpGet]
        public List<PerformanceInfo> MeasureDBPerformanceAsync(string measurementTypes, bool executeTests, CancellationToken cancellationToken)
        {
            var types = (measurementTypes ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(type => (EnumMeasurementType)Enum.Parse(typeof(EnumMeasurementType), type)).ToList();
            // The read test fills the table with a large commit when no commit test ran before it.
            var configs = types.Concat(new[] { EnumMeasurementType.LARGE_COMMITS }).Distinct()
                .ToDictionary(type => type, type => new DatabaseMeasurementConfiguration { MeasurementType = type });
            var monitor = new DBHealthMonitor(() => new DBWrapper(DatabaseSettings.FromConfiguration().ConnectionString, _loggerService), _loggerService);

            return monitor.CheckHealth(configs, types, 0, executeTests, cancellationToken).Select(measurement => measurement.ToPerformanceInfo()).ToList();
        }

        /// <summary>
        /// Times loading the medium's volume through the server's volume service in the given compression mode.
        /// </summary>
        [HttpPost]
        public PerformanceInfo RunCompressionTest(CompressionMode compressionMode, [FromBody] MediaBaseDto mediaBaseDto, CancellationToken cancellationToken)
        {
            var measurement = new PerformanceMeasurement(EnumMeasurementType.FileSystemReadRequest, compressionMode.ToString(), cancellationToken, 0, null);
            measurement.StartTimer();
            Copy(_volumeService().LoadVolume(mediaBaseDto.FilePath, mediaBaseDto.Key, compressionMode), Stream.Null, measurement);
            measurement.StopTimer();
            return measurement.ToPerformanceInfo();
        }

        /// <summary>
        /// Times writing the configuration's prepared buffer to the media share.
        /// </summary>
        [HttpPost]
        public PerformanceInfo RunNetworkSpeedTest([FromBody] TestConfiguration testConfig, CancellationToken cancellationToken)
        {
            var file = TestFile(NetworkTestFolder, testConfig);
            return Measure(EnumMeasurementType.Network, EnumMeasurementType.Network, testConfig, _config.NetworkSpeedTests, cancellationToken,
                measurement => Copy(new MemoryStream(Buffers[testConfig.BufferKey]), WriteThrough(file), measurement));
        }

        /// <summary>
        /// Times copying the configuration's file from the disk test folder to the media share and reading it back.
        /// </summary>
        [HttpPost]
        public PerformanceInfo RunNetworkAndDiskSpeedTest([FromBody] TestConfiguration testConfig, CancellationToken cancellationToken)
        {
            var source = DiskTestFile(testConfig);
            var file = TestFile(NetworkTestFolder, testConfig);
            return Measure(EnumMeasurementType.NetworkAndDiskSpeedTest, EnumMeasurementType.Network, testConfig, _config.NetworkAndDiskSpeedTests, cancellationToken, measurement =>
            {
                Copy(System.IO.File.OpenRead(source), WriteThrough(file), measurement);
                Copy(System.IO.File.OpenRead(file), Stream.Null, measurement);
            });
        }

        /// <summary>
        /// Times reading the configuration's file of the disk test folder.
        /// </summary>
        [HttpPost]
        public PerformanceInfo RunDiskReadSpeedTest([FromBody] TestConfiguration testConfig, CancellationToken cancellationToken)
        {
            var file = DiskTestFile(testConfig);
            return Measure(EnumMeasurementType.DiskReadSpeedTest, testConfig.BufferKey, testConfig, _config.DiskReadSpeedTests, cancellationToken,
                measurement => Copy(System.IO.File.OpenRead(file), Stream.Null, measurement));
        }

        /// <summary>
        /// Times writing the configuration's prepared buffer to the disk test folder.
        /// </summary>
        [HttpPost]
        public PerformanceInfo RunDiskWriteSpeedTest([FromBody] TestConfiguration testConfig, CancellationToken cancellationToken)
        {
            var file = TestFile(DiskTestFolder, testConfig);
            return Measure(EnumMeasurementType.DiskWrite, testConfig.BufferKey, testConfig, _config.DiskWriteSpeedTests, cancellationToken,
                measurement => Copy(new MemoryStream(Buffers[testConfig.BufferKey]), WriteThrough(file), measurement));
        }

        /// <summary>
        /// The configuration's file in the disk test folder, written (untimed) when it is missing or of another size.
        /// </summary>
        private static string DiskTestFile(TestConfiguration testConfig)
        {
            var file = TestFile(DiskTestFolder, testConfig);
            if (!System.IO.File.Exists(file) || new FileInfo(file).Length != testConfig.NumberOfBytes)
                System.IO.File.WriteAllBytes(file, new byte[testConfig.NumberOfBytes]);

            return file;
        }

        /// <summary>
        /// A new file whose writes go through to its disk or share, so a write test times them.
        /// </summary>
        private static Stream WriteThrough(string file) => new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough);

        private static string TestFile(string folder, TestConfiguration testConfig)
        {
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, testConfig.KeyString);
        }

        /// <summary>
        /// Runs one timed test, rated by the thresholds configured for its buffer size; a cancel request for its
        /// cancellation key or the end of the request stops it.
        /// </summary>
        private PerformanceInfo Measure(EnumMeasurementType type, object cancellationKey, TestConfiguration testConfig, SpeedTestConfigurationCollection thresholds, CancellationToken cancellationToken, Action<PerformanceMeasurement> test)
        {
            using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, Cancellations.GetOrAdd(cancellationKey, _ => new CancellationTokenSource()).Token))
            {
                var measurement = new PerformanceMeasurement(type, testConfig.KeyString, cancellation.Token, 0, thresholds[testConfig.KeyString]);
                measurement.StartTimer();
                test(measurement);
                measurement.StopTimer();
                return measurement.ToPerformanceInfo();
            }
        }

        private static void Cancel(object cancellationKey)
        {
            if (Cancellations.TryRemove(cancellationKey, out var cancellation))
                cancellation.Cancel();
        }

        /// <summary>
        /// Copies the source to the target in steps while the measurement may proceed, then closes both.
        /// </summary>
        private static void Copy(Stream source, Stream target, PerformanceMeasurement measurement)
        {
            using (source)
            using (target)
            {
                var step = new byte[81920];
                int read;
                while (measurement.CanProceed() && (read = source.Read(step, 0, step.Length)) > 0)
                {
                    target.Write(step, 0, read);
                }
            }
        }
    }
}
