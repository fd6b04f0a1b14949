namespace BraraRen.DTO.Order
{
    /// <summary>
    /// Contains per-order-item information that may be required when mapping or retrieving 
    /// </summary>
    /// <remarks>
    /// NOTE!  DTOs within this project are shared with Salesforce and therefore changes are discouraged.  If changed, 
    /// breaking changes will need to be coordinated efforts between CXD, PC, and SFDC teams.
    /// </remarks>
    public record PhotoOrderItemContextDTO
    {
        /// <summary>
        /// The ID of the order that item is contained within.
        /// </summary>
        public string OrderId { get; set; }
        
        /// <summary>
        /// The ID of the store the order as a whole is being fulfilled by.
        /// </summary>
        public string StoreId { get; set; }
    }
}
