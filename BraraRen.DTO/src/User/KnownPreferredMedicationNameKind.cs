namespace BraraRen.DTO.User
{
    /// <summary>
    /// Enumerates the known values for preferred medication name kinds.
    /// </summary>
    public static class KnownPreferredMedicationNameKind
    {
        /// <summary>
        /// Indicates a trade product pack name.
        /// </summary>
        public const string TradeProductPack = "tpp_name";

        /// <summary>
        /// Indicates a medical product pack name.
        /// </summary>
        public const string MedicinalProductPack = "mpp_name";
    }
}
