/*
 * Holds one suggestion group's kind, display name, style preferences and products as plain
 * properties that raise no change notifications of their own.
 */
using System.Collections.Generic;
using BraraRen.Mobile.Core.Screens.Product.Models;
using ReactiveUI;

namespace BraraRen.Mobile.Core.Screens.Product.SearchCarousel.Suggestions
{
    public class ProductSuggestionGroupViewModel : ReactiveObject
    {
        public string SuggestionKind { get; set; }
        public string SuggestionName { get; set; } 
        public string PreferredProductStyle { get; set; } 
        public string PreferredResultsStyle { get; set; } 
        public List<StoreProductSummaryViewModel> Products { get; set; } 

    }
}
