namespace BraraRen.DTO.Order
{
    /// <remarks>
    /// NOTE!  DTOs within this project are shared with Salesforce and therefore changes are discouraged.  If changed, 
    /// breaking changes will need to be coordinated efforts between CXD, PC, and SFDC teams.
    /// </remarks>
    public record UpdateOrderAvailabilityRequestDTO
{
    /// <summary>
    /// Neither ID is checked here; both stay null unless the caller sets them.
    /// </summary>
    public string OrderId { get; set; }
    
    public string StoreId { get; set; }
}
}
