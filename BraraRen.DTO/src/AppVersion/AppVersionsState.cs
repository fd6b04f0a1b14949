/*
 * Maps string keys to platform states in a public field, starting empty.
 */
using System.Collections.Generic;

namespace BraraRen.DTO.AppVersion
{
    public record AppVersionsState
    {
        public Dictionary<string, AppPlatformVersionState> States = new Dictionary<string, AppPlatformVersionState>();
    }
}
