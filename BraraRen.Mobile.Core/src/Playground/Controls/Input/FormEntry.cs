using System;
using BraraRen.Mobile.Core.Controls;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Playground.Controls.Input
{
    /// <summary>
    /// A labelled form field: a title row (optional icon, title, right-hand content), the entry with
    /// optional content to its right, and a validation message under it that shows while
    /// ValidationMessage is set. Text follows the entry both ways; DoValidate, when set, turns each
    /// text into the validation message (null: valid).
    /// </summary>
    public class FormEntry : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(FormEntry), null, BindingMode.TwoWay,
            propertyChanged: (bindable, _, newValue) => ((FormEntry)bindable).Entry.Text = (string)newValue);

        private readonly Label _titleIconLabel;
        private Func<string, string> _doValidate;

        public FormEntry(bool hasRightLabelContent) : this(null, null, hasRightLabelContent)
        {
        }

        /// <param name="label">The title over the entry.</param>
        /// <param name="placeholder">The entry's placeholder.</param>
        /// <param name="hasRightLabelContent">Shows RightLabelContentView at the end of the title row.</param>
        public FormEntry(string label, string placeholder = null, bool hasRightLabelContent = false)
        {
            TitleLabel = new Label { Text = label, FontSize = 14, IsVisible = !string.IsNullOrEmpty(label) };
            // Callers may set TitleLabel.Text directly: the title shows whenever it has text.
            TitleLabel.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == Label.TextProperty.PropertyName) TitleLabel.IsVisible = !string.IsNullOrEmpty(TitleLabel.Text);
            };
            _titleIconLabel = new Label { FontFamily = BraraRen.Mobile.Core.Style.Fonts.FontAwesomeSolid, FontSize = 14, IsVisible = false, VerticalOptions = LayoutOptions.Center };
            RightLabelContentView = new ContentView { IsVisible = hasRightLabelContent, HorizontalOptions = LayoutOptions.EndAndExpand };
            Entry = new StandardEntry { Placeholder = placeholder, HorizontalOptions = LayoutOptions.FillAndExpand };
            RightEntryContentView = new ContentView { IsVisible = false, VerticalOptions = LayoutOptions.Center };
            ValidationView = new HighlightView { IsVisible = false };

            Entry.TextChanged += (_, args) =>
            {
                Text = args.NewTextValue;
                Validate();
            };

            Content = new StackLayout
            {
                Spacing = 6,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 6,
                        Children = { _titleIconLabel, TitleLabel, RightLabelContentView }
                    },
                    (OuterFrame = new Frame
                    {
                        HasShadow = false,
                        Padding = 0,
                        BackgroundColor = Color.Transparent,
                        Content = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 0,
                            Children = { Entry, RightEntryContentView }
                        }
                    }),
                    ValidationView
                }
            };
        }

        public StandardEntry Entry { get; }
        public Label TitleLabel { get; }
        public ContentView RightLabelContentView { get; }
        public ContentView RightEntryContentView { get; }
        public HighlightView ValidationView { get; }

        /// <summary>
        /// The box around the entry and its right-hand content.
        /// </summary>
        public Frame OuterFrame { get; private set; }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Title
        {
            get => TitleLabel.Text;
            set
            {
                TitleLabel.Text = value;
                TitleLabel.IsVisible = !string.IsNullOrEmpty(value);
            }
        }

        /// <summary>
        /// A FontAwesome glyph name shown before the title.
        /// </summary>
        public string TitleIcon
        {
            get => _titleIconLabel.Text;
            set
            {
                _titleIconLabel.Text = value;
                _titleIconLabel.IsVisible = !string.IsNullOrEmpty(value);
            }
        }

        public string Placeholder
        {
            get => Entry.Placeholder;
            set => Entry.Placeholder = value;
        }

        public Color TextColor
        {
            get => Entry.TextColor;
            set => Entry.TextColor = value;
        }

        /// <summary>
        /// Shows the entry's clear button while it is edited.
        /// </summary>
        public bool Clearable
        {
            get => Entry.ClearButtonVisibility == ClearButtonVisibility.WhileEditing;
            set => Entry.ClearButtonVisibility = value ? ClearButtonVisibility.WhileEditing : ClearButtonVisibility.Never;
        }

        public Func<string, string> DoValidate
        {
            get => _doValidate;
            set
            {
                _doValidate = value;
                Validate();
            }
        }

        /// <summary>
        /// The message under the entry; null or empty hides it.
        /// </summary>
        public string ValidationMessage
        {
            get => ValidationView.Text;
            set
            {
                ValidationView.Text = value;
                ValidationView.IsVisible = !string.IsNullOrEmpty(value);
            }
        }

        private void Validate()
        {
            if (_doValidate is not null)
            {
                ValidationMessage = _doValidate(Entry.Text);
            }
        }
    }
}
