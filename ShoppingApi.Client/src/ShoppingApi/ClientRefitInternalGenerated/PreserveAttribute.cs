/*
 * Declares an internal, sealed marker attribute with no behavior of its own, which Generated.cs
 * places on its Generated and client classes. AttributeUsage lets it be applied to classes,
 * structs, interfaces, enums, delegates, constructors, methods, properties, fields and events.
 */
namespace ShoppingApi.ClientRefitInternalGenerated;


#nullable enable
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
[global::System.AttributeUsage(global::System.AttributeTargets.Class |
                               global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Delegate |
                               global::System.AttributeTargets.Enum | global::System.AttributeTargets.Event |
                               global::System.AttributeTargets.Field | global::System.AttributeTargets.Interface |
                               global::System.AttributeTargets.Method | global::System.AttributeTargets.Property |
                               global::System.AttributeTargets.Struct)]
internal sealed class PreserveAttribute : global::System.Attribute
{
    /// <summary>
    /// This is a plain public flag. Neither shown use sets it, so it stays false there.
    /// </summary>
    public bool AllMembers;

    /// <summary>
    /// This is also left unset at both shown uses and therefore reads false.
    /// </summary>
    public bool Conditional;
}
#nullable restore
