using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

#pragma warning disable
[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.5.107.25444")]
[ExcludeFromCodeCoverage]
[CompilerGenerated]
static partial class ThisAssembly
{
    /// <summary>
    /// The commit id for the source code used to build this assembly.
    /// </summary>
    internal const string GitCommitId = "57ac593d923453a338b85d7eba8a5e929ce41754";

    /// <summary>
    /// The UTC date and time when the commit of the source code used to build this assembly was made.
    /// </summary>
    internal static readonly DateTime GitCommitDate = new DateTime(638645586900000000L, DateTimeKind.Utc);

    /// <summary>
    /// Information about the current build version.
    /// </summary>
    internal const string AssemblyInformationalVersion = "2.0.153+57ac593d92";

    /// <summary>
    /// The file version of the current build version.
    /// </summary>
    internal const string AssemblyFileVersion = "2.0.153.22444";

    /// <summary>
    /// The assembly version of the current build version.
    /// </summary>
    internal const string AssemblyVersion = "2.0.0.0";

    /// <summary>
    /// Whether the current build is a public release.
    /// </summary>
    internal const bool IsPublicRelease = true;

    /// <summary>
    /// Whether the current build is a prerelease.
    /// </summary>
    internal const bool IsPrerelease = false;

    /// <summary>
    /// The assembly configuration of the current build.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>
    /// The name of the assembly.
    /// </summary>
    internal const string AssemblyName = "CustomerApi.Shared";

    /// <summary>
    /// The root namespace of the project.
    /// </summary>
    internal const string RootNamespace = "CustomerApi.Shared";

    /// <summary>
    /// The title of the project.
    /// </summary>
    internal const string AssemblyTitle = "CustomerApi.Shared";
}
