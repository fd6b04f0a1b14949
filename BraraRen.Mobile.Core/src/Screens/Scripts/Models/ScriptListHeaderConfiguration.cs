/*
 * Records that configure the script list header: a title template for the user's own scripts, a
 * title function for each subject, and an optional icon action that takes a customer.
 */
using System;
using System.Reactive;
using CustomerApi.Shared.DTO.Prescriptions;
using BraraRen.DTO.Shared;
using ReactiveUI;

namespace BraraRen.Mobile.Core.Screens.Scripts.Models;

public record ScriptListHeaderConfiguration(
    string SelfTitleTemplate,
    Func<PrescriptionSubject, string> DefaultTitleTemplate
    , ScriptListHeaderActionConfiguration Action = null);

public record ScriptListHeaderActionConfiguration (string Icon, ReactiveCommand<CustomerStubDTO, Unit> Command);
