namespace BraraRen.Mobile.CoreRefitInternalGenerated
{
    /// <summary>
    /// Marker for linkers that strip unused code: the checked-in Refit clients carry it so members
    /// reached only through reflection are kept. It has no behaviour of its own.
    /// </summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct | global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Field | global::System.AttributeTargets.Property | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Delegate | global::System.AttributeTargets.Event)]
    internal sealed class PreserveAttribute : global::System.Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
