// Stand-in for the SyveRia.Data library: BraraRen.DTO's MeasurementDTO.cs imports its namespace and uses
// nothing from it, so the namespace only has to exist.
namespace SyveRia.Data
{
    internal static class Placeholder
    {
    }
}
