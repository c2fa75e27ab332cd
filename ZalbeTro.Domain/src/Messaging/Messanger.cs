/*
 * Declares an empty class marked as used implicitly, so tools do not report it as unused.
 */
using JetBrains.Annotations;

namespace ZalbeTro.Domain.Messaging;

[UsedImplicitly]
public class Messanger
{
}
