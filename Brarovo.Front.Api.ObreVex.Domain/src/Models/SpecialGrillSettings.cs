namespace Brarovo.Front.Api.ObreVex.Domain.Models
{
    /// <summary>
    /// Настройки особых грилей (без лука, без соли)
    /// </summary>
    public class SpecialGrillSettings
    {
        /// <summary>
        /// Мясо 10:1
        /// </summary>
        public SpecialGrillMeat Meat10x1 { get; set; } = new SpecialGrillMeat();

        /// <summary>
        /// Мясо 3:1
        /// </summary>
        public SpecialGrillMeat Meat3x1 { get; set; } = new SpecialGrillMeat();

        /// <summary>
        /// Мясо 4:1
        /// </summary>
        public SpecialGrillMeat Meat4x1 { get; set; } = new SpecialGrillMeat();

        /// <summary>
        /// Артикулы модификаторов особых грилей
        /// </summary>
        public SpecialGrillProductNumbers ProductNumbers { get; set; } = new SpecialGrillProductNumbers();
    }

    public class SpecialGrillMeat
    {
        /// <summary>
        /// Наименование типа мяса
        /// </summary>
        public string MeatTypeName { get; set; }

        /// <summary>
        /// Показывать мясо без соли
        /// </summary>
        public bool DisplayMeatWithoutSalt { get; set; }

        /// <summary>
        /// Показывать мясо без лука
        /// </summary>
        public bool DisplayMeatWithoutOnion { get; set; }
    }

    public class SpecialGrillProductNumbers
    {
        /// <summary>
        /// Артикул модификатора "без лука"
        /// </summary>
        public string Onion { get; set; }

        /// <summary>
        /// Артикул модификатора "без соли"
        /// </summary>
        public string Salt { get; set; }
    }
}
