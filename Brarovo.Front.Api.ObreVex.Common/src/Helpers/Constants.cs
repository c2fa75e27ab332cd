namespace Brarovo.Front.Api.ObreVex.Common.Helpers
{
    public static class Constants
    {
        /// <summary>
        /// Operations a screen asks for; Bump and DropOrders are also the names sent to the plug-in.
        /// </summary>
        public enum IdOperations
        {
            Bump,
            DropOrders,
            ResendDataToComplete,
            StartAdditionalScreen,
            CloseOldOrdersError
        }
    }
}
