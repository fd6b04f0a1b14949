/*
 * Response echoing a store identifier with a success flag and an optional error.
 */
using System.Text.Json.Serialization;
using BraraRen.DTO.Base;

namespace BraraRen.DTO.User {
    public class SetPrimaryStoreResponseDTO {

        public string? StoreIdentifier { get; set; }

        public bool Success { get; set; }

        public ErrorDTO? Error { get; set; }

    }
}
