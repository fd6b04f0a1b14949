/*
 * Base record holding an external identifier, with nullable annotations disabled for that
 * property.
 */
namespace CustomerApi.Shared.DTO.Trusted
{
    #nullable disable
    public record TrustedDTO
    {
        public string ExternalIdentifier { get; set; }
    }
    #nullable enable
}
