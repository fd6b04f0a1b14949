/*
 * Lets a StackLayout's items source, item template and template selector be read and set as
 * instance members or chained setters, while Xamarin.Forms BindableLayout creates the child views.
 * Properties and setters write the same attached values, so the last write wins.
 */
using System;
using System.Collections;
using Xamarin.Forms;
using System.Collections.Generic;

namespace BraraRen.Mobile.Core.Controls
{
    /// <summary>
    /// StackLayout exposing BindableLayout's attached properties as instance members, plus setters
    /// that return this so calls can be chained.
    /// </summary>
    public class BindableStackLayout : StackLayout
    {
        /// <summary>
        /// Reads and writes BindableLayout's attached property directly, so ItemsSourceProperty
        /// below and its change callback are not involved.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get => BindableLayout.GetItemsSource(this);
            set => BindableLayout.SetItemsSource(this, value);
        }

        public DataTemplate ItemsTemplate
        {
            get => BindableLayout.GetItemTemplate(this);
            set => BindableLayout.SetItemTemplate(this, value);
        }

        public DataTemplateSelector ItemsTemplateSelector
        {
            get => BindableLayout.GetItemTemplateSelector(this);
            set => BindableLayout.SetItemTemplateSelector(this, value);
        }

        /// <summary>
        /// Taking IEnumerable&lt;object&gt; means a sequence of value types such as int must first
        /// be boxed, for example with Cast&lt;object&gt;(), before it can be passed.
        /// </summary>
        public BindableStackLayout SetItemsSource(IEnumerable<object> items)
        {
            BindableLayout.SetItemsSource(this, items);
            return this;
        }

        public BindableStackLayout SetItemTemplate(Func<object> getDataTemplate)
        {
            // The factory is wrapped in a DataTemplate, so it runs once for each item view
            // created.
            BindableLayout.SetItemTemplate(this, new DataTemplate(getDataTemplate));
            return this;
        }

        public BindableStackLayout SetItemTemplateSelector(DataTemplateSelector selector)
        {
            BindableLayout.SetItemTemplateSelector(this, selector);
            return this;
        }

        /// <summary>
        /// Each change set through this property, such as by a binding, is forwarded to
        /// BindableLayout's attached items source, which the ItemsSource getter reads.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            "ItemsSource",
            typeof(IEnumerable),
            typeof(BindableStackLayout),
            null,
            propertyChanged: (bindable, oldValue, newValue) =>
                BindableLayout.SetItemsSource(bindable, (IEnumerable)newValue));
    }
}
