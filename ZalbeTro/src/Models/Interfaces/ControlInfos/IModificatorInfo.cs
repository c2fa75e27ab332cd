namespace ZalbeTro.Models.Interfaces.ControlInfos
{
    /// <summary>
    /// Modifier of a special grill item, listed in ISpecialGrillInfo.ModificatorInfos.
    /// </summary>
    public interface IModificatorInfo
    {
        /// <summary>
        ///  Name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Is without modificator
        /// </summary>
        bool IsWithout { get; set; }
    }
}
