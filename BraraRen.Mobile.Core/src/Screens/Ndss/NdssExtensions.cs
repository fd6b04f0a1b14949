/*
 * Shows the NDSS number dialog for a customer, waits for the chosen outcome and returns it,
 * showing a toast for some outcomes. A configuration carrying the customer feeds the invoker's
 * view model factory, and that view model backs the displayed dialog.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BraraRen.DTO.Shared;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Ndss;

namespace BraraRen.Mobile.Core.Screens.Ndss
{
    public static class NdssExtensions
    {
        public static async Task<NdssDialogOutcome> ShowNdssNumberDialogAsync(this IInvokeNdssNumberDialog invoker,
            CustomerStubDTO customer,
            Action<NdssDialogConfiguration> configure = null)
        {
            var configuration = new NdssDialogConfiguration { Customer = customer };
            
            // The caller's callback runs after Customer is set, so it can replace it or set
            // ExistingNdssNumber, which later decides the toast.
            configure?.Invoke(configuration);

            var viewModel = invoker.ViewModelFactory(configuration);
            // Closed by back or a tap outside, the dialog set no result: that is a cancel.
            if (!await invoker.DialogService.DisplayCustom<NdssNumberDialogView>(viewModel))
                viewModel.SetCancelled();
            var result = await viewModel.Result;

            if (result != NdssDialogOutcome.Cancel)
            {
                // Continue with an existing number shows "NDSS number updated", and Remove shows
                // "NDSS number removed". Continue with a blank existing number, meaning a first
                // entry, shows nothing.
                var toast = result switch
                {
                    NdssDialogOutcome.Continue when !string.IsNullOrWhiteSpace(configuration.ExistingNdssNumber) =>
                        "NDSS number updated",
                    NdssDialogOutcome.Remove =>
                        "NDSS number removed",
                    _ => null
                };
                
                if (toast is { })
                {
                    toast.TryShowToast();
                }
            }

            return result;
        }

    }
}
