/*
 * Generic envelope that pairs a command type and an entity with a typed payload.
 */
using Newtonsoft.Json;

namespace Brarovo.Front.Api.ObreVex.Domain.Models.UhcUdpConsumer.Common {
	public sealed class Command<TData> {
		public CommandType Type { get; set; }

		public string Entity { get; set; }

		public TData Data { get; set; }

		/// <summary>
		/// Left out of the serialized JSON when null.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public System.Guid? MessageGuid { get; set; } 
	}
}
