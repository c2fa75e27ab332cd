/*
 * Kinds of intercepted bump action; zero, the default, means Unknown.
 */
namespace Brarovo.Front.Api.ObreVex.Domain.Models
{
    public enum InterceptedActionType
    {
        Unknown = 0,
        MiniOrbBump = 1,
        KvsBump = 2
    }
}
