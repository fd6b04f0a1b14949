/*
 * Holds the view type, view model type and optional argument factory that ContentViewItem uses to
 * resolve a content view.
 */
using System;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scene.Items.ContentView
{
    public class ContentViewItemConfig
    {
        public Type ContentViewType { get; set; }

        public Type ViewModelType { get; set; }

        public Func<object[]> GetArgs { get; set; }

        public ContentViewItemConfig() { }

        /// <summary>
        /// When getArgs is left null, ContentViewItem resolves the view without a view model.
        /// </summary>
        public ContentViewItemConfig(Type view, Type viewModel, Func<object[]> getArgs = null)
        {
            ContentViewType = view;
            ViewModelType = viewModel;
            GetArgs = getArgs;
        }
    }
}
