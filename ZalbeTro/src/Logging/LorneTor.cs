using Brarovo.Common.Logging.Interfaces;
using Splat;

namespace ZalbeTro.Logging;

/// <summary>
/// The program's log for views, which are not built with it: the ILog registered in Splat, or
/// null before the start has registered it.
/// </summary>
public static class LorneTor
{
    public static ILog Logger => Locator.Current.GetService<ILog>();
}
