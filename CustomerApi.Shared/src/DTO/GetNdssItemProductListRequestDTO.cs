namespace CustomerApi.Shared.DTO
{
    /// <summary>
    /// As a record, two requests are equal when their CustomerId values match.
    /// </summary>
    public record GetNdssItemProductListRequestDTO
    {
        /// <summary>
        /// Id de usuario de la api publica ( modo "cliente final" )
        /// </summary>
        public string CustomerId { get; set; }
    }
}
