/*
 * Meat ratio choices; None comes first, so it is the default.
 */
namespace Brarovo.Front.Api.ObreVex.Domain.Models
{
    public enum MeatRatio
    {
        None,
        TenToOne,
        ThreeToOne,
        FourToOne
    }
}
