/*
 * Plain store details: id, enabled flag, name and contact fields, with no behaviour.
 */
namespace BraraRen.DTO.Medication
{
    public class StoreDTO
    {
        public string StoreId { get; set; }
        public bool Enabled { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
    }
}
