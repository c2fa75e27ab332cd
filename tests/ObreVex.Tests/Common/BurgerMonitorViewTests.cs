using System;
using System.Collections.Generic;
using Brarovo.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums;
using Brarovo.Front.Api.ObreVex.Common.Models;
using LoadingStatus.Helpers.Enums;
using Xunit;

namespace ObreVex.Tests.Common
{
    public class BurgerMonitorViewTests
    {
        [Fact]
        public void XmlRoundTrip_KeepsProductsModifiersStatusAndError()
        {
            var id = Guid.NewGuid();
            var view = new BurgerMonitorView
            {
                WarningMessage = "Нет связи с braratro",
                ShowWarning = true,
                BaseProducts =
                {
                    new BurgerMonitorProduct
                    {
                        Id = id, Name = "Говядина", Amount = 3, SortIndex = 1, HasSpecialGrill = true,
                        SpecialGrillInfos = { new BurgerMonitorModifier { Name = "Лук", Present = false } }
                    }
                },
                PluginStatus = new PluginStatus
                {
                    ComponentStatuses = { new ComponentStatus { Id = ComponentDefinitionStateId.Connection, Status = Status.Error, Messages = new[] { "x" } } }
                },
                ErrorThatCanBeClose = new ErrorThatCanBeClose { IsErrorExists = true, ErrorMessage = "old", IsOldOrdersError = true }
            };

            var back = XmlSerializerHelper.Serialize(view).Deserialize<BurgerMonitorView>();

            var product = Assert.Single(back.BaseProducts);
            Assert.Equal((id, "Говядина", 3, 1, true), (product.Id, product.Name, product.Amount, product.SortIndex, product.HasSpecialGrill));
            Assert.False(Assert.Single(product.SpecialGrillInfos).Present);
            Assert.True(back.ShowWarning);
            var status = Assert.Single(back.PluginStatus.ComponentStatuses);
            Assert.Equal((ComponentDefinitionStateId.Connection, Status.Error, "x"), (status.Id, status.Status, status.Messages[0]));
            Assert.True(back.ErrorThatCanBeClose.IsOldOrdersError);
        }

        [Fact]
        public void XmlRoundTrip_AbsentPartsStayNullAndProductsEmpty()
        {
            var back = new BurgerMonitorView().Serialize().Deserialize<BurgerMonitorView>();

            Assert.Empty(back.BaseProducts);
            Assert.Null(back.PluginStatus);
            Assert.Null(back.ErrorThatCanBeClose);
        }
    }
}
