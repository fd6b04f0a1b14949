/*
 * Dashboard response record that extends the shared dashboard response with an app version status
 * summary.
 */
using System;
using CustomerApi.Shared.Dashboard;
using BraraRen.DTO.AppVersion;

namespace BraraRen.DTO.Dashboard
{
    public record GetAppDashboardResponse : GetDashboardResponse
    {
        public AppVersionStatusSummaryDTO Version { get; set; }
    }
}
