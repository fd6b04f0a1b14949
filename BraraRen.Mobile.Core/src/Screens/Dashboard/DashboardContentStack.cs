/*
 * Rebuilds the dashboard grid from a server response by matching incoming sections to existing
 * section handlers on their identifiers, then refreshing matched handlers, creating handlers for
 * new sections and dropping stale ones. Handlers are views held both in SectionHandlers and in the
 * grid's Children, and all of them share one DashboardStackContext. After the diff, the grid is
 * cleared and laid out again: row 0 holds the app update header and each handler follows in the
 * order the response gives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using BraraRen.DTO.Dashboard;
using Prism.Navigation;
using CustomerApi.Shared.Dashboard;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Style;
using BraraRen.Mobile.Core.Container.Markers;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;
using ElementExtensions = Xamarin.CommunityToolkit.Markup.ElementExtensions;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    public class DashboardContentStack : Grid, IRegisterAsSelf
    {
        private readonly INavigationService _navigationService;
        public DashboardAppUpdateHeaderView AppUpdateHeaderView;
        private readonly Func<DashboardStackContext, ProductSuggestionContentHandler> _productSuggestionHandlerFactory;
        public List<DashboardSectionHandler> SectionHandlers { get; set; } = new List<DashboardSectionHandler>();
        /// <summary>
        /// Shared with every handler created here, so handlers of one stack all see the same
        /// context object.
        /// </summary>
        public DashboardStackContext Context = new DashboardStackContext();

        public DashboardContentStack(INavigationService navigationService,
            Func<DashboardStackContext, ProductSuggestionContentHandler> productSuggestionHandlerFactory,
            Func<DashboardAppUpdateHeaderView> appUpdateHeaderViewFactory)
        {
            // Padding is reset here, but the Paddings call below runs later and wins, leaving only
            // 10 at the bottom.
            Padding = new Thickness(0);
            RowSpacing = 0;
            BackgroundColor = Styles.Instance.AppColours.BackgroundColour;

            _navigationService = navigationService;
            _productSuggestionHandlerFactory = productSuggestionHandlerFactory;

            AppUpdateHeaderView = appUpdateHeaderViewFactory();

            this.Paddings(0,0,0,10);
        }
        public async Task MergeContent(GetAppDashboardResponse data)
        {
            var sw = Stopwatch.StartNew();

            var sections = data.Sections;

            // Perform intelligent sequential diffing
            var diff = SectionHandlers.Diff(sections,
                current => current.SectionIdentifier ?? Guid.NewGuid().ToString(),
                next => next.SectionIdentifier ?? Guid.NewGuid().ToString());

            // Each step awaits every handler's OnSectionData one after another, so a slow handler
            // delays the rest.
            await Update(diff.Updated);
            await Add(diff.Added);
            await Remove(diff.Removed);

            // Reorder the sections accordingly
            var sectionIdentifiers = sections.Select(x => x.SectionIdentifier).ToList();
            // Sorting by position in the response puts handlers back in server order, e.g.
            // sections [A,B,C] with handlers [C,A,B] gives indices 2,0,1 and so A,B,C; an
            // identifier not found gives -1 and sorts first.
            var sectionHandlers = SectionHandlers.OrderBy(x => sectionIdentifiers.IndexOf(x.SectionIdentifier)).ToList();

            // Create rows
            Children.Clear();
            RowDefinitions.Clear();
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }); // App update header row
            foreach (var sectionHandler in sectionHandlers)
            {
                RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            // The header gets no row set, so it stays in the default row 0.
            Children.Add(AppUpdateHeaderView);
            foreach (var sectionHandler in sectionHandlers)
            {
                // The index is offset by one because row 0 belongs to the header.
                Children.Add(sectionHandler.Row(sectionHandlers.IndexOf(sectionHandler) + 1));
            }

            AppUpdateHeaderView.SetAppUpdate(data.Version);

            this.InvalidateLayout();
        }

        async Task Remove(List<DashboardSectionHandler> removed)
        {
            foreach (var removedItem in removed)
            {
                // The handler is a view, so it must leave both the list and the grid.
                SectionHandlers.Remove(removedItem);
                Children.Remove(removedItem);
            }
        }

        async Task Add(List<DashboardSection> added)
        {
            foreach (var addedItem in added)
            {
                // Handle section depending on type
                var sectionHandler = HandlerForSection(addedItem);
                // Kinds with no handler never enter SectionHandlers, so they count as added again
                // on the next merge.
                if (sectionHandler == null)
                    continue; // "Safe" case where we want to ignore unsupported kinds for now

                SectionHandlers.Add(sectionHandler);
                Children.Add(sectionHandler);

                // Trigger handler
                await sectionHandler.OnSectionData(addedItem);
            }
        }

        /// <summary>
        /// Maps a section kind string to a new handler; unknown kinds return null, which Add skips.
        /// </summary>
        DashboardSectionHandler HandlerForSection(DashboardSection add)
        {
            if (add.SectionKind == "marketing_content")
            {
                return new MarketingContentHandler(Context);
            }
            if (add.SectionKind == "product_suggestion")
            {
                // Only this kind is built through the injected factory rather than constructed
                // here.
                return _productSuggestionHandlerFactory(Context);
            }
            if (add.SectionKind == "medication_action_summary")
            {
                return new MedicationActionsSectionHandler(Context);
            }
            if (add.SectionKind == "order_summary")
            {
                return new OrderActionsSectionHandler(Context);
            }
            if (add.SectionKind == "booking_summary")
            {
                return new BookingActionsSectionHandler(_navigationService, Context);
            }
            if (add.SectionKind == "asl_summary")
            {
                return new AslActivationActionsSectionHandler(_navigationService, Context);
            }

            switch (add.SectionKind)
            {
                case "active_instances_summary":
                case "active_invitations_summary":
                    // Both kinds share one handler type.
                    return new HealthProgramsSectionHandler(_navigationService, Context);
                default:
                    return null;
            }
        }

        async Task Update(List<(DashboardSectionHandler section, DashboardSection element)> updated)
        {
            foreach (var updatedItem in updated)
            {
                var section = updatedItem.section;
                var data = updatedItem.element;

                // Matched handlers are reused and only given the new section data.
                await section.OnSectionData(data);
            }
        }
    }
}
