namespace CustomerApi.Shared.DTO
{
    /// <summary>
    /// This is required because of how HTTP PUT works,
    /// where they do not support e.g. simply "false"
    /// without keyed parameters. For any sake of 
    /// building a model binder to make true the order of 
    /// operations, this class will simply suffice to start.
    /// </summary>
    public record ToggleEnabledStateRequestDTO
    {
        public string? CustomerMedicationId { get; set; }

        /// <summary>
        /// The requested state, keyed so the PUT body has an object shape instead of a bare boolean.
        /// Being a record, instances compare by value.
        /// </summary>
        public bool Enabled { get; set; }
    }
}
