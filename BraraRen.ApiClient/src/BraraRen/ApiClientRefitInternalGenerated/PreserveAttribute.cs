/*
 * Declares an internal attribute with no behaviour of its own: it holds two public bool fields, is
 * hidden from editor completion, is excluded from code coverage, and may be placed on types,
 * methods, constructors, fields, properties, delegates and events.
 */
namespace BraraRen.ApiClientRefitInternalGenerated {
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Field | global::System.AttributeTargets.Property | global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Delegate | global::System.AttributeTargets.Event)]
    internal
    sealed class PreserveAttribute : global::System.Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
