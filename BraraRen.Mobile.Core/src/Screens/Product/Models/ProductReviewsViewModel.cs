/*
 * Loads one page of reviews for a product and keeps the paging and sort state the view binds to.
 * Setting ProductSku or ReviewsPageSize triggers FetchReviews. FetchReviews sends the current
 * page, size, SKU and sort to the product service. On the main thread it then updates the page
 * text and whether the next and previous commands may act. The page commands move ReviewsPage by
 * one before refetching, and changing the sort starts again from the first page. The subscription
 * is added to the disposables passed in by the parent, so it ends when the parent disposes them.
 */
using ReactiveMarbles.Core;
using ReactiveMarbles.Mvvm;
using ReactiveUI;
using Serilog;
using Xamarin.Essentials;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Humanizer;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Product;
using ShoppingApi.Shared.DTO.Product;
using BraraRen.DTO.Product;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Product.Models
{
    public class ProductReviewsViewModel : RxObject
    {
        /// <summary>
        /// Number of reviews per request; changing it refetches the current page.
        /// </summary>
        int _reviewsPageSize = 3;
        public int ReviewsPageSize { get => _reviewsPageSize; set => this.RaiseAndSetIfChanged(ref _reviewsPageSize, value); }

        string _productSku;
        public string ProductSku { get => _productSku; set => this.RaiseAndSetIfChanged(ref _productSku, value); }

        List<ProductReviewDTO> _pageReviews;
        public List<ProductReviewDTO> PageReviews { get => _pageReviews; private set => this.RaiseAndSetIfChanged(ref _pageReviews, value); }

        bool _isFetchingReviews;
        public bool IsFetchingReviews { get => _isFetchingReviews; private set => this.RaiseAndSetIfChanged(ref _isFetchingReviews, value); }
        
        /// <summary>
        /// One-based page number; the offset arithmetic in FetchReviews treats page 1 as the first
        /// page.
        /// </summary>
        int _reviewsPage = 1;
        
        public int ReviewsPage { get => _reviewsPage; private set => this.RaiseAndSetIfChanged(ref _reviewsPage, value); }
        
        string _reviewsPageName;
        public string ReviewsPageName { get => _reviewsPageName; private set => this.RaiseAndSetIfChanged(ref _reviewsPageName, value); }
        
        bool _reviewsPageCanIncrement;
        public bool ReviewsPageCanIncrement { get => _reviewsPageCanIncrement; private set => this.RaiseAndSetIfChanged(ref _reviewsPageCanIncrement, value); }
        
        bool _reviewsPageCanDecrement;
        public bool ReviewsPageCanDecrement { get => _reviewsPageCanDecrement; private set => this.RaiseAndSetIfChanged(ref _reviewsPageCanDecrement, value); }
        
        /// <summary>
        /// Sort key and direction start as date ascending and are sent to the service verbatim;
        /// only ChangeReviewSort changes them.
        /// </summary>
        string _reviewsSortBy = "date";
        public string ReviewsSortBy { get => _reviewsSortBy; private set => this.RaiseAndSetIfChanged(ref _reviewsSortBy, value); }

        string _reviewsSortDirection = "asc";
        public string ReviewsSortDirection { get => _reviewsSortDirection; private set => this.RaiseAndSetIfChanged(ref _reviewsSortDirection, value); }

        string _reviewsSortByDisplay;
        public string ReviewsSortByDisplay { get => _reviewsSortByDisplay; private set => this.RaiseAndSetIfChanged(ref _reviewsSortByDisplay, value); }

        readonly ILogger _logger;
        readonly IMobileDialogService _dialogService;
        readonly IProductService _productService;

        public ProductReviewsViewModel(Lazy<ILogger> loggerFactory, IMobileDialogService dialogService, IProductService productService, CompositeDisposable parentDisposables)
        {
            _logger = loggerFactory.Value.ForContext(GetType());
            _dialogService = dialogService;
            _productService = productService;

            ChangeReviewSortCommand = ReactiveCommand.CreateFromTask(ChangeReviewSort);
            IncrementReviewsPageCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // The guard stops the command from moving past the last page, as computed by the
                // previous fetch.
                if (!ReviewsPageCanIncrement) return;
                ReviewsPage++;
                await FetchReviews();
            });
            
            DecrementReviewsPageCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                if (!ReviewsPageCanDecrement) return;
                ReviewsPage--;
                await FetchReviews();
            });

            ReviewsSortByDisplay = TitleForTuple(ReviewsSortBy, ReviewsSortDirection);
            
            // Fires once on subscription and again whenever either value changes; the fetch runs
            // detached and does nothing while the SKU is still null.
            this.WhenAnyValue(x => x.ProductSku, x => x.ReviewsPageSize, (x, y) => (x, y))
                .WhereNotNull()
                .Subscribe((_) => FetchReviews().FireAndForgetSafeAsync())
                .DisposeWith(parentDisposables);
        }

        private async Task FetchReviews(CancellationToken canceller = default)
        {
            try
            {
                // Returning here still runs the finally block, which clears IsFetchingReviews.
                if (ProductSku == null) return;
                IsFetchingReviews = true;
                var response = await _productService.GetProductReviewList(new GetProductReviewListRequestDTO
                {
                    Parameters = new GetProductReviewListRequestParameters
                    {
                        Page = ReviewsPage,
                        PageSize = ReviewsPageSize,
                        ProductSku = ProductSku,
                        SortBy = ReviewsSortBy,
                        SortDirection = ReviewsSortDirection
                    }
                }, canceller);
                // Bound properties are set on the main thread because the awaited service call may
                // resume on another thread.
                await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
                {
                    PageReviews = response.Results;
                    // Example: page 2, size 3, three results and a total of 7 give offset 3 and
                    // the text "4 - 6 of 7 reviews", and next is enabled since 6 < 7; page 3 then
                    // holds one review, end becomes 7 and next is disabled.
                    var offset = (ReviewsPage - 1) * ReviewsPageSize;
                    var start = offset + 1;
                    var end = PageReviews.Count + offset;
                    ReviewsPageName = $"{start} - {end} of {response.Meta.ResultsTotal} reviews";
                    ReviewsPageCanIncrement = end < response.Meta.ResultsTotal;
                    ReviewsPageCanDecrement = ReviewsPage > 1;
                });
            }
            catch (Exception ex)
            {
                // Failures, cancellation included, are only logged, so the previously shown page
                // and its text stay as they were.
                _logger.Error(ex, "Failed to fetch product reviews");
            }
            finally
            {
                IsFetchingReviews = false;
            }
        }

        async Task ChangeReviewSort(CancellationToken canceller)
        {
            var properties = new[] { "date", "rating" };
            var directions = new[] { "asc", "desc" };

            // Builds the four combinations date/asc, date/desc, rating/asc and rating/desc, in
            // that order, for the dialog.
            var allCombinations = properties
                .SelectMany(p => directions.Select(d => (p, d)))
                .ToList();

            var value = await _dialogService.Choose("Sort by", allCombinations, tuple => TitleForTuple(tuple.Item1, tuple.Item2));

            // A result with both items null leaves the sort and page untouched; otherwise the new
            // sort is applied from page 1 so the offset starts again.
            if (value.Item1 != null || value.Item2 != null)
            {
                ReviewsSortBy = value.Item1;
                ReviewsSortDirection = value.Item2;
                ReviewsSortByDisplay = TitleForTuple(value.Item1, value.Item2);
                ReviewsPage = 1;
                await FetchReviews(canceller);
            }
        }

        string TitleForTuple(string property, string direction)
        {
            // Known pairs get fixed labels; any other pair is title-cased by Humanizer, so
            // ("price", "asc") would read "Price - Asc".
            return (property, direction) switch
            {
                ("date", "asc") => "Oldest First",
                ("date", "desc") => "Newest First",
                ("rating", "asc") => "Rating - Low to High",
                ("rating", "desc") => "Rating - High to Low",
                _ => $"{property.Humanize(LetterCasing.Title)} - {direction.Humanize(LetterCasing.Title)}",
            };
        }

        /// <summary>
        /// Opens the sort dialog, applies the choice and refetches.
        /// </summary>
        public ReactiveCommand<Unit, Unit> ChangeReviewSortCommand { get; }

        public ReactiveCommand<Unit, Unit> IncrementReviewsPageCommand { get; }
        public ReactiveCommand<Unit, Unit> DecrementReviewsPageCommand { get; }
    }
}
