/*
 * String values for the two purchase kinds: in store and online.
 */
namespace BraraRen.DTO.Order {
    public static class KnownPurchaseKind {
        public const string InStore = "in_store";
        public const string Online = "online";
    }
}
