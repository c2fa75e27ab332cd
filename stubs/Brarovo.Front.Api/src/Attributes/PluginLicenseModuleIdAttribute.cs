// Stand-in for the till's plug-in SDK (Brarovo.Front.Api): names the licence module of a plug-in.
// Checking the licence is the till's business; this stand-in only carries the number.
using System;

namespace Brarovo.Front.Api.Attributes;

[AttributeUsage(AttributeTargets.Class)]
public sealed class PluginLicenseModuleIdAttribute : Attribute
{
    public PluginLicenseModuleIdAttribute(int moduleId)
    {
        ModuleId = moduleId;
    }

    public int ModuleId { get; }
}
