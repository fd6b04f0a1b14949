namespace BraraRen.DTO.Shared
{
    /// <summary>
    /// Enumerates the kind of relationship that a customer can have to another customer across the API. This may be used to (say) give a customer's dependants the appropriate permissions.
    /// </summary>
    public enum CustomerRelationshipKind
    {
        /// <summary>
        /// An unset value.
        /// </summary>
        Unset,

        /// <summary>
        /// The relationship indicates that the customers is the same.
        /// </summary>
        Self,

        /// <summary>
        /// The relationship indicates that the subject customer is a dependant of the object customer.
        /// </summary>
        Dependant
    }
}
