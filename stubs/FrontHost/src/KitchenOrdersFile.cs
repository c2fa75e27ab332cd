// Stand-in for the till's kitchen (the Front host): reads the kitchen orders from a JSON file and raises
// them as the till would (added, changed, removed), reading the file again whenever it changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Kitchen;

namespace FrontHost;

internal sealed class KitchenOrdersFile : IDisposable
{
    private static readonly JsonSerializerOptions Options = new()
    {
        PropertyNameCaseInsensitive = true,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string path;
    private readonly FrontOperations operations;
    private readonly Dictionary<Guid, string> raisedOrders = new();
    private readonly Dictionary<Guid, DateTime> printTimes = new();
    private readonly Timer timer;
    private DateTime lastWriteTime;

    public KitchenOrdersFile(string path, FrontOperations operations)
    {
        this.path = Path.GetFullPath(path);
        this.operations = operations;
        Read();
        timer = new Timer(_ =>
        {
            if (File.GetLastWriteTimeUtc(this.path) != lastWriteTime)
            {
                Read();
            }
        }, null, 2000, 2000);
    }

    /// <summary>
    /// An item without PrintTime is printed when the host first reads it. Orders whose JSON changed are
    /// raised as added or changed; orders gone from the file are removed.
    /// </summary>
    private void Read()
    {
        lock (raisedOrders)
        {
            try
            {
                lastWriteTime = File.GetLastWriteTimeUtc(path);
                var orders = JsonSerializer.Deserialize<List<KitchenOrder>>(File.ReadAllText(path), Options);
                foreach (var order in orders)
                {
                    foreach (var item in order.Items)
                    {
                        item.PrintTime ??= printTimes.TryGetValue(item.Id, out var printTime) ? printTime : printTimes[item.Id] = DateTime.Now;
                    }

                    var json = JsonSerializer.Serialize(order, Options);
                    if (!raisedOrders.TryGetValue(order.Id, out var raised) || raised != json)
                    {
                        raisedOrders[order.Id] = json;
                        operations.AddOrUpdateKitchenOrder(order);
                    }
                }

                foreach (var id in raisedOrders.Keys.Except(orders.Select(o => o.Id)).ToList())
                {
                    raisedOrders.Remove(id);
                    operations.RemoveKitchenOrder(id);
                }

                Console.WriteLine($"Kitchen orders read from {path}: {orders.Count}.");
            }
            catch (Exception e)
            {
                Console.WriteLine($"Kitchen orders not read from {path}: {e.Message}");
            }
        }
    }

    public void Dispose()
    {
        timer.Dispose();
    }
}
