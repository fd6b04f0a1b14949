/*
 * Exposes the NDSS category identifier as one shared static string.
 */
namespace BraraRen.Mobile.Core.Screens.Ndss
{
    public static class NdssConstants
    {
        public static string NdssCategoryIdentifier = "diabetes-ndss";
    }
}
