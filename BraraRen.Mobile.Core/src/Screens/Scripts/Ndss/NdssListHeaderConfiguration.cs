/*
 * Holds the header settings: a fixed title for the Self group, a title builder for other
 * customers, and an optional action.
 */
using System;
using BraraRen.DTO.Shared;
using BraraRen.Mobile.Core.Screens.Scripts.Models;

namespace BraraRen.Mobile.Core.Screens.Scripts.Ndss;

public record NdssListHeaderConfiguration(
    string SelfTitleTemplate,
    Func<CustomerStubDTO, string> DefaultTitleTemplate,
    ScriptListHeaderActionConfiguration? Action = null
);
