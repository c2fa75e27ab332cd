using System.Collections.Generic;
using Newtonsoft.Json;
using Brarovo.Front.Api.ObreVex.Domain.Models;

namespace Brarovo.Front.Api.ObreVex.Domain.BraratroWebModels {
	/// <summary>
	/// The braratro infrastructure's answer to the product request: the meat types in the order
	/// the tiles show them, and the till products with the base products each one holds.
	/// </summary>
	public class BraratroProductsResponse {
		public List<MeatType> MeatTypes { get; set; } = new List<MeatType>();

		public List<BraratroProduct> Products { get; set; } = new List<BraratroProduct>();

		/// <summary>
		/// Set on the copy read back from storage when braratro could not be reached; never stored.
		/// </summary>
		[JsonIgnore]
		public bool IsStoredCopy { get; set; }

		public static BraratroProductsResponse FromJson(string json) =>
			JsonConvert.DeserializeObject<BraratroProductsResponse>(json, Converter.Settings);

		public string ToJson() => JsonConvert.SerializeObject(this, Converter.Settings);
	}

	/// <summary>
	/// A till product; each base product names a meat type (Id) and how many units one product holds (Amount).
	/// </summary>
	public class BraratroProduct {
		public System.Guid Id { get; set; }

		public string Name { get; set; }

		public List<BaseProduct> BaseProducts { get; set; } = new List<BaseProduct>();
	}
}
