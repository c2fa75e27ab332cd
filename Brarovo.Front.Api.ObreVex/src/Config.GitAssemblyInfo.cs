#pragma warning disable CS1591

using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.6.133.12845")]
internal static partial class ThisAssembly
{
    internal const string AssemblyConfiguration = "Release";
    internal const bool IsPublicRelease = true;
    internal const bool IsPrerelease = false;
    internal const string AssemblyFileVersion = "5.1.0.1";
    internal const string AssemblyInformationalVersion = "5.1.0.1+51e69f2cb8";
    internal const string AssemblyName = "Brarovo.Front.Api.ObreVex";
    internal const string AssemblyTitle = "Brarovo.Front.Api.ObreVex";
    internal const string AssemblyVersion = "5.1.0.0";
    internal const string GitCommitId = "51e69f2cb89a427fc27505a8cf2ace3eaae0ba1a";
    internal static readonly System.DateTime GitCommitDate = new System.DateTime(639134989400000000, System.DateTimeKind.Utc);
    internal const string RootNamespace = "Brarovo.Front.Api.ObreVex";
}
