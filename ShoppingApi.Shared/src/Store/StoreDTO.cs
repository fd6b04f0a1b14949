/*
 * Holds a store's enabled flag, email, name and phone, with no JsonPropertyName overrides on any
 * property.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Store
{
    public class StoreDTO
    {
        public bool Enabled { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
    }
}
