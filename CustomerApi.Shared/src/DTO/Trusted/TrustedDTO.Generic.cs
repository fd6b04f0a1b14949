/*
 * Generic record extending TrustedDTO with a request payload of type T; nullable checks are
 * disabled here.
 */
namespace CustomerApi.Shared.DTO.Trusted
{
    #nullable disable
    public record TrustedDTO<T> : TrustedDTO
    {
        public T Request { get; set; }
    }
    #nullable enable
}
