/*
 * Builds a dashboard section as a vertical stack: a header row with the title and a View All link,
 * then cards of type T, then footer views kept at the bottom. Each OnSectionData call sets aside
 * the first blank-slate element and diffs the rest against the existing cards by identifier,
 * creating, removing or refreshing cards in place. It then caps how many cards are visible and
 * shows the empty-state view only when no other elements arrived.
 */
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using CustomerApi.Shared.Dashboard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DynamicData;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    public abstract class ListOfActionsSectionHandler<T> : DashboardSectionHandler<StackLayout> where T : DashboardActionCardView, new()
    {
        public abstract string SectionHeaderTitle { get; }
        public virtual int MaxToShowAtOnce { get { return 3; } }

        public bool ViewAll { get; set; }

        public Label HeaderView { get; set; } = new Label();
        public Label ViewAllView { get; set; } = new Label();

        public List<DashboardActionCardView> DynamicCards = new List<DashboardActionCardView>();
        public List<View> FooterViews { get; set; } = new List<View>();

        public ContentView NoActionsView { get; set; }
        public BlankSlateElement BlankSlateCard { get; set; }

        public ListOfActionsSectionHandler(DashboardStackContext context) : base(context)
        {
            Content = new StackLayout { Spacing = 10 }
                .Padding(20, 10)
                .Fill();

            // SectionHeaderTitle here and GetNoActionsView below are virtual calls made during
            // base construction. Overrides therefore run before the subclass constructor body and
            // must not depend on its fields.
            HeaderView = FormHelpers.DashboardSectionHeader(SectionHeaderTitle)
                .Margin(0);

            ViewAllView = FormHelpers.FooterLabel("View All")
                .WithNativeTouchEffect(OnViewAll);

            // The value added here is still null. The entry only makes FooterViews.Count include
            // NoActionsView, the last child, so new cards land above it.
            FooterViews.Add(NoActionsView); //head up - NoActionsView is defiened below.

            NoActionsView = new ContentView { Content = GetNoActionsView() };

            Content.Children.AddRange(
                new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        HeaderView.LeftExpand(),
                        ViewAllView
                    },
                },
                NoActionsView
            );
        }

        public override async Task OnSectionData(DashboardSection section)
        {
            await base.OnSectionData(section);

            BlankSlateCard = section.Content.OfType<BlankSlateElement>().FirstOrDefault();

            var headers = section.Content
                .Where(x => !(x is BlankSlateElement))
                .ToList();

            // A null identifier is replaced by a fresh GUID, so it never equals any other key and
            // that element is not matched to an existing card.
            DynamicCards
                .Diff(headers, x => x.CurrentElementIdentifier ?? Guid.NewGuid().ToString(), x => x.ElementIdentifier ?? Guid.NewGuid().ToString())
                .Apply(
                    DynamicCards,
                    (xs, x) =>
                        {
                            //rely on FooterViews being added AFTER Dynamic cards are inserted, otherwise this breaks
                            var card = new T();
                            card.SetData(x);

                            //insert BEFORE the footer views. Simpler than maintaining two dictionaries.
                            var insertAt = Content.Children.Count - FooterViews.Count;
                            Content.Children.Insert(insertAt, card);

                            DynamicCards.Add(card);
                        },
                    (xs, x) =>
                        {
                            Content.Children.Remove(x);

                            DynamicCards.Remove(x);
                        },
                    (_, card, data) =>
                    {
                        // A matched card is reused and only given the new element data, so it
                        // keeps its place in the stack.
                        card.SetData(data);
                    }
                );

            // Runs after the diff because added or removed cards shift which ones fall past the
            // cap.
            SetDynamicCardVisibility();

            if (!headers.Any())
            {
                // Rebuilt on each empty refresh so a changed or missing blank-slate element takes
                // effect.
                NoActionsView.Content = GetNoActionsView();
                NoActionsView.IsVisible = !headers.Any();
            }
            else
            {
                NoActionsView.Content = null;
                NoActionsView.IsVisible = false;
            }

            InvalidateLayout();
        }

        /// <summary>
        /// Example: with a cap of 3, five cards and ViewAll false, the positions 1 to 5 are
        /// compared with 3, so cards four and five hide and the link shows. With ViewAll true,
        /// every card shows and the link hides too.
        /// </summary>
        void SetDynamicCardVisibility()
        {
            int count = 0;
            foreach (var card in DynamicCards)
            {
                if ((count++ + 1 > MaxToShowAtOnce) && !ViewAll)
                {
                    card.IsVisible = false;
                }
                else
                {                 
                    card.IsVisible = true;
                }
            }

            ViewAllView.IsVisible = DynamicCards.Any(x => !x.IsVisible);
        }

        protected virtual View GetNoActionsView()
        {
            // With no blank-slate element, an empty BoxView fills the slot. This is also the
            // initial content, because the constructor runs before any data arrives.
            if (BlankSlateCard != null)
            {
                // Missing colours fall back to a white background and black text, and the icon is
                // hidden when no icon URL is given.
                return new Frame
                {
                    CornerRadius = 10,
                    Padding = 15,
                    BackgroundColor = BlankSlateCard.ElementBackgroundColor == null ? Color.White : Color.FromHex(BlankSlateCard.ElementBackgroundColor),
                    Content = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 8,
                        Children =
                            {
                                new CachedImage { IsVisible = BlankSlateCard.ElementIconUrl != null,
                                    Source = BlankSlateCard.ElementIconUrl }
                                .Size(20)
                                .Top(),

                                new Label { FormattedText = new FormattedString
                                {
                                    Spans =
                                    {
                                        new Span { Text = BlankSlateCard.ElementTitle, FontFamily = "Semibold", FontSize = 14,
                                            TextColor = BlankSlateCard.ElementForegroundColor == null ? Color.Black : Color.FromHex(BlankSlateCard.ElementForegroundColor) },

                                        new Span { Text = "\r\n\r\n", FontSize = 4 },

                                        new Span { Text = BlankSlateCard.Content, FontFamily = "Regular", FontSize = 14,
                                            TextColor = BlankSlateCard.ElementForegroundColor == null ? Color.Black : Color.FromHex(BlankSlateCard.ElementForegroundColor) }
                                    }
                                } }
                            }
                    }
                };
            }

            return new BoxView();
        }

        protected virtual void OnViewAll()
        {
            // Flips between the capped and the full list and reapplies visibility at once, without
            // waiting for new data.
            ViewAll = !ViewAll;
            SetDynamicCardVisibility();
        }
    }
}
