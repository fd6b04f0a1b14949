/*
 * Shows a bound collection as a vertical stack of templated views inside a scroll view, one child
 * per item. Setting ItemsSource rebuilds every child and, if the collection raises change
 * notifications, subscribes to them. Those notifications then patch single children by index
 * instead of rebuilding. Each child gets its item as binding context and, when a selection command
 * is set, a tap recognizer that passes that item to the command. After builds, additions and
 * height changes the control scrolls to the last child, and OnDataUpdate fires after rebuilds and
 * collection changes.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Controls
{
    public class BindableScrollableStackLayout : ScrollView
    {
        /// <summary>
        /// Invoked at the end of UpdateItems and of every CollectionChanged call, so a Reset
        /// notification raises it twice.
        /// </summary>
        public Action OnDataUpdate { get; set; }

        /// <summary>
        /// Child i of this layout stands for item i of ItemsSource, and the index-based edits in
        /// CollectionChanged depend on that.
        /// </summary>
        private StackLayout _stackLayout = new StackLayout();
        public BindableScrollableStackLayout()
        {
            Content = _stackLayout;
            _stackLayout.Spacing = 0;
        }

        public ICollection ItemsSource
        {
            get => (ICollection) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate) GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public ICommand SelectedItemCommand
        {
            get => (ICommand) GetValue(SelectedItemCommandProperty);
            set => SetValue(SelectedItemCommandProperty, value);
        }

        /// <summary>
        /// Only two property names are handled here: the selection command and Height.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == SelectedItemCommandProperty.PropertyName)
            {
                // Setting the command to null returns early, so taps already bound to the old
                // command stay in place.
                if (SelectedItemCommand is null)
                    return;

                // Unlike GetItemView, this path binds every child without consulting CanExecute.
                foreach (var item in _stackLayout.Children)
                {
                    if (item.GestureRecognizers.Any())
                        item.GestureRecognizers.Clear();

                    BindSelectedItemCommand(item);
                }
            }
            else if (propertyName == "Height")
            {
                // After a resize it waits 100 ms on the main thread, then jumps to the last child
                // without animation. The Any check keeps Last() from running on an empty layout.
                if (!_stackLayout.Children.Any())
                    return;

                Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Task.Delay(100);
                        await ScrollToBottom(false);
                    });
            }
        }

        /// <summary>
        /// Detaches from the old collection so it no longer edits these children, rebuilds, then
        /// attaches to the new one. A null new value leaves the current children in place.
        /// </summary>
        private static void ItemsChanged(BindableObject bindable, ICollection oldValue, ICollection newValue)
        {
            var control = (BindableScrollableStackLayout)bindable;

            if (oldValue != null && oldValue is INotifyCollectionChanged changed)
                changed.CollectionChanged -= control.CollectionChanged;

            if (newValue != null)
            {
                control.UpdateItems();

                if (control.ItemsSource is INotifyCollectionChanged incc)
                    incc.CollectionChanged += control.CollectionChanged;
            }
        }

        private void UpdateItems()
        {
            // ItemsSource must be non-null here because Count is read directly.
            if (ItemsSource.Count > 0)
                BuildItems();
            else
                _stackLayout.Children.Clear();

            OnDataUpdate?.Invoke();
        }

        /// <summary>
        /// Clears and rebuilds all children. Any exception while creating views, including the
        /// template-type check in GetItemView, is caught, leaving only the children added before
        /// it.
        /// </summary>
        public void BuildItems()
        {
            _stackLayout.Children.Clear();

            try
            {
                foreach (var item in ItemsSource)
                {
                    _stackLayout.Children.Add(GetItemView(item));
                }

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await ScrollToBottom(false);
                });
            }
            catch
            {
                // Do nothing
            }
        }
        /// <summary>
        /// The tap recognizer is attached only if CanExecute(item) is true when the view is
        /// created.
        /// </summary>
        private View GetItemView(object item)
        {
            var content = CreateItemContent(ItemTemplate, item);

            if (!(content is View) && !(content is ViewCell))
                throw new Exception("Templated control must be a View or a ViewCell (ItemTemplate)");

            // A ViewCell template is unwrapped to its inner View.
            var view = content as View ?? ((ViewCell)content).View;
            view.BindingContext = item;

            // Removes recognizers that came from the template so only the command tap remains.
            if (view.GestureRecognizers.Any())
                view.GestureRecognizers.Clear();

            if (SelectedItemCommand != null && SelectedItemCommand.CanExecute(item))
                BindSelectedItemCommand(view);

            return view;
        }

        private void BindSelectedItemCommand(View view)
        {
            // CommandParameter is captured at bind time and does not follow later BindingContext
            // changes.
            var tapRecognizer = new TapGestureRecognizer
            {
                Command = SelectedItemCommand,
                CommandParameter = view.BindingContext
            };
            view.GestureRecognizers.Add(tapRecognizer);
        }

        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int index;
            // Snapshot of the collection after the change, so the Move and Replace cases can read
            // items by index.
            var collection = ItemsSource.Cast<object>().ToList();
            object arrangement;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    index = e.NewStartingIndex;
                    foreach (var newItem in e.NewItems)
                    {
                        // Inserts run in order and share index, so two items added at 3
                        // land at 3 and 4.
                        _stackLayout.Children.Insert(index++, GetItemView(newItem));
                    }
                    // Waits 25 ms, then scrolls to the end with animation if any child exists.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Task.Delay(25);
                        if (_stackLayout.Children.Any())
                            await ScrollToBottom(true);
                    });
                    break;
                case NotifyCollectionChangedAction.Move:
                    // Moving an item from 1 to 3 removes child 1 and inserts a freshly built view
                    // for collection[3] at 3. The old view is not reused.
                    arrangement = collection[e.NewStartingIndex];
                    _stackLayout.Children.RemoveAt(e.OldStartingIndex);
                    _stackLayout.Children.Insert(e.NewStartingIndex, GetItemView(arrangement));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    _stackLayout.Children.RemoveAt(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    _stackLayout.Children.RemoveAt(e.OldStartingIndex);
                    // Replace drops the old view and builds a new one from the item now at
                    // NewStartingIndex.
                    _stackLayout.Children.Insert(e.NewStartingIndex, GetItemView(collection[e.NewStartingIndex]));
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset rebuilds every child from the current ItemsSource.
                    UpdateItems();
                    break;
            }

            OnDataUpdate?.Invoke();
        }

        private static object CreateItemContent(DataTemplate dataTemplate, object item)
        {
            // If DataTemplate is a DataTemplateSelector, let the DataTemplateSelector do the template selection
            if (dataTemplate is DataTemplateSelector selector)
            {
                var selectedTemplate = selector.SelectTemplate(item, null);
                // The selector is called with a null container. The binding context is set on the
                // chosen template before CreateContent, so the content is created with the item.
                selectedTemplate.SetValue(BindingContextProperty, item);
                return selectedTemplate.CreateContent();
            }

            dataTemplate.SetValue(BindingContextProperty, item);
            return dataTemplate.CreateContent();
        }

        private async Task ScrollToBottom(bool animate = true)
        {
            // Last() needs at least one child; the Height and Add paths check for that first.
            await ScrollToAsync(_stackLayout.Children.Last(), ScrollToPosition.End, animate);
        }

        /// <summary>
        /// The default is an empty List, so ItemsSource starts non-null and UpdateItems can read
        /// Count before anything is bound.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            "ItemsSource",
            typeof(ICollection),
            typeof(BindableStackLayout),
            new List<object>(),
            BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                ItemsChanged(bindable, (ICollection)oldValue, (ICollection)newValue);
            });
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            "ItemTemplate",
            typeof(DataTemplate),
            typeof(BindableStackLayout));

        /// <summary>
        /// Changes to this property are handled in OnPropertyChanged, not through a propertyChanged
        /// callback.
        /// </summary>
        public static readonly BindableProperty SelectedItemCommandProperty =
            BindableProperty.Create("SelectedItemCommand", typeof(ICommand),
                typeof(BindableStackLayout));
    }
}
