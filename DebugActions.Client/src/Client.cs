/*
 * Gathers debug actions for a context, merges them with remote actions fetched through the API,
 * lets a subclass pick one, runs it and reports the result. InvokeDebugActions drives the flow in
 * a fixed order: local collection, a remote request keyed by the collected identifiers, choice,
 * execution, then display. Subclasses supply the platform-specific steps through the abstract
 * members. A failed remote fetch is logged and flagged to the chooser instead of ending the call.
 */
using System;
using DebugActions.ApiClient;
using DebugActions.DTO.Debug;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DebugActions.Client
{

    public interface IDebugActionService
    {
        Task InvokeDebugActions(object context);

        /// <summary>
        /// Whether the user is making the debug gesture, which opens the debug actions in place of
        /// a screen's normal menu.
        /// </summary>
        Task<bool> IsDebugActionGestureTriggered();
    }

    public abstract class DebugActionService : IDebugActionService
    {
        private readonly IDebugActionsApi _debugApi;

        /// <summary>
        /// The identifiers become the remote request, while the full object and identifier pairs
        /// are later handed to HandleContinueWiths.
        /// </summary>
        protected abstract Task<(HashSet<(object Object, string Identifier)> Contexts, List<LocalDebugActionDTO> Actions)> CollectLocalActions(object input);
        protected abstract Task<LocalDebugActionDTO> ChooseAction(List<LocalDebugActionDTO> options, bool missingRemoteActions);
        protected abstract Task HandleContinueWiths(DebugActionOutcomeDTO outcome, HashSet<(object, string)> contexts);
        protected abstract Task DisplayActionOutcome(LocalDebugActionDTO action, object outcome);
        protected abstract Task DisplayAlert(string title, string message);
        protected abstract void LogError(Exception ex, string message);

        protected DebugActionService(IDebugActionsApi debugApi)
        {
            this._debugApi = debugApi;
        }

        /// <summary>
        /// No gesture is recognised here; a platform that has one overrides this.
        /// </summary>
        public virtual Task<bool> IsDebugActionGestureTriggered() => Task.FromResult(false);



        public virtual async Task InvokeDebugActions(object context)
        {
            (HashSet<(object Object, string Identifier)> contexts, List<LocalDebugActionDTO> allActions) = await CollectLocalActions(context);

            var failedToRetrieveRemoteActions = false;
            try
            {
                // Only the identifiers are sent, and building a set drops duplicates.
                var debugActionsResponse = await _debugApi.GetDebugActions(new GetDebugActionsRequestDTO { Contexts = contexts.Select(x => x.Identifier).ToHashSet() });

                // Each remote action is wrapped so its Perform calls back into the API with the
                // same action and provider identifiers and empty parameters.
                var localActions = debugActionsResponse.Actions.Select(x => new LocalDebugActionDTO(x) with
                {
                    Perform = async () => await _debugApi.InvokeDebugAction(new InvokeDebugActionRequestDTO
                    {
                        ActionIdentifier = x.ActionIdentifier,
                        ProviderIdentifier = x.ProviderIdentifier,
                        Parameters = new()
                    })
                });

                // Remote actions are appended after the local ones in the list returned by
                // CollectLocalActions.
                allActions.AddRange(localActions);
            }
            catch (Exception ex)
            {
                LogError(ex, "Failed to retrieve debug actions for contexts " + string.Join(",", contexts));
                failedToRetrieveRemoteActions = true;
            }

            // This catches both having no local actions and a remote fetch that failed or returned
            // nothing.
            if (!allActions.Any())
            {
                await DisplayAlert("Nope", "No debug actions in hierarchy");
                return;
            }

            // A null choice skips everything below, so nothing runs and nothing is shown.
            LocalDebugActionDTO? choice = await ChooseAction(allActions, failedToRetrieveRemoteActions);

            if (choice is LocalDebugActionDTO c)
            {
                try
                {
                    object ret = await c.Perform();

                    // Only API responses are checked here; any other return value goes straight to
                    // display.
                    if (ret is InvokeDebugActionResponseDTO response)
                    {
                        var outcome = response.Outcome;
                        // Throwing sends a failed outcome into the catch below, so it is logged
                        // and alerted rather than displayed.
                        if (!outcome.Success)
                            throw new Exception(outcome.Message);

                        if (outcome.ContinueWith.Any())
                            await HandleContinueWiths(outcome, contexts);
                    }

                    await DisplayActionOutcome(c, ret);
                }
                catch (Exception ex)
                {
                    // Errors thrown by Perform, by the outcome check and by HandleContinueWiths
                    // all end here.
                    LogError(ex, "Failed to invoke debug action " + c.ActionIdentifier);
                    await DisplayAlert("Error", ex.ToString());
                }
            }

        }


    }

}
