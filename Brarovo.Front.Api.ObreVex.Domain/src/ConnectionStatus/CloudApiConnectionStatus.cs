/*
 * Tracks whether the cloud API is reachable, from text messages on the "CloudApiConnectionStatus"
 * external notification subscription. The static constructor creates the wait handle and
 * subscribes, so the first use of the class starts listening, and callers can block on Connected
 * until an "Alive" message arrives.
 */
using System;
using System.Threading;
using Brarovo.Front.Api;

namespace Brarovo.Front.Api.ObreVex.Domain.ConnectionStatus
{
    public class CloudApiConnectionStatus
    {
        private const string CloudApiConnectionStatusNotificationSubscriptionName = "CloudApiConnectionStatus";
        /// <summary>
        /// Manual reset, so while set it stays signalled and every waiter is released; any message
        /// other than "Alive" resets it.
        /// </summary>
        public static readonly EventWaitHandle Connected;

        static CloudApiConnectionStatus()
        {
            // Starts unsignalled, so waiters block until the first "Alive"; it is created before
            // Subscribe so the handler always has a handle to set or reset.
            Connected = new EventWaitHandle(false, EventResetMode.ManualReset);

            PluginContext.Operations.GetExternalNotificationSubscription(CloudApiConnectionStatusNotificationSubscriptionName).Subscribe(OnExternalNotificationSubscription);
        }

        private static void OnExternalNotificationSubscription(string message)
        {
            switch (message)
            {
                // The match is exact and case-sensitive, so "alive" resets instead of connecting.
                case "Alive":
                    Connected.Set();
                    break;

                case "Inactive":
                default:
                    Connected.Reset();
                    break;
            }
        }
    }
}
