/*
 * Builds the empty state for a dependant's group: a header bar stacked above a message saying the
 * dependant has no active scripts. The same list view model is passed to both child views, and the
 * header gets a 24-unit bar height plus 18 units of bottom padding to separate it from the
 * message.
 */
using System;
using System.Collections.Immutable;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using CustomerApi.Shared.DTO.Prescriptions;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI.XamForms;
using Refit;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Span = Xamarin.Forms.Span;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views
{
    public class ScriptListEmptyDependentGroupView : ContentView
    {
        private const int BarHeight = 24;
        private const int BottomPadding = 18;
        ScriptListViewModel ViewModel { get; set; }

        public ScriptListEmptyDependentGroupView(ScriptListViewModel viewModel)
        {
            ViewModel = viewModel;
            
            var container = new StackLayout
            {
                Children =
                {
                    new ScriptListHeaderView(
                        viewModel,
                        new ScriptListHeaderConfiguration(
                            "",
                            x => x.Name,
                            null
                        ),
                        BarHeight
                    ).Padding(new Thickness(0, 0, 0, BottomPadding)),
                    new ScriptListEmptyDependentView(viewModel)
                }
            };
            
            Content = container;
        }
    }
}
