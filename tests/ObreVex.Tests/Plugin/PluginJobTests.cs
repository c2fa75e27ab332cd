using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using Brarovo.Front.Api.ObreVex;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums;
using Brarovo.Front.Api.ObreVex.Common.Models;
using Brarovo.Front.Api.ObreVex.Domain.BraratroWebModels;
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
            string reason = null;
            TestLog.Init(r => reason = r);
            var settings = Path.Combine(AppContext.BaseDirectory, "Par", "SettingsBB.xml");
            var shipped = File.ReadAllText(settings);
            try
            {
                File.WriteAllText(settings, shipped.Replace("<PluginEnabled>true</PluginEnabled>", "<PluginEnabled>false</PluginEnabled>"));
                new ObreVexPlugin().Dispose();
            }
            finally
            {
                File.WriteAllText(settings, shipped);
            }

            Assert.Equal("Autostart disabled", reason);
        }

        [Fact]
        public void MeatTypesFromBraratro_ReachAConnectedScreenAsTilesWithCountZero()
        {
            using var bed = new PluginTestBed(braratroUp: true);
            bed.Start();
            using var screen = bed.ConnectScreen();

            var view = screen.WaitFor(v => v.BaseProducts.Count > 0);

            Assert.Equal(new[] { "10:1", "4:1", "3:1" }, view.BaseProducts.Select(p => p.Name));
            Assert.Equal(new[] { 0, 1, 2 }, view.BaseProducts.Select(p => p.SortIndex));
            Assert.All(view.BaseProducts, p => Assert.Equal(0, p.Amount));
            Assert.Null(view.ExceptionMessage);
            Assert.All(view.PluginStatus.ComponentStatuses, s => Assert.Equal(Status.Success, s.Status));
            Assert.Equal(3, bed.Storage.GetProductsResponse().MeatTypes.Count);
        }

        [Fact]
        public void BraratroDown_ShowsTheErrorWithRetryCountsThenTheStoredCopyWithAWarning()
        {
            using var bed = new PluginTestBed(braratroUp: false, timeSleepWithException: 1500);
            bed.Storage.StoreProductsResponse(BraratroProductsResponse.FromJson(PluginTestBed.ProductsJson));
            bed.Start();
            using var screen = bed.ConnectScreen();

            var error = screen.WaitFor(v => v.TryCount == 2);
            var stored = screen.WaitFor(v => v.BaseProducts.Count > 0);

            Assert.Equal(bed.Config.ExceptionSettings.BraratroUnavailable, error.ExceptionMessage);
            Assert.Equal(2, error.MaxAttempts);
            Assert.Null(stored.ExceptionMessage);
            Assert.True(stored.ShowWarning);
            Assert.Equal(bed.Config.ExceptionSettings.BraratroStoredCopy, stored.WarningMessage);
            Assert.Equal(Status.PartiallySuccess, stored.PluginStatus.ComponentStatuses.Single(s => s.Id == ComponentDefinitionStateId.BraratroData).Status);
        }

        [Fact]
        public void BraratroDownAndNothingStored_KeepsTheErrorWithoutTiles()
        {
            using var bed = new PluginTestBed(braratroUp: false, timeSleepWithException: 1500);
            bed.Start();
            using var screen = bed.ConnectScreen();

            var error = screen.WaitFor(v => v.TryCount == 2);

            Assert.Empty(error.BaseProducts);
            Assert.Equal(Status.Error, error.PluginStatus.ComponentStatuses.Single(s => s.Id == ComponentDefinitionStateId.BraratroData).Status);
        }

        [Fact]
        public async Task TerminalLoadingStatus_GathersTheAnswersOfTheConnectedScreens()
        {
            using var bed = new PluginTestBed(braratroUp: true);
            bed.Start();
            using var screen = bed.ConnectScreen();
            screen.WaitFor(v => true);

            var answer = await bed.Service.GetTerminalLoadingStatusAsync(1000);

            var step = JsonSerializerHelper.Deserialize<List<List<TerminalLoadingStatus>>>(answer).Single().Single();
            Assert.Equal("Графический интерфейс", step.StepName);
            Assert.Equal("Успешно", step.StepText);
        }

        [Fact]
        public void Dispose_ClosesTheScreensConnectionsAndThePort()
        {
            using var bed = new PluginTestBed(braratroUp: true);
            bed.Start();
            using var screen = bed.ConnectScreen();
            screen.WaitFor(v => true);

            bed.Service.Dispose();

            Assert.True(screen.Disconnected.Wait(5000));
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", bed.Config.PluginSettings.TcpPortNumber));
        }
    }
}
