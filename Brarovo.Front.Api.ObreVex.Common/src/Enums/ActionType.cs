namespace Brarovo.Front.Api.ObreVex.Common.Enums
{
    /// <summary>
    /// Actions of the grill screen; the serial keypad settings name them. None, the default, is
    /// handled by nobody, so an unknown input sends nothing.
    /// </summary>
    public enum ActionType
    {
        None,
        RenewLightningView,
        BumpByNumber,
        LightningViewDropGrils,
        BumpOrderOne,
        BumpOrderTwo,
        BumpOrderThree,
        BumpOrderFour,
        BumpOrderFive,
        BumpOrderSix,
        BumpOrderSeven,
        BumpOrderEight,
        BumpOrderNine,
        BumpOrderTen,
        LightningViewDropOrders,
        HideOldOrdersErrorWithTimer
    }
}
