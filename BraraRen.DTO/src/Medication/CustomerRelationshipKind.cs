namespace BraraRen.DTO.Medication
{
    public enum CustomerRelationshipKind 
    {
        /// <summary>
        /// Values are implicit (0, 1, 2); inserting a member shifts later numbers.
        /// </summary>
        Unset,
        Self, // We need this one because it is possible that a customer will not be related to themselves.
        Dependant
    }
}
