/*
 * Exposes build metadata as internal constants: configuration, file, informational and assembly
 * versions, assembly name and title, commit id and date, release flags and root namespace; XML
 * documentation warnings are switched off for it.
 */
#pragma warning disable 1591

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Nerdbank.GitVersioning.Tasks", "3.4.255.64262")]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    internal const string AssemblyConfiguration = "Release";
    internal const string AssemblyFileVersion = "2.0.23.50274";
    internal const string AssemblyInformationalVersion = "2.0.23+62c457ca87";
    internal const string AssemblyName = "ShoppingApi.Shared";
    internal const string AssemblyTitle = "ShoppingApi.Shared";
    internal const string AssemblyVersion = "2.0.0.0";
    internal const string GitCommitId = "62c457ca87b63171104f926da6892eaea6eb24cf";
    /// <summary>
    /// The date is built from a tick count in UTC, where one tick is 100 nanoseconds counted from
    /// the start of year 1.
    /// </summary>
    internal readonly static System.DateTime GitCommitDate = new System.DateTime(638630070560000000, System.DateTimeKind.Utc);
    internal const bool IsPrerelease = false;
    internal const bool IsPublicRelease = true;
    internal const string RootNamespace = "ShoppingApi.Shared";
}
