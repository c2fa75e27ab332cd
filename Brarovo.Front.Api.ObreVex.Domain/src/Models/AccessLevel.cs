/*
 * Two access levels; View is zero and therefore the default.
 */
namespace Brarovo.Front.Api.ObreVex.Domain.Models
{
    public enum AccessLevel
    {
        View = 0,
        Bump = 1
    }
}
