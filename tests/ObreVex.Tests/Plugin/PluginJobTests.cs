/*
 * Tests the plug-in's start-up, its Braratro data and its shutdown through a PluginTestBed that
 * can have Braratro up or down. A connected screen is read with WaitFor until a view meets a
 * condition. The stored products copy is checked by opening a StorageService on the bed's storage
 * path. With Braratro down the plug-in retries, then falls back to a stored copy if one exists and
 * reports this through the BraratroData loading step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums;
using Brarovo.Front.Api.ObreVex.Common.Models;
using Brarovo.Front.Api.ObreVex.Domain.BraratroWebModels;
using Brarovo.Front.Api.ObreVex.Domain.Models;
using Brarovo.Front.Api.ObreVex.Domain.Services;
using LoadingStatus.Helpers.Enums;
using Xunit;

namespace ObreVex.Tests.Plugin
{
    [Collection("Plugin")]
    public class PluginJobTests
    {
        [Fact]
        public void Start_WithPluginDisabledInItsSettings_EndsInShutdown()
        {
            using var bed = new PluginTestBed(braratroUp: true);
            // Set writes a setting by its path before Start. With the plug-in disabled it shuts
            // down and logs why.
            bed.Set("PluginSettings/PluginEnabled", false);

            bed.Start();

            Assert.Contains("Shutdown: Autostart disabled", bed.Log.Lines);
        }

        [Fact]
        public void Start_MeatTypesFromBraratro_ReachAConnectedScreenAsTilesWithCountZero_AndAreStored()
        {
            using var bed = new PluginTestBed(braratroUp: true);
            bed.Start();
            using var screen = bed.ConnectScreen();

            // Tiles arrive once the meat types load. There are no orders, so every count is 0.
            var view = screen.WaitFor(v => v.BaseProducts.Count > 0);
            bed.Plugin.Dispose();

            // The tiles come in this order, with sort indexes 0 to 2, and every loading step
            // succeeds.
            Assert.Equal(new[] { "Говядина 10:1", "Говядина 4:1", "Говядина 3:1" }, view.BaseProducts.Select(p => p.Name));
            Assert.Equal(new[] { 0, 1, 2 }, view.BaseProducts.Select(p => p.SortIndex));
            Assert.All(view.BaseProducts, p => Assert.Equal(0, p.Amount));
            Assert.Null(view.ExceptionMessage);
            Assert.All(view.PluginStatus.ComponentStatuses, s => Assert.Equal(Status.Success, s.Status));
            // The response was stored, so a new StorageService on the same path reads all three
            // meat types.
            using var storage = new StorageService(bed.StoragePath, TimeSpan.FromDays(1));
            Assert.Equal(3, storage.GetProductsResponse().MeatTypes.Count);
        }

        [Fact]
        public void BraratroDown_ShowsTheErrorWithRetryCountsThenTheStoredCopyWithAWarning()
        {
            // A copy is stored before Start so that the fallback has something to show.
            using var bed = new PluginTestBed(braratroUp: false, timeSleepWithException: 1500);
            using (var storage = new StorageService(bed.StoragePath, TimeSpan.FromDays(1)))
            {
                storage.StoreProductsResponse(BraratroProductsResponse.FromJson(PluginTestBed.ProductsJson));
            }
            bed.Start();
            using var screen = bed.ConnectScreen();

            // The error view is caught at the second attempt, which is also the maximum, and
            // carries the Braratro-unavailable text.
            var error = screen.WaitFor(v => v.TryCount == 2);
            var stored = screen.WaitFor(v => v.BaseProducts.Count > 0);

            Assert.Equal(new ExceptionSettings().BraratroUnavailable, error.ExceptionMessage);
            Assert.Equal(2, error.MaxAttempts);
            // Once the attempts run out, the stored copy gives the tiles, a warning replaces the
            // error and the step is only partly successful.
            Assert.Null(stored.ExceptionMessage);
            Assert.True(stored.ShowWarning);
            Assert.Equal(new ExceptionSettings().BraratroStoredCopy, stored.WarningMessage);
            Assert.Equal(Status.PartiallySuccess, stored.PluginStatus.ComponentStatuses.Single(s => s.Id == ComponentDefinitionStateId.BraratroData).Status);
        }

        [Fact]
        public void BraratroDownAndNothingStored_KeepsTheErrorWithoutTiles()
        {
            using var bed = new PluginTestBed(braratroUp: false, timeSleepWithException: 1500);
            bed.Start();
            using var screen = bed.ConnectScreen();

            var error = screen.WaitFor(v => v.TryCount == 2);

            // With no copy to fall back on there are no tiles, and the step stays in error.
            Assert.Empty(error.BaseProducts);
            Assert.Equal(Status.Error, error.PluginStatus.ComponentStatuses.Single(s => s.Id == ComponentDefinitionStateId.BraratroData).Status);
        }

        /// <summary>
        /// Nothing in the plug-in asks for the screens' loading status (the till would), so the
        /// service is created here.
        /// </summary>
        [Fact]
        public async Task TerminalLoadingStatus_GathersTheAnswersOfTheConnectedScreens()
        {
            using var bed = new PluginTestBed(braratroUp: true);
            // The service is built with the bed's port and Braratro address so that the screen
            // connects to it.
            var config = new ZalbeTroServiceConfig { PluginSettings = { TcpPortNumber = bed.Port, BraratroInfraUrl = bed.BraratroUrl } };
            var errorParser = new ErrorParser(config.ExceptionSettings);
            using var storage = new StorageService(bed.StoragePath, TimeSpan.FromDays(1));
            var dataService = new BraratroWebDataService(storage, errorParser, "BB1", 2, 100, null);
            using var products = new ProductsService(dataService, 2, 100);
            using var service = new ZalbeTroService(storage, products, new UhcDiffsService(storage, bed.Log), dataService, bed.Log, config, null, errorParser, 1);
            using var screen = bed.ConnectScreen();
            // Waiting for any first view makes sure the screen is connected before the status is
            // asked for.
            screen.WaitFor(v => true);

            var answer = await service.GetTerminalLoadingStatusAsync(1000);

            // The answer is JSON with one list per screen, each a list of steps. Here it holds one
            // screen with one step, the graphical interface, reported as successful.
            var step = JsonSerializerHelper.Deserialize<List<List<TerminalLoadingStatus>>>(answer).Single().Single();
            Assert.Equal("Графический интерфейс", step.StepName);
            Assert.Equal("Успешно", step.StepText);
        }

        [Fact]
        public void Dispose_ClosesTheScreensConnectionsAndThePorts()
        {
            using var bed = new PluginTestBed(braratroUp: true);
            bed.Start();
            using var screen = bed.ConnectScreen();
            screen.WaitFor(v => true);

            bed.Plugin.Dispose();

            // The screen sees its connection closed within five seconds, and the TCP port refuses
            // new connections.
            Assert.True(screen.Disconnected.Wait(5000));
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", bed.Port));
            // Binding the UDP port again succeeds only because the plug-in has released it.
            new UdpClient(new IPEndPoint(IPAddress.Loopback, bed.UdpPort)).Dispose();
        }
    }
}
