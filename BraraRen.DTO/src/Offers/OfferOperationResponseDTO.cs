namespace BraraRen.DTO.Offers
{
    /// <remarks>
    /// NOTE!  DTOs within this project are shared with Salesforce and therefore changes are discouraged.  If changed, 
    /// breaking changes will need to be coordinated efforts between CXD, PC, and SFDC teams.
    /// </remarks>
    public abstract record OfferOperationResponseDTO
    {
        /// <summary>
        /// The Activate, Finalise and Remove responses share this single bool payload.
        /// </summary>
        public bool Data { get; set; }
    }
}
