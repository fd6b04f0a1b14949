/*
 * A store as linked to a user, with a Primary flag, also usable wherever an IStoreStub is
 * expected.
 */
using BraraRen.DTO.Markers;

namespace BraraRen.DTO.Medication
{
    public class UserStoreDTO : IStoreStub
    {
        public string StoreId { get; set; }
        public bool Enabled { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public bool Primary { get; set; }

        /// <summary>
        /// Reachable only through IStoreStub, and simply returns Name.
        /// </summary>
        string IStoreStub.StoreName => Name;
    }
}
