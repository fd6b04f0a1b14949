/*
 * Holds the state of the order note page and returns it to the page that opened it.
 * InitializeAsync reads the "Notes" and "CallToDiscussOrder" navigation parameters. Both commands
 * then close the modal with GoBackAsync, sending results back under those same two keys. AddNote
 * sends the current values. ClearNote sends null and false.
 */
using System;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Prism.Navigation;
using ReactiveUI;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    using Abstractions.ViewModel;

    public class AddOrderNoteViewModel : ViewModelBase
    {
        private string _notes;

        public string Notes
        {
            get => _notes;
            set => RaiseAndSetIfChanged(ref _notes, value);
        }
        
        private bool _callToDiscussOrder;

        public bool CallToDiscussOrder
        {
            get => _callToDiscussOrder;
            set => RaiseAndSetIfChanged(ref _callToDiscussOrder, value);
        }

        /// <summary>
        /// Set only in InitializeAsync from the note the page opened with. Typing or deleting text
        /// later does not change it, so the button label and Clear button reflect the incoming
        /// note.
        /// </summary>
        private bool _canClearNote;

        public bool CanClearNote
        {
            get => _canClearNote;
            set => RaiseAndSetIfChanged(ref _canClearNote, value);
        }
        
        public ReactiveCommand<Unit, Unit> AddNoteCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ClearNoteCommand { get; set; }

        public AddOrderNoteViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory) : base(loggerFactory, navigationServiceFactory)
        {
            AddNoteCommand = CreateCommand(AddNote);
            ClearNoteCommand = CreateCommand(ClearNote);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            Notes = parameters.GetValue<string>("Notes");
            CallToDiscussOrder = parameters.GetValue<bool>("CallToDiscussOrder");
            // A note that is null, empty or only whitespace, such as "   ", gives false. The page
            // then shows "Add note" and hides "Clear Note".
            CanClearNote = !string.IsNullOrWhiteSpace(Notes);
        }

        /// <summary>
        /// Returns the same two keys as AddNote, so the caller reads one result shape. A null note
        /// with false tells it to drop both values.
        /// </summary>
        private Task ClearNote(CancellationToken ct)
            => NavigationService.GoBackAsync(new NavigationParameters {{ "Notes", null }, {"CallToDiscussOrder", false} }, useModalNavigation: true);
        
        private Task AddNote(CancellationToken ct)
            => NavigationService.GoBackAsync(new NavigationParameters {{ "Notes", Notes }, {"CallToDiscussOrder", CallToDiscussOrder} }, useModalNavigation: true);

    }
}
