/*
 * Carries details of a launch; here that is a single settable override path.
 */
using BraraRen.DTO.AppVersion;

namespace BraraRen.Mobile.Core.Services.Core.LaunchRouting.Models
{
    public class LaunchContext
    {
        public string OverridePath { get; set; }
    }
}
