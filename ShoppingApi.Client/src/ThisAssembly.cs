using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

/// <summary>Provides compile-time Git information.</summary>
[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.4.255.64262")]
[ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    /// <summary>The Git commit ID of the current code.</summary>
    internal const string GitCommitId = "de3c6fc460d7a949338488ba010e0a0e28c4455e";

    /// <summary>The UTC date of the Git commit.</summary>
    internal static readonly global::System.DateTime GitCommitDate = new global::System.DateTime(638568657850000000L, global::System.DateTimeKind.Utc);

    /// <summary>The semantic version of this assembly.</summary>
    internal const string AssemblyInformationalVersion = "2.0.2+de3c6fc460";

    /// <summary>The assembly version.</summary>
    internal const string AssemblyVersion = "2.0.0.0";

    /// <summary>The file version.</summary>
    internal const string AssemblyFileVersion = "2.0.2.15582";

    /// <summary>The root namespace of this assembly.</summary>
    internal const string RootNamespace = "ShoppingApi.Client";

    /// <summary>The assembly configuration.</summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>The assembly title.</summary>
    internal const string AssemblyTitle = "ShoppingApi.Client";

    /// <summary>The assembly name.</summary>
    internal const string AssemblyName = "ShoppingApi.Client";

    /// <summary>Whether the code is built from a public release branch (e.g. main or next).</summary>
    internal const bool IsPublicRelease = true;

    /// <summary>Whether the code is built from a public prerelease branch (e.g. prerelease, prerel, or prerelease/*).</summary>
    internal const bool IsPrerelease = false;

}
