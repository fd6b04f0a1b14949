/*
 * Request carrying the identifier of the store to make primary.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.User {
    public class SetPrimaryStoreRequestDTO {

        public string? StoreIdentifier { get; set; }

    }
}
