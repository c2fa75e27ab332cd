/*
 * Checks three plug-in rules at service level, each on its own temporary storage file. The first
 * reopens a StorageService to see that an old order is gone. The second blocks a
 * BraratroWebDataService in retries against a port with no listener and stops it. The third uses
 * PluginTestBed and a connected Screen to send the plug-in a loading-status answer whose body
 * cannot be read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.Models;
using Brarovo.Front.Api.ObreVex.Domain.Models;
using Brarovo.Front.Api.ObreVex.Domain.Services;
using Xunit;

namespace ObreVex.Tests.Plugin
{
    /// <summary>
    /// The tests in the "Plugin" collection run one at a time. They replace the static
    /// PluginContext and rewrite the shared Par/SettingsBB.xml, so running them side by side would
    /// mix their state.
    /// </summary>
    [Collection("Plugin")]
    public class PluginRuleTests
    {
        [Fact]
        public void StorageService_DropsOrdersPastTheObsoleteSpanWhenOpened()
        {
            var path = Path.Combine(Path.GetTempPath(), $"obrevex-{Guid.NewGuid()}.db");
            // This order is created now; the other one added below is two days old. With an
            // obsolete span of one day, only this order's Id may come back after the reopen.
            var fresh = new Order { Id = Guid.NewGuid(), TimeCreated = DateTime.Now };
            // The using block disposes the first instance before a second one opens the same file.
            using (var storage = new StorageService(path, TimeSpan.FromDays(1)))
            {
                storage.AddOrUpdateOrders(new List<Order> { fresh, new Order { Id = Guid.NewGuid(), TimeCreated = DateTime.Now.AddDays(-2) } });
            }

            // A fresh instance on the same path, so what ReadOrders returns is what was kept on
            // disk.
            using (var storage = new StorageService(path, TimeSpan.FromDays(1)))
            {
                Assert.Equal(new[] { fresh.Id }, storage.ReadOrders().Select(o => o.Id));
            }
            // The file is deleted only after both instances have been disposed.
            File.Delete(path);
        }

        [Fact]
        public async Task BraratroWebDataService_StopServiceEndsTheRetriesUnderWay()
        {
            var path = Path.Combine(Path.GetTempPath(), $"obrevex-{Guid.NewGuid()}.db");
            using var storage = new StorageService(path, TimeSpan.FromDays(1));
            var service = new BraratroWebDataService(storage, new ErrorParser(new ExceptionSettings()), "BB1", 3, 60000, null)
            {
                // The port comes from FreePort and nothing listens on it, so every request from
                // the service fails to connect.
                BraratroInfraUrl = $"http://127.0.0.1:{PluginTestBed.FreePort()}/"
            };
            var errors = 0;
            service.HasErrorEvent += e => errors++;
            // GetMeatTypes blocks while it retries, so it runs on a pool thread and the test can
            // keep control. The out value is discarded.
            var request = Task.Run(() => service.GetMeatTypes(out _, true, true, true));
            // The first reported error shows that an attempt has failed and the service is now
            // between retries, which is when it gets stopped.
            Assert.True(SpinWait.SpinUntil(() => errors == 1, 10000));
            var watch = Stopwatch.StartNew();

            // The stopwatch was started just before this call, so the bound below measures only
            // the time from StopService to the return.
            service.StopService();

            // The pending call must return null, must do so within 10 seconds, and must report no
            // further error, so no retry runs after the stop.
            Assert.Null(await request);
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));
            Assert.Equal(1, errors);
        }

        [Fact]
        public void ZalbeTroService_SkipsAnUnreadableTerminalLoadingStatusAnswer()
        {
            // braratroUp starts the local HTTP listener, so the plug-in's catalog requests
            // succeed.
            using var bed = new PluginTestBed(braratroUp: true);
            bed.Start();
            using var screen = bed.ConnectScreen();
            // Waiting for any view proves the plug-in accepted the screen and answered its
            // RenewLightningView.
            screen.WaitFor(v => true);

            // The body after the keyword is not valid PluginStatus XML. The plug-in has to log
            // that it could not read it, and the test then waits up to 10 seconds for that log
            // line.
            screen.Send("TerminalLoadingStatus <PluginStatus");

            Assert.True(SpinWait.SpinUntil(() => bed.Log.Lines.Any(l => l.Contains("terminal loading status not read")), 10000));
        }
    }
}
