/*
 * Keeps a running total of product amount diffs in one placeholder OrderInfo, stored in
 * IStorageService under a fixed Guid. Each received UhcProduct either creates that order, when
 * none is stored yet, or is merged into it by adding its PreviousIntervalAmountDiff to the
 * matching product entry. ResetFakeOrder zeroes the amounts but keeps the entries. The class holds
 * no lock of its own, so callers must serialize access, as UhcUdpConsumer does.
 */
using System;
using System.Linq;
using Brarovo.Front.Api.ObreVex.Domain.Contracts;
using Brarovo.Front.Api.ObreVex.Domain.Models;
using Brarovo.Front.Api.ObreVex.Domain.Models.UhcUdpConsumer;

namespace Brarovo.Front.Api.ObreVex.Domain.Services
{
    public class UhcDiffsService
    {
        private readonly IStorageService repo;
        private readonly ILog logger;

        /// <summary>
        /// Fixed key used by every read and write here, so all diffs collapse into a single stored
        /// order.
        /// </summary>
        public static readonly Guid fakeOrderId = new Guid("999D2F9A-764E-4764-B3A7-CA9E556BFBE3");

        public UhcDiffsService(IStorageService repo, ILog log)
        {
            this.repo = repo ?? throw new ArgumentNullException(nameof(repo));
            this.logger = log ?? throw new ArgumentNullException(nameof(log));
        }

        public void HandleReceivedProduct(UhcProduct product)
        {
            var persistedFakeOrder = repo.GetOrderInfo(fakeOrderId);

            if (persistedFakeOrder is null)
            {
                // The first diff ever seen creates the order with that one product. Returning here
                // matters because the merge below needs a stored order and would fail on null.
                PersistNewFakeOrder(product);
                return;
            }

            UpdatePersistedFakeOrder(persistedFakeOrder, product);
        }

        public OrderInfo GetFakeOrder()
        {
            return repo.GetOrderInfo(fakeOrderId);
        }

        public void ResetFakeOrder()
        {
            var persistedFakeOrder = repo.GetOrderInfo(fakeOrderId);

            // If this will be null, we've done something very wrong.
            if (persistedFakeOrder is null)
                return;

            // Entries stay in the list with amount 0, so later diffs for these products start from
            // zero instead of creating new entries.
            foreach (var bp in persistedFakeOrder.PreparedBaseProducts)
                bp.Amount = 0;

            // Fake order is already injected into IStorage, all products inside are zeroed out.
            repo.UpdateOrderInfo(persistedFakeOrder);
        }

        private void PersistNewFakeOrder(UhcProduct product)
        {
            var baseProducts = new System.Collections.Generic.List<BaseProduct>
            {
                MapToBaseProduct(product),
            };

            var fakeOrder = new OrderInfo()
            {
                Id = fakeOrderId,
                TimeCreated = DateTime.Now,
                PreparedBaseProducts = baseProducts
            };

            repo.InsertOrderInfo(fakeOrder);
        }

        private void UpdatePersistedFakeOrder(OrderInfo persistedOrder, UhcProduct uhcProduct)
        {
            // Products are matched by Id against ProductId, and only the first match is updated.
            var bbProduct = persistedOrder.PreparedBaseProducts.FirstOrDefault(bp =>
                bp.Id == uhcProduct.ProductId);

            if (bbProduct is null)
            {
                var mappedBaseProduct = MapToBaseProduct(uhcProduct);
                persistedOrder.PreparedBaseProducts.Add(mappedBaseProduct);
                logger.Info(
                    $"{nameof(UhcDiffsService)}: {nameof(UpdatePersistedFakeOrder)}: new fake order amount of {mappedBaseProduct.Amount} for product {uhcProduct.ProductName} ({mappedBaseProduct.Id})");
            }
            else
            {
                persistedOrder.PreparedBaseProducts.Remove(bbProduct);
                // For example, a stored 5 and a diff of -2 give 3. The diff may be negative, and
                // nothing clamps the result.
                var newAmount = bbProduct.Amount + uhcProduct.PreviousIntervalAmountDiff;
                logger.Info(
                    $"{nameof(UhcDiffsService)}: {nameof(UpdatePersistedFakeOrder)}: new fake order amount of {newAmount} for product {uhcProduct.ProductName} ({bbProduct.Id}) (was {bbProduct.Amount}) ");
                bbProduct.Amount = newAmount;
                // Because the entry was removed and then re-added, an updated product moves to the
                // end of the list.
                persistedOrder.PreparedBaseProducts.Add(bbProduct);
            }

            repo.UpdateOrderInfo(persistedOrder);
        }

        /// <summary>
        /// A product that is not yet stored starts at its diff, as if its previous amount were
        /// zero.
        /// </summary>
        private BaseProduct MapToBaseProduct(UhcProduct product) => new BaseProduct()
        {
            Id = product.ProductId,
            Amount = product.PreviousIntervalAmountDiff,
        };

    }
}
