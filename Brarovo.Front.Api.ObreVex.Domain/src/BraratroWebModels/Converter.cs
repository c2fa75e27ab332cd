/*
 * Shared Json.NET settings for the web models.
 */
using System;
using System.Globalization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brarovo.Front.Api.ObreVex.Domain.BraratroWebModels {
	internal static class Converter {
		/// <summary>
		/// Metadata properties are ignored, untyped date strings stay strings, and ISO dates
		/// without an offset are read as UTC.
		/// </summary>
		public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings {
			MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
			DateParseHandling = DateParseHandling.None,
			Converters = {
				new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
			},
		};
	}
}
