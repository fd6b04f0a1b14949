// Stand-in for Xamarin.CommunityToolkit.Markup (the C# fluent UI helpers of Xamarin.CommunityToolkit):
// written from what BraraRen's code calls. Each setter sets the bindable property it names on
// Xamarin.Forms and returns the same element; Bind/BindCommand create the Xamarin.Forms bindings they
// describe.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    public static class BindableObjectExtensions
    {
        const string bindingContextPath = Binding.SelfPath;

        public static TBindable Bind<TBindable>(
            this TBindable bindable,
            BindableProperty targetProperty,
            string path = bindingContextPath,
            BindingMode mode = BindingMode.Default,
            IValueConverter converter = null,
            object converterParameter = null,
            string stringFormat = null,
            object source = null,
            object targetNullValue = null,
            object fallbackValue = null) where TBindable : BindableObject
        {
            bindable.SetBinding(targetProperty, new Binding(path, mode, converter, converterParameter, stringFormat, source)
            {
                TargetNullValue = targetNullValue,
                FallbackValue = fallbackValue
            });
            return bindable;
        }

        public static TBindable Bind<TBindable, TSource, TDest>(
            this TBindable bindable,
            BindableProperty targetProperty,
            string path = bindingContextPath,
            BindingMode mode = BindingMode.Default,
            Func<TSource, TDest> convert = null,
            Func<TDest, TSource> convertBack = null,
            string stringFormat = null,
            object source = null,
            object targetNullValue = null,
            object fallbackValue = null) where TBindable : BindableObject
            => bindable.Bind(targetProperty, path, mode, new FuncConverter<TSource, TDest>(convert, convertBack),
                null, stringFormat, source, targetNullValue, fallbackValue);

        // A convert function passed under the name "converter".
        public static TBindable Bind<TBindable, TSource, TDest>(
            this TBindable bindable,
            BindableProperty targetProperty,
            string path,
            Func<TSource, TDest> converter) where TBindable : BindableObject
            => bindable.Bind(targetProperty, path, convert: converter);

        // Binds the element type's default property (Label.Text, Entry.Text, Switch.IsToggled, ...).
        public static TBindable Bind<TBindable>(
            this TBindable bindable,
            string path = bindingContextPath,
            BindingMode mode = BindingMode.Default,
            IValueConverter converter = null,
            object converterParameter = null,
            string stringFormat = null,
            object source = null,
            object targetNullValue = null,
            object fallbackValue = null) where TBindable : BindableObject
            => bindable.Bind(DefaultBindableProperties.GetFor(bindable), path, mode, converter, converterParameter,
                stringFormat, source, targetNullValue, fallbackValue);

        public static TBindable Bind<TBindable, TSource, TDest>(
            this TBindable bindable,
            string path = bindingContextPath,
            BindingMode mode = BindingMode.Default,
            Func<TSource, TDest> convert = null,
            Func<TDest, TSource> convertBack = null,
            string stringFormat = null,
            object source = null,
            object targetNullValue = null,
            object fallbackValue = null) where TBindable : BindableObject
            => bindable.Bind(DefaultBindableProperties.GetFor(bindable), path, mode, convert, convertBack,
                stringFormat, source, targetNullValue, fallbackValue);

        // Binds the element's Command to path and, when parameterPath is given, its CommandParameter.
        public static TBindable BindCommand<TBindable>(
            this TBindable bindable,
            string path = bindingContextPath,
            object source = null,
            string parameterPath = bindingContextPath,
            object parameterSource = null) where TBindable : BindableObject
        {
            (var commandProperty, var parameterProperty) = DefaultBindableProperties.GetForCommand(bindable);
            bindable.SetBinding(commandProperty, new Binding(path, source: source));
            if (parameterPath != null)
                bindable.SetBinding(parameterProperty, new Binding(parameterPath, source: parameterSource));
            return bindable;
        }

        [OverloadResolutionPriority(1)]
        public static TBindable Assign<TBindable, TVariable>(this TBindable bindable, out TVariable variable)
            where TBindable : BindableObject, TVariable
        {
            variable = bindable;
            return bindable;
        }

        // For `Assign(out var x)`, where no variable type can be inferred.
        public static TBindable Assign<TBindable>(this TBindable bindable, out TBindable variable)
            where TBindable : BindableObject
        {
            variable = bindable;
            return bindable;
        }

        public static TBindable Invoke<TBindable>(this TBindable bindable, Action<TBindable> action)
            where TBindable : BindableObject
        {
            action?.Invoke(bindable);
            return bindable;
        }
    }

    // The property that Bind without a target property and BindCommand bind, by element type.
    public static class DefaultBindableProperties
    {
        /// <summary>
        /// This table lists fewer types than the toolkit's, which also gives defaults to types such
        /// as Image, Slider and Picker; here those types reach the ArgumentException in Find. Find
        /// walks base types, so a subclass of Entry still binds Entry.TextProperty.
        /// </summary>
        static readonly Dictionary<Type, BindableProperty> properties = new Dictionary<Type, BindableProperty>
        {
            [typeof(Label)] = Label.TextProperty,
            [typeof(Span)] = Span.TextProperty,
            [typeof(Entry)] = Entry.TextProperty,
            [typeof(Editor)] = Editor.TextProperty,
            [typeof(Switch)] = Switch.IsToggledProperty,
            [typeof(CheckBox)] = CheckBox.IsCheckedProperty,
            [typeof(ItemsView)] = ItemsView.ItemsSourceProperty,
            [typeof(Button)] = Button.CommandProperty,
            [typeof(ImageButton)] = ImageButton.CommandProperty,
        };

        /// <summary>
        /// Only buttons and tap gestures are listed; BindCommand throws here on other types that
        /// have a command in the toolkit, such as SearchBar or RefreshView.
        /// </summary>
        static readonly Dictionary<Type, (BindableProperty, BindableProperty)> commandProperties =
            new Dictionary<Type, (BindableProperty, BindableProperty)>
            {
                [typeof(Button)] = (Button.CommandProperty, Button.CommandParameterProperty),
                [typeof(ImageButton)] = (ImageButton.CommandProperty, ImageButton.CommandParameterProperty),
                [typeof(TapGestureRecognizer)] = (TapGestureRecognizer.CommandProperty, TapGestureRecognizer.CommandParameterProperty),
            };

        public static BindableProperty GetFor(BindableObject bindable) => Find(properties, bindable);

        public static (BindableProperty commandProperty, BindableProperty parameterProperty) GetForCommand(BindableObject bindable)
            => Find(commandProperties, bindable);

        static T Find<T>(Dictionary<Type, T> table, BindableObject bindable)
        {
            for (var type = bindable.GetType(); type != null; type = type.BaseType)
                if (table.TryGetValue(type, out var property))
                    return property;
            throw new ArgumentException($"No default bindable property is registered for {bindable.GetType()}; name the target property.");
        }
    }
}
