using System;
using System.CodeDom.Compiler;

[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.5.108.31086")]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ThisAssembly {
    internal const string AssemblyConfiguration = "Release";
    internal const string AssemblyFileVersion = "1.1.6.16088";
    internal const string AssemblyInformationalVersion = "1.1.6+3ed814685e";
    internal const string AssemblyName = "ReactiveMarbles.CacheDatabase.SystemTextJson";
    internal const string AssemblyTitle = "ReactiveMarbles.CacheDatabase.SystemTextJson";
    internal const string AssemblyVersion = "1.1.0.0";
    internal const string GitCommitId = "3ed814685e57f4cefe787a8c11606bce29b33394";
    internal static readonly DateTime GitCommitDate = new DateTime(637950255510000000, DateTimeKind.Utc);
    internal const bool IsPrerelease = false;
    internal const bool IsPublicRelease = true;
    internal const string RootNamespace = "ReactiveMarbles.CacheDatabase.SystemTextJson";
}
