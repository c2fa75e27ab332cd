/*
 * Generates test orders for the special grill display and hands them to a callback passed in by
 * the caller, driven by two timers. Each minute, and once during construction, it deserializes a
 * fixed order template, gives it a new Id and current print times, stores it in a concurrent
 * dictionary, and passes a clone with the flag true. Every 25 seconds it takes one stored order
 * that has at most four dishes, doubles its dish list, and passes a clone with the flag false.
 * Dispose stops both timers and drops the callback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Xml.Serialization;
using Brarovo.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Domain.Models;

namespace Brarovo.Front.Api.ObreVex.Domain.Helpers
{
    // Вспомогательный класс для генерации заказов раз в минуту (для тестирования функционала особых грилей)
    public class DebugSpecialGrillHelper : IDisposable
    {
        /// <summary>
        /// Template order with four dishes sharing one base product id, each carrying a different
        /// mix of onion and salt special grill infos, including one with none; it is parsed again
        /// on each creation tick.
        /// </summary>
        private const string OrderXml =
            @"<?xml version=""1.0"" encoding=""utf-8""?>
<Order xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <Id>d11f012c-9bd5-4161-9421-345fffadf275</Id>
  <Dishes>
    <Dish>
      <Id>e170142a-5f8a-41ea-80e4-6a1fc5177fb9</Id>
      <Status>Idle</Status>
      <Deleted>false</Deleted>
      <BaseProducts>
        <BaseProduct>
          <Id>0aea9e06-5fe5-4d87-a3de-e0bd24a99316</Id>
          <Amount>1</Amount>
          <SpecialGrillInfos>
            <SpecialGrillInfo>
              <Present>false</Present>
              <Name>ЛУК ВОССТ</Name>
              <Id>91d99ebb-01de-4526-a8e8-bd03736ce596</Id>
              <Kind>WithoutOnion</Kind>
            </SpecialGrillInfo>
            <SpecialGrillInfo>
              <Present>false</Present>
              <Name>СОЛЬ</Name>
              <Id>ccf3ce78-80ba-46c9-8af4-aa21d924c7b9</Id>
              <Kind>WithoutSalt</Kind>
            </SpecialGrillInfo>
          </SpecialGrillInfos>
          <IsProductForFullServe>false</IsProductForFullServe>
          <PrintTime>2025-12-18T19:30:26.122+03:00</PrintTime>
        </BaseProduct>
      </BaseProducts>
    </Dish>
    <Dish>
      <Id>99abf328-1c82-4c3a-99e4-0252684885e0</Id>
      <Status>Idle</Status>
      <Deleted>false</Deleted>
      <BaseProducts>
        <BaseProduct>
          <Id>0aea9e06-5fe5-4d87-a3de-e0bd24a99316</Id>
          <Amount>1</Amount>
          <SpecialGrillInfos>
            <SpecialGrillInfo>
              <Present>false</Present>
              <Name>СОЛЬ</Name>
              <Id>ccf3ce78-80ba-46c9-8af4-aa21d924c7b9</Id>
              <Kind>WithoutSalt</Kind>
            </SpecialGrillInfo>
          </SpecialGrillInfos>
          <IsProductForFullServe>false</IsProductForFullServe>
          <PrintTime>2025-12-18T19:30:26.122+03:00</PrintTime>
        </BaseProduct>
      </BaseProducts>
    </Dish>
    <Dish>
      <Id>69079944-90a0-42eb-ac0c-8ed4db8ebe0f</Id>
      <Status>Idle</Status>
      <Deleted>false</Deleted>
      <BaseProducts>
        <BaseProduct>
          <Id>0aea9e06-5fe5-4d87-a3de-e0bd24a99316</Id>
          <Amount>1</Amount>
          <SpecialGrillInfos>
            <SpecialGrillInfo>
              <Present>false</Present>
              <Name>ЛУК ВОССТ</Name>
              <Id>91d99ebb-01de-4526-a8e8-bd03736ce596</Id>
              <Kind>WithoutOnion</Kind>
            </SpecialGrillInfo>
          </SpecialGrillInfos>
          <IsProductForFullServe>false</IsProductForFullServe>
          <PrintTime>2025-12-18T19:30:26.122+03:00</PrintTime>
        </BaseProduct>
      </BaseProducts>
    </Dish>
    <Dish>
      <Id>b88b67f9-a8ab-40ea-9443-44d25b2c1850</Id>
      <Status>Idle</Status>
      <Deleted>false</Deleted>
      <BaseProducts>
        <BaseProduct>
          <Id>0aea9e06-5fe5-4d87-a3de-e0bd24a99316</Id>
          <Amount>1</Amount>
          <SpecialGrillInfos />
          <IsProductForFullServe>false</IsProductForFullServe>
          <PrintTime>2025-12-18T19:30:26.122+03:00</PrintTime>
        </BaseProduct>
      </BaseProducts>
    </Dish>
  </Dishes>
  <BaseProducts>
    <BaseProduct>
      <Id>0aea9e06-5fe5-4d87-a3de-e0bd24a99316</Id>
      <Amount>1</Amount>
      <SpecialGrillInfos>
        <SpecialGrillInfo>
          <Present>false</Present>
          <Name>ЛУК ВОССТ</Name>
          <Id>91d99ebb-01de-4526-a8e8-bd03736ce596</Id>
          <Kind>WithoutOnion</Kind>
        </SpecialGrillInfo>
        <SpecialGrillInfo>
          <Present>false</Present>
          <Name>СОЛЬ</Name>
          <Id>ccf3ce78-80ba-46c9-8af4-aa21d924c7b9</Id>
          <Kind>WithoutSalt</Kind>
        </SpecialGrillInfo>
      </SpecialGrillInfos>
      <IsProductForFullServe>false</IsProductForFullServe>
      <PrintTime>2025-12-18T19:30:26.122+03:00</PrintTime>
    </BaseProduct>
    <BaseProduct>
      <Id>0aea9e06-5fe5-4d87-a3de-e0bd24a99316</Id>
      <Amount>1</Amount>
      <SpecialGrillInfos>
        <SpecialGrillInfo>
          <Present>false</Present>
          <Name>СОЛЬ</Name>
          <Id>ccf3ce78-80ba-46c9-8af4-aa21d924c7b9</Id>
          <Kind>WithoutSalt</Kind>
        </SpecialGrillInfo>
      </SpecialGrillInfos>
      <IsProductForFullServe>false</IsProductForFullServe>
      <PrintTime>2025-12-18T19:30:26.122+03:00</PrintTime>
    </BaseProduct>
    <BaseProduct>
      <Id>0aea9e06-5fe5-4d87-a3de-e0bd24a99316</Id>
      <Amount>1</Amount>
      <SpecialGrillInfos>
        <SpecialGrillInfo>
          <Present>false</Present>
          <Name>ЛУК ВОССТ</Name>
          <Id>91d99ebb-01de-4526-a8e8-bd03736ce596</Id>
          <Kind>WithoutOnion</Kind>
        </SpecialGrillInfo>
      </SpecialGrillInfos>
      <IsProductForFullServe>false</IsProductForFullServe>
      <PrintTime>2025-12-18T19:30:26.122+03:00</PrintTime>
    </BaseProduct>
    <BaseProduct>
      <Id>0aea9e06-5fe5-4d87-a3de-e0bd24a99316</Id>
      <Amount>1</Amount>
      <SpecialGrillInfos />
      <IsProductForFullServe>false</IsProductForFullServe>
      <PrintTime>2025-12-18T19:30:26.122+03:00</PrintTime>
    </BaseProduct>
  </BaseProducts>
  <BaseProductsPrepared />
  <BaseProductsNotPreparedYet>
    <BaseProduct>
      <Id>0aea9e06-5fe5-4d87-a3de-e0bd24a99316</Id>
      <Amount>1</Amount>
      <SpecialGrillInfos>
        <SpecialGrillInfo>
          <Present>false</Present>
          <Name>ЛУК ВОССТ</Name>
          <Id>91d99ebb-01de-4526-a8e8-bd03736ce596</Id>
          <Kind>WithoutOnion</Kind>
        </SpecialGrillInfo>
        <SpecialGrillInfo>
          <Present>false</Present>
          <Name>СОЛЬ</Name>
          <Id>ccf3ce78-80ba-46c9-8af4-aa21d924c7b9</Id>
          <Kind>WithoutSalt</Kind>
        </SpecialGrillInfo>
      </SpecialGrillInfos>
      <IsProductForFullServe>false</IsProductForFullServe>
      <PrintTime>2025-12-18T19:30:26.122+03:00</PrintTime>
    </BaseProduct>
    <BaseProduct>
      <Id>0aea9e06-5fe5-4d87-a3de-e0bd24a99316</Id>
      <Amount>1</Amount>
      <SpecialGrillInfos>
        <SpecialGrillInfo>
          <Present>false</Present>
          <Name>СОЛЬ</Name>
          <Id>ccf3ce78-80ba-46c9-8af4-aa21d924c7b9</Id>
          <Kind>WithoutSalt</Kind>
        </SpecialGrillInfo>
      </SpecialGrillInfos>
      <IsProductForFullServe>false</IsProductForFullServe>
      <PrintTime>2025-12-18T19:30:26.122+03:00</PrintTime>
    </BaseProduct>
    <BaseProduct>
      <Id>0aea9e06-5fe5-4d87-a3de-e0bd24a99316</Id>
      <Amount>1</Amount>
      <SpecialGrillInfos>
        <SpecialGrillInfo>
          <Present>false</Present>
          <Name>ЛУК ВОССТ</Name>
          <Id>91d99ebb-01de-4526-a8e8-bd03736ce596</Id>
          <Kind>WithoutOnion</Kind>
        </SpecialGrillInfo>
      </SpecialGrillInfos>
      <IsProductForFullServe>false</IsProductForFullServe>
      <PrintTime>2025-12-18T19:30:26.122+03:00</PrintTime>
    </BaseProduct>
    <BaseProduct>
      <Id>0aea9e06-5fe5-4d87-a3de-e0bd24a99316</Id>
      <Amount>1</Amount>
      <SpecialGrillInfos />
      <IsProductForFullServe>false</IsProductForFullServe>
      <PrintTime>2025-12-18T19:30:26.122+03:00</PrintTime>
    </BaseProduct>
  </BaseProductsNotPreparedYet>
  <IsServed>false</IsServed>
  <HashCode>BDEynZLY19JnVVdeurd9uw==</HashCode>
  <TimeCreated>2025-12-18T19:30:27.4140531+03:00</TimeCreated>
  <TimeUpdated>0001-01-01T00:00:00</TimeUpdated>
</Order>";

        /// <summary>
        /// Every generated order, keyed by its fresh Id; this class only adds entries, and the
        /// update tick finds its target here.
        /// </summary>
        private ConcurrentDictionary<Guid, Order> sendedOrders = new ConcurrentDictionary<Guid, Order>();
        /// <summary>
        /// Receives a clone of each order; the bool is true for a newly created order and false for
        /// an order whose dishes were doubled.
        /// </summary>
        private Action<Order, bool> updateOrder;
        private Timer timerCreateOrder;
        private Timer timerUpdateOrder;
        private readonly ILog logger;
        /// <summary>
        /// Makes Dispose run its body once; a second call returns at once.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Both timers start before the first order is made, and the direct call means one order
        /// exists straight away instead of after 60 seconds.
        /// </summary>
        public DebugSpecialGrillHelper(Action<Order, bool> updateOrder, ILog logger)
        {
            this.updateOrder = updateOrder;
            this.logger = logger;
            StartTimerCreateOrder();
            StartTimerUpdateOrder();
            // The handler ignores sender and event args, so null is passed for both.
            TimerCreateOrder_Elapsed(null, null);
        }
        
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            // Any exception during shutdown is logged rather than thrown to the caller.
            try
            {
                // Set first so a repeated Dispose returns early even if a later step throws.
                isDisposed = true;
                if (timerCreateOrder != null)
                {
                    timerCreateOrder.Stop();
                    timerCreateOrder.Dispose();
                }
                
                if (timerUpdateOrder != null)
                {
                    timerUpdateOrder.Stop();
                    timerUpdateOrder.Dispose();
                }

                // A System.Timers tick that is already queued can still run after Stop; with the
                // callback null, the ?. invocations then send nothing.
                updateOrder = null;
            }
            catch (Exception e)
            {
                logger.Error($"[{nameof(DebugSpecialGrillHelper)}]Get error when trying to dispose: {e}");
            }
        }

        #region timers
        private void StartTimerCreateOrder()
        {
            timerCreateOrder = new Timer();
			// 60000 ms; AutoReset below keeps it firing each minute until Dispose.
			timerCreateOrder.Interval = TimeSpan.FromSeconds(60).TotalMilliseconds;
            timerCreateOrder.Elapsed += TimerCreateOrder_Elapsed;
            timerCreateOrder.AutoReset = true;
            timerCreateOrder.Start();
        }

        private void StartTimerUpdateOrder()
        {
            timerUpdateOrder = new Timer();
			// 25000 ms, so between two creation ticks there are usually two or three update ticks.
			timerUpdateOrder.Interval = TimeSpan.FromSeconds(25).TotalMilliseconds;
            timerUpdateOrder.Elapsed += TimerUpdateOrder_Elapsed;
            timerUpdateOrder.AutoReset = true;
            timerUpdateOrder.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread for timer ticks and on the constructor's thread for the
        /// first call.
        /// </summary>
        private void TimerCreateOrder_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A fresh deserialization gives each order its own object graph, so later edits to one
            // stored order do not touch another.
            var order = XmlSerializerHelper.Deserialize<Order>(OrderXml);
            // A new Guid keeps dictionary keys distinct, so TryAdd below does not fail on a clash.
            order.Id = Guid.NewGuid();

            var dishes = order.Dishes.ToList();
            var now = DateTime.Now;
            // Only the base products inside dishes get the current PrintTime; the order-level
            // BaseProducts and BaseProductsNotPreparedYet lists keep the template's time.
            foreach (var dish in dishes)
            {
                foreach (var prod in dish.BaseProducts)
                {
                    prod.PrintTime = now;
                }
            }
            order.TimeCreated = now;
            // The copied list is written back so Dishes holds the same dishes as a List.
            order.Dishes = dishes;
            sendedOrders.TryAdd(order.Id, order);
            // The stored order stays in sendedOrders for the update tick, while the callback
            // receives the result of Clone.
            var clonedOrder = order.Clone();
            updateOrder?.Invoke(clonedOrder, true);
        }

        /// <summary>
        /// Example of the timing: the order created at 0 s has 4 dishes, the tick at 25 s doubles
        /// it to 8, the tick at 50 s finds nothing and returns, and the order created at 60 s is
        /// doubled at 75 s.
        /// </summary>
        private void TimerUpdateOrder_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Берем первый заказ, в котором не более 4 блюд, и дублируем его блюда
            var order = sendedOrders.Values.FirstOrDefault(sendedOrder => sendedOrder.Dishes.Count <= 4);
            // Nothing qualifies once every stored order has already been doubled, since each one
            // then has 8 dishes.
            if (order == null)
            {
                return;
            }

            var dishes = order.Dishes.ToList();
            var newDishesForAdd = new List<Dish>();
            // One timestamp for all copied products, so every dish added in this tick shows the
            // same print time.
            var now = DateTime.Now;
            foreach (var dish in dishes)
            {
                // The copy keeps the original dish Id, so the doubled order holds pairs of dishes
                // with equal Ids.
                var newDish = new Dish
                {
                    Id = dish.Id,
                    Deleted = dish.Deleted,
                    Status = dish.Status,
                    BaseProducts = new List<BaseProduct>()
                };

                foreach (var prod in dish.BaseProducts)
                {
                    // Products and their special grill infos are rebuilt field by field, so the
                    // new dishes do not share product objects with the originals.
                    var newBaseProd = new BaseProduct
                    {
                        Amount = prod.Amount,
                        Id = prod.Id,
                        IsProductForFullServe = prod.IsProductForFullServe,
                        PrintTime = now,
                        SpecialGrillInfos = new List<SpecialGrillInfo>()
                    };

                    foreach (var special in prod.SpecialGrillInfos)
                    {
                        newBaseProd.SpecialGrillInfos.Add(new SpecialGrillInfo
                        {
                            Id = special.Id,
                            Kind = special.Kind,
                            Name = special.Name,
                            Present = special.Present
                        });
                    }
                    newDish.BaseProducts.Add(newBaseProd);
                }

                newDishesForAdd.Add(newDish);
            }

            // 4 dishes plus 4 copies gives 8, which takes this order out of the Count <= 4 filter
            // for later ticks.
            dishes.AddRange(newDishesForAdd);
            // Writing back into the stored order is what stops the same order from being doubled
            // again.
            order.Dishes = dishes;
            var clonedOrder = order.Clone();
            // false tells the callback this is a change to an order it already received, not a new
            // one.
            updateOrder?.Invoke(clonedOrder, false);
        }
        #endregion
    }
}
