/*
 * Shows every prescription chain of one script group as a list of wrappers and rebuilds that list
 * whenever one of them reports a change. InitializeAsync takes the group from the "Script"
 * navigation parameter and then builds AllScripts, giving each wrapper its chain's current
 * prescription, the group's packed flag and a change callback. When a callback fires,
 * OnScriptChanged fetches the customer's prescriptions again and looks up the group with the same
 * id. If it finds one, it replaces ScriptGroup and rebuilds the wrappers; if not, it navigates
 * back to the root page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraraRen.DTO.Prescription;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Services.ScriptGroups;
using Prism.Navigation;

using Serilog;

namespace BraraRen.Mobile.Core.Screens.Scripts.ScriptGroupDetail
{
    /// <inheritdoc />
    /// <summary>
    /// ScriptGroupAdditionalScriptsViewModel - Details of All script's in a particular ScriptGroup,
    /// with possible additional actions. 
    /// </summary>
    public class ScriptGroupAdditionalScriptsViewModel : ViewModelBase
    {
        /// <summary>
        /// Held as Lazy, so the service is only resolved when ScriptListService is first read.
        /// </summary>
        private readonly Lazy<IScriptListService>
            _scriptGroupServiceFactory;

        private readonly Lazy<Func<AppPrescriptionGroupDTO, ScriptGroupViewModel>>
            _scriptGroupViewModelFactory;

        private readonly Lazy<Func<INavigationService, PrescriptionWrapper>>
            _prescriptionWrapperFactory;

        public IScriptListService ScriptListService => _scriptGroupServiceFactory.Value;

        private ScriptGroupViewModel _scriptGroup;

        public ScriptGroupViewModel ScriptGroup
        {
            get => _scriptGroup;
            set => RaiseAndSetIfChanged(ref _scriptGroup, value);
        }

        private List<PrescriptionWrapper> _allScripts = new List<PrescriptionWrapper>();

        public List<PrescriptionWrapper> AllScripts
        {
            get => _allScripts;
            set => RaiseAndSetIfChanged(ref _allScripts, value);
        }

        public ScriptGroupAdditionalScriptsViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<Func<AppPrescriptionGroupDTO, ScriptGroupViewModel>> scriptGroupViewModelFactory,
            Lazy<Func<INavigationService, PrescriptionWrapper>> prescriptionWrapperFactory,
            Lazy<IScriptListService> scriptGroupServiceFactory)
            : base(loggerFactory, navigationServiceFactory)
        {
            _scriptGroupViewModelFactory = scriptGroupViewModelFactory;
            _prescriptionWrapperFactory = prescriptionWrapperFactory;
            _scriptGroupServiceFactory = scriptGroupServiceFactory;
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // SetAllScripts reads ScriptGroup, so this assignment has to come before it.
            ScriptGroup = parameters.GetValue<ScriptGroupViewModel>("Script");

            SetAllScripts();
        }

        private void SetAllScripts()
        {
            // A new list is built and assigned through the setter on every call, so bindings get a
            // change notification and old wrappers are dropped rather than updated.
            AllScripts = ScriptGroup.ScriptGroup.Chains.Select(x =>
            {
                var scriptWrapper = _prescriptionWrapperFactory.Value(NavigationService);
                scriptWrapper.Prescription = x.Current;
                // The refresh is started without being awaited, so the wrapper's callback returns
                // before the new data has been fetched.
                scriptWrapper.OnScriptChanged = () => OnScriptChanged().FireAndForgetSafeAsync();
                scriptWrapper.IsPacked = ScriptGroup.IsPacked;
                return scriptWrapper;
            }).ToList();
        }

        public async Task OnScriptChanged()
        {
            var prescription = (await ScriptListService.FetchCustomerPrescriptions(
                    new GetCustomerPrescriptionsRequestDTO(), CancellationToken.None))
                .Patients.SelectMany(x =>
                {
                    // Archive groups are matched only against archived prescriptions, and other
                    // groups only against active ones.
                    return ScriptGroup.IsArchiveGroup ? x.ArchivedPrescriptions : x.Prescriptions;
                }).FirstOrDefault(x => x.PrescriptionGroupId == ScriptGroup.ScriptGroup.PrescriptionGroupId);

            // No group with the same id was found in the searched collection, so the page has no
            // group left to show.
            if (prescription == null)
            {
                await NavigationService.GoBackToRootAsync();
                return;
            }

            // A fresh view model is built from the fetched DTO before the wrappers are rebuilt
            // from its chains.
            ScriptGroup = _scriptGroupViewModelFactory.Value(prescription);
            SetAllScripts();
        }
    }
}
