/*
 * String keys; FetchMedicationList reuses the value of InitViewModel, so the two compare equal.
 */
namespace BraraRen.DTO.Debug
{
    public static class KnownContinueWith
    {
        public const string InitViewModel = "InitViewModel";
        public const string FetchMedicationList = KnownContinueWith.InitViewModel;
    }
}
