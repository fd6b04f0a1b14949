/*
 * Declares an empty sealed attribute that carries no data, only presence.
 */
namespace DebugActions.ApiClientRefitInternalGenerated
{
    #pragma warning restore
    sealed class PreserveAttribute : global::System.Attribute
    {
        
    }
}
