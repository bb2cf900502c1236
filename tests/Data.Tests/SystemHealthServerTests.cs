using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.SystemHealth.ClientModule.RestClients;
using Evvovik.SystemHealth.Common;
using Evvovik.SystemHealth.Configuration;
using Evvovik.SystemHealth.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.WebApi;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The stations' system health client (099) against the server's start: the system health controller (101)
    /// computes each answer on the server. No thresholds are configured for the server, so every executed speed test
    /// rates red.
    /// </summary>
    public partial class ServerStartTests
    {
        /// <summary>
        /// Single throws if the list has no configuration, or more than one, for the key.
        /// </summary>
        private static readonly TestConfiguration OneKiloByte = TestConfigurations.Items.Single(c => c.BufferKey == BufferKey._1KiloByte);
        private static readonly TestConfiguration TenMegaBytes = TestConfigurations.Items.Single(c => c.BufferKey == BufferKey._10MegaByte);

        private SystemHealthClient CreateSystemHealthClient() => new SystemHealthClient(_server.CreateClientConfiguration(), new NullLoggerService());

        [Fact]
        public Task SystemHealth_Ping_IsAnswered() => CreateSystemHealthClient().PingAsync(CancellationToken.None);

        [Fact]
        public async Task SystemHealth_CpuUtilization_IsAPercentage()
        {
            // The range is inclusive, so 0 and 100 both pass.
            Assert.InRange(await CreateSystemHealthClient().GetCpuUtilizationAsync(CancellationToken.None), 0, 100);
        }

        [Fact]
        public async Task SystemHealth_DiskWriteTest_WritesThePreparedBufferInTheServersFolder()
        {
            var client = CreateSystemHealthClient();
            // The buffers must be prepared first, since the write test writes the prepared buffer.
            Assert.True(await client.PrepareHealthTestBuffers(CancellationToken.None));

            var info = await client.RunDiskWriteSpeedTest(OneKiloByte, CancellationToken.None);

            AssertTimed(EnumMeasurementType.DiskWrite, info);
            // The 1KiloByte file is 1000 bytes, not 1024.
            Assert.Equal(1000, new FileInfo(Path.Combine(_server.Folder, "PerformanceTest", "1KiloByte")).Length);
        }

        [Fact]
        public async Task SystemHealth_DiskReadTest_ReadsTheTestFileOfItsSize()
        {
            AssertTimed(EnumMeasurementType.DiskReadSpeedTest, await CreateSystemHealthClient().RunDiskReadSpeedTest(OneKiloByte, CancellationToken.None));
            Assert.Equal(1000, new FileInfo(Path.Combine(_server.Folder, "PerformanceTest", "1KiloByte")).Length);
        }

        [Fact]
        public async Task SystemHealth_NetworkSpeedTest_WritesThePreparedBufferToTheMediaShare()
        {
            var client = CreateSystemHealthClient();
            Assert.True(await client.PrepareHealthTestBuffers(CancellationToken.None));

            AssertTimed(EnumMeasurementType.Network, await client.RunNetworkSpeedTest(OneKiloByte, CancellationToken.None));
            // The network test writes under the server's MediaShare folder, not under its own
            // PerformanceTest folder.
            Assert.Equal(1000, new FileInfo(Path.Combine(_server.Folder, "MediaShare", "PerformanceTest", "1KiloByte")).Length);
        }

        [Fact]
        public async Task SystemHealth_NetworkAndDiskSpeedTest_CopiesTheTestFileToTheMediaShare()
        {
            AssertTimed(EnumMeasurementType.NetworkAndDiskSpeedTest, await CreateSystemHealthClient().RunNetworkAndDiskSpeedTest(OneKiloByte, CancellationToken.None));
            Assert.Equal(1000, new FileInfo(Path.Combine(_server.Folder, "MediaShare", "PerformanceTest", "1KiloByte")).Length);
        }

        [Fact]
        public async Task SystemHealth_CancelDiskTest_StopsTheRunningDiskTestOfItsSize()
        {
            var client = CreateSystemHealthClient();
            Assert.True(await client.PrepareHealthTestBuffers(CancellationToken.None));

            // A cancelled disk read test sends CancelDiskTest for its size.
            await AssertCancelledByUser(Path.Combine(_server.Folder, "PerformanceTest", "10MegaByte"),
                () => client.RunDiskWriteSpeedTest(TenMegaBytes, CancellationToken.None), token => client.RunDiskReadSpeedTest(TenMegaBytes, token));
        }

        [Fact]
        public async Task SystemHealth_CancelNetworkSpeedTest_StopsTheRunningNetworkTest()
        {
            var client = CreateSystemHealthClient();
            Assert.True(await client.PrepareHealthTestBuffers(CancellationToken.None));

            // A cancelled network and disk test sends CancelNetworkSpeedTest.
            await AssertCancelledByUser(Path.Combine(_server.Folder, "MediaShare", "PerformanceTest", "10MegaByte"),
                () => client.RunNetworkSpeedTest(TenMegaBytes, CancellationToken.None), token => client.RunNetworkAndDiskSpeedTest(OneKiloByte, token));
        }

        /// <summary>
        /// Here WMI and wmic are missing (server information, last Windows update), the server's database is SQLite
        /// (the database monitor measures SQL Server) and the compression test's volume is not on the server's secure media
        /// share (its volume service does not find the file): the server's error answers.
        /// </summary>
        [Fact]
        public async Task SystemHealth_WhatThisMachineCannotMeasure_AnswersTheServersError()
        {
            var client = CreateSystemHealthClient();

            await AssertServerError("GetServerSystemInformationAsync", () => client.GetServerSystemInformationAsync(CancellationToken.None));
            await AssertServerError("GetLastWinUpdateInfoAsync", () => client.GetLastWinUpdateInfoAsync(CancellationToken.None));
            await AssertServerError("MeasureDBPerformanceAsync", () => client.MeasureDBPerformanceAsync(new List<EnumMeasurementType> { EnumMeasurementType.SMALL_COMMITS }, true, CancellationToken.None));
            // volume.dcm is not on the server's secure media share, so the volume service does not
            // find it.
            await AssertServerError("RunCompressionTest", () => client.RunCompressionTest(CancellationToken.None, CompressionMode.ShiftEraseZeroes, new MediaBaseDto { FilePath = "volume.dcm" }, null));
        }

        private static void AssertTimed(EnumMeasurementType type, PerformanceInfo info)
        {
            Assert.Equal(type, info.MeasurementType);
            Assert.NotNull(info.TimeNeeded);
            Assert.Null(info.Error);
            Assert.Equal(EnumSystemHealthState.Red, info.ResultState);
        }

        /// <summary>
        /// Runs the test with its target file made a pipe that this test drains slowly, so that the test still runs
        /// when the cancel request (sent by a client call with a cancelled token) reaches the server.
        /// </summary>
        private static async Task AssertCancelledByUser(string targetFile, Func<Task<PerformanceInfo>> test, Func<CancellationToken, Task> cancellingCall)
        {
            // mkfifo makes the target a named pipe. The server's writes then block until this test
            // reads, which keeps the test running.
            Directory.CreateDirectory(Path.GetDirectoryName(targetFile));
            // mkfifo fails on an existing path, so a file from an earlier test is removed first.
            File.Delete(targetFile);
            Process.Start("mkfifo", "\"" + targetFile + "\"").WaitForExit();
            try
            {
                // Started without awaiting, because its write only gets past opening the pipe once
                // the reader below opens it.
                var running = test();
                var opening = Task.Run(() => File.OpenRead(targetFile));
                // The read side must open before the test ends. A test that finished first never
                // wrote into the pipe.
                Assert.Same(opening, await Task.WhenAny(opening, running));
                using (var pipe = await opening)
                {
                    var buffer = new byte[65536];
                    // One read with data proves that the server is writing, so the cancel below
                    // reaches a running test.
                    Assert.True(await pipe.ReadAsync(buffer, 0, buffer.Length) > 0);
                    // The pre-cancelled token makes the client call throw, and it sends the cancel
                    // request to the server.
                    await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancellingCall(new CancellationToken(true)));
                    // Drains the rest slowly, with 20 ms pauses, until the server closes its end,
                    // so its write never stays blocked.
                    while (await pipe.ReadAsync(buffer, 0, buffer.Length) > 0)
                        await Task.Delay(20);
                }

                var info = await running;
                // A cancelled test reports this text and no time.
                Assert.Equal("Cancelled by user", info.Error);
                Assert.Null(info.TimeNeeded);
            }
            finally
            {
                // The pipe is removed even when an assertion fails, so the next mkfifo on this
                // path does not fail.
                File.Delete(targetFile);
            }
        }

        private static async Task AssertServerError(string action, Func<Task> call)
        {
            var error = await Assert.ThrowsAsync<WebApiException>(call);
            Assert.Equal(500, error.StatusCode);
            // Instance is the request path, /SystemHealth/ followed by the action name.
            Assert.Equal("/SystemHealth/" + action, error.ProblemDetails.Instance);
        }
    }
}
