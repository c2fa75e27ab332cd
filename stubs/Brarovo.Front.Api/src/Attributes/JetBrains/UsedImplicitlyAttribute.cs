// Stand-in for the till's plug-in SDK (Brarovo.Front.Api): marks a type the till creates by reflection.
using System;

namespace Brarovo.Front.Api.Attributes.JetBrains;

[AttributeUsage(AttributeTargets.All)]
public sealed class UsedImplicitlyAttribute : Attribute
{
}
