namespace CustomerApi.Shared.Enums
{
    /// <summary>
    /// How MedicationIdentifier is read. ElectronicScript is zero, so it applies whenever the type
    /// is not given.
    /// </summary>
    public enum MedicationIdentifierType
    {
        /// <summary>
        /// Default fetch strategy for a medication
        /// </summary>
        ElectronicScript = 0,
        /// <summary>
        /// Less-preferred fetch strategy for a medication
        /// </summary>
        TradeProductPack = 1
    }
}
