/*
 * Reads the Xamarin.Forms elements into printable lines plus lists of taps and fields, each tagged
 * with a layer number. ReadPages sets the page to layer 1. Each open AiForms dialog, the loading
 * overlay and each popup then raises the layer by one. Tap and Type match only entries on the last
 * layer read, so when a cover has no taps or fields of its own, they report _cover. Walk recurses
 * through the tree and keeps _lastLabel to name the next input. ShowItem folds each list item into
 * one bullet line. Views made from templates are kept per owner in ItemViews, so later reads reuse
 * the same bound views.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using AiForms.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BraraRen.Device
{
    /// <summary>
    /// What the phone shows, read from the Xamarin.Forms elements on the main thread: the lines the
    /// device prints, and what can be tapped or typed into, by the text it shows. The screen has layers:
    /// the page (with its toolbar and tabs), the AiForms dialogs and loading overlay over it, and the
    /// alerts over everything; only the top layer takes touches.
    /// </summary>
    public sealed class Screen
    {
        private static readonly ConditionalWeakTable<Element, Dictionary<object, Element>> ItemViews = new();

        private readonly List<string> _lines = new();
        private readonly List<(string Name, int Layer, Action Tap)> _taps = new();
        private readonly List<(IReadOnlyList<string> Names, int Layer, Action<string> Type)> _fields = new();
        private int _layer;
        private string _lastLabel;
        private int _indent;

        // Why the top layer blocks the page's touches (null: nothing covers the page).
        private string _cover;

        public IReadOnlyList<string> Lines => _lines;

        public static Screen Read(Platform platform)
        {
            var screen = new Screen();
            if (platform?.Page == null)
            {
                screen._lines.Add("(the app shows nothing)");
                return screen;
            }
            screen.ReadPages(platform);
            screen.ReadOverlays();
            screen.ReadPopups(platform);
            return screen;
        }

        public Action Tap(string text)
        {
            var top = _taps.Where(t => t.Layer == _layer).ToList();
            if (_cover != null && top.Count == 0) throw new CommandException(_cover);
            var target = Find(top, t => t.Name, text);
            if (target.Tap == null) throw new CommandException($"nothing to tap shows \"{text}\"" + (_cover == null ? "" : $" ({_cover})"));
            return target.Tap;
        }

        /// <summary>"FIELD TEXT": the field is named by its placeholder or its label (the longest name that fits).</summary>
        public Action Type(string fieldAndText)
        {
            var candidates = _fields.Where(f => f.Layer == _layer).ToList();
            if (_cover != null && candidates.Count == 0) throw new CommandException(_cover);
            var arg = fieldAndText.Trim();
            string field = null, text = null;
            if (arg.StartsWith('"') && arg.IndexOf('"', 1) is var close and > 0)
            {
                field = arg[1..close];
                text = arg[(close + 1)..].TrimStart();
            }

            if (field == null)
            {
                var best = candidates
                    .SelectMany(f => f.Names.Select(n => (Field: f, Name: n)))
                    .Where(c => arg.Equals(c.Name, StringComparison.OrdinalIgnoreCase)
                                || arg.StartsWith(c.Name + " ", StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(c => c.Name.Length)
                    .FirstOrDefault();
                if (best.Name != null)
                {
                    var typed = arg.Length > best.Name.Length ? arg[(best.Name.Length + 1)..] : "";
                    return () => best.Field.Type(typed);
                }
                if (candidates.Count == 1 && candidates[0].Names.Count == 0)
                {
                    var only = candidates[0];
                    return () => only.Type(arg);
                }
                throw new CommandException($"no field is named at the start of \"{arg}\"");
            }

            var named = Find(candidates.SelectMany(f => f.Names.Select(n => (Name: n, f.Type))), c => c.Name, field);
            if (named.Name == null) throw new CommandException($"no field is named \"{field}\"");
            return () => named.Type(text);
        }

        /// <summary>Exact (ignoring case and spacing) first, then the start of the text, then any part of it.</summary>
        private static T Find<T>(IEnumerable<T> items, Func<T, string> name, string text)
        {
            var wanted = Normal(text);
            var list = items.Where(i => !string.IsNullOrEmpty(name(i))).ToList();
            foreach (var test in new Func<string, bool>[] { n => n == wanted, n => n.StartsWith(wanted), n => n.Contains(wanted) })
                foreach (var item in list)
                    if (test(Normal(name(item))))
                        return item;
            return default;
        }

        private static string Normal(string s) => string.Join(' ', (s ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).ToLowerInvariant();

        private static string Named(string name) => string.IsNullOrWhiteSpace(name) ? "" : $" \"{name.Trim()}\"";

        private void Line(string text) => _lines.Add(new string(' ', _indent * 2) + text);

        private void AddTap(string name, Action tap)
        {
            if (!string.IsNullOrWhiteSpace(name)) _taps.Add((name.Trim(), _layer, tap));
        }

        private void ReadPages(Platform platform)
        {
            _layer = 1;
            var pages = platform.ShownPages();
            var shown = pages.Last();
            var modal = platform.ModalStack.Count > 0 ? " (modal)" : "";
            _lines.Add($"== {shown.GetType().Name}{(string.IsNullOrWhiteSpace(shown.Title) ? "" : ": " + shown.Title)}{modal} ==");
            if (shown.IsBusy) Line("(busy)");

            if (NavigationPage.GetTitleView(shown) is { } titleView) Walk(titleView);
            Walk(shown);

            var toolbar = pages.SelectMany(p => p.ToolbarItems).Where(i => !string.IsNullOrEmpty(i.Text)).ToList();
            if (toolbar.Count > 0)
            {
                Line("Toolbar: " + string.Join(" ", toolbar.Select(i => $"[{i.Text}]" + (i.IsEnabled ? "" : " (disabled)"))));
                foreach (var item in toolbar)
                    AddTap(item.Text, () =>
                    {
                        if (!item.IsEnabled) throw new CommandException($"\"{item.Text}\" is disabled");
                        ((IMenuItemController)item).Activate();
                    });
            }

            foreach (var tabs in pages.OfType<TabbedPage>())
            {
                string TabName(Page child) => !string.IsNullOrWhiteSpace(child.Title) ? child.Title
                    : (child as NavigationPage)?.RootPage?.Title ?? child.GetType().Name;
                Line("Tabs: " + string.Join(" | ", tabs.Children.Select(c => TabName(c) + (c == tabs.CurrentPage ? "*" : ""))));
                foreach (var child in tabs.Children)
                    AddTap(TabName(child), () => tabs.CurrentPage = child);
            }
        }

        private void ReadOverlays()
        {
            foreach (var dialog in Dialog.Instance.OpenViews)
            {
                _layer++;
                _cover = "a dialog covers the page";
                _lines.Add("-- dialog --");
                _lastLabel = null;
                Walk(dialog);
            }
            if (Loading.Instance.IsShowing)
            {
                _layer++;
                _cover = "the app is busy (loading)";
                _lines.Add("-- loading" + (string.IsNullOrEmpty(Loading.Instance.Message) ? "" : ": " + Loading.Instance.Message) + " --");
            }
        }

        private void ReadPopups(Platform platform)
        {
            foreach (var popup in platform.Popups)
            {
                _layer++;
                var head = popup.Kind switch { PopupKind.Alert => "Alert", PopupKind.ActionSheet => "Action sheet", PopupKind.Date => "Date picker", _ => "Prompt" };
                _cover = $"the {head.ToLowerInvariant()} is open: answer it";
                _lines.Add($"-- {head}{(string.IsNullOrEmpty(popup.Title) ? "" : ": " + popup.Title)} --");
                if (!string.IsNullOrEmpty(popup.Message)) _lines.Add(popup.Message);
                if (popup.Kind is PopupKind.Prompt or PopupKind.Date)
                {
                    _lines.Add($"Entry{Named(popup.Placeholder)}: {popup.Text}");
                    var names = string.IsNullOrEmpty(popup.Placeholder) ? new List<string>() : new List<string> { popup.Placeholder };
                    // A date prompt takes any text that DateTime.TryParse reads with the invariant
                    // culture and stores it as typed; no date dialog is shown.
                    _fields.Add((names, _layer, t => popup.Text = popup.Kind == PopupKind.Date && !DateTime.TryParse(t, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _)
                        ? throw new CommandException($"\"{t}\" is not a date (yyyy-MM-dd)") : t));
                }
                _lines.Add(string.Join(" ", popup.Buttons.Select(b => $"[{b}]")));
            }
        }

        /// <summary>The buttons of the open alert, action sheet or prompt on top.</summary>
        public static Action Answer(Platform platform, string text)
        {
            var popup = platform?.Popups.LastOrDefault() ?? throw new CommandException("no alert, action sheet or prompt is open");
            var button = Find(popup.Buttons, b => b, text) ?? throw new CommandException($"the open {popup.Kind} has no button \"{text}\"");
            return () => popup.Press(button);
        }

        private void Walk(Element element)
        {
            // Only IsVisible and Opacity hide an element here. Unlike a real touch screen, nothing
            // is hit-tested by position, so a view scrolled out of sight in a ScrollView or list
            // is still printed and can still be tapped.
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0)) return;

            switch (element)
            {
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (string.IsNullOrWhiteSpace(text)) return;
                    Line(text.Trim());
                    _lastLabel = text.Trim();
                    foreach (var span in label.FormattedText?.Spans ?? Enumerable.Empty<Span>())
                        if (span.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } spanTap)
                            AddTap(span.Text, () => spanTap.SendTapped(label));
                    if (TapOf(label) is { } labelTap) AddTap(text, labelTap);
                    return;

                case Button button:
                    Line($"[{button.Text}]" + (button.IsEnabled ? "" : " (disabled)"));
                    // An input-transparent button (or one in an input-transparent layout) passes the touch to what is around it (a card's tap).
                    if (PassesTouches(button))
                    {
                        if (TapOf(button) is { } passed) AddTap(button.Text, passed);
                        _lastLabel = null;
                        return;
                    }
                    AddTap(button.Text, () =>
                    {
                        if (!button.IsEnabled) throw new CommandException($"\"{button.Text}\" is disabled");
                        Press(button);
                    });
                    _lastLabel = null;
                    return;

                case ImageButton imageButton:
                    var imageName = AutomationProperties.GetName(imageButton) ?? (imageButton.Source as FileImageSource)?.File ?? (imageButton.Source as FontImageSource)?.Glyph;
                    if (string.IsNullOrEmpty(imageName)) return;
                    Line($"[{imageName}]");
                    AddTap(imageName, () => Press(imageButton));
                    return;

                // A picture that takes a tap where nothing around it shows text (a banner): its file name.
                case Image image when TapOf(image) is { } imageTap && PictureName(image.Source) is { } picture && !TextAroundTap(image):
                    Line($"[image {picture}]");
                    AddTap("image " + picture, imageTap);
                    return;

                case InputView input when (input is Entry or Editor or SearchBar) && input.InputTransparent:
                    // It takes no touch (a box drawn under another field): no field, its label names the next one.
                    if (!string.IsNullOrWhiteSpace(input.Text)) Line(input.Text.Trim());
                    return;

                case InputView input when input is Entry or Editor or SearchBar:
                    var kind = input is Editor ? "Editor" : input is SearchBar ? "Search" : "Entry";
                    var value = input.Text;
                    if (input is Entry { IsPassword: true } && !string.IsNullOrEmpty(value)) value = new string('•', value.Length);
                    Line($"{kind}{Named(string.IsNullOrEmpty(input.Placeholder) ? _lastLabel : input.Placeholder)}: {value}" + (input.IsEnabled && !input.IsReadOnly ? "" : " (read-only)"));
                    AddField(new[] { input.Placeholder, _lastLabel }, t => TypeInto(input, t));
                    _lastLabel = null;
                    return;

                case Picker picker:
                    var items = picker.ItemsSource?.Cast<object>().Select(i => DisplayOf(picker, i)).ToList()
                                ?? picker.Items.ToList();
                    var pickerName = picker.Title ?? _lastLabel;
                    Line($"Picker{Named(pickerName)}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : "")} ({string.Join(", ", items)})");
                    AddField(new[] { pickerName }, t =>
                    {
                        var index = items.FindIndex(i => Normal(i) == Normal(t));
                        if (index < 0) throw new CommandException($"\"{t}\" is not one of the choices");
                        // The choice is set straight on SelectedIndex, without the selection
                        // dialog that the Android Picker renderer opens on a tap.
                        picker.SelectedIndex = index;
                    });
                    _lastLabel = null;
                    return;

                case DatePicker datePicker:
                    Line($"Date{Named(_lastLabel)}: {datePicker.Date.ToString(datePicker.Format ?? "d")}");
                    // The date is set straight on Date, without the calendar dialog that the
                    // Android DatePicker renderer opens on a tap. DateTime.TryParse here uses the
                    // current culture, not the invariant one that date prompts use.
                    AddField(new[] { _lastLabel }, t => datePicker.Date = DateTime.TryParse(t, out var d) ? d.Date : throw new CommandException($"\"{t}\" is not a date"));
                    _lastLabel = null;
                    return;

                case Switch toggle:
                    var switchName = RowLabel(toggle) ?? _lastLabel;
                    Line($"Switch{Named(switchName)}: {(toggle.IsToggled ? "on" : "off")}");
                    // A view over the switch, or around an input-transparent one, takes the touch.
                    if ((toggle.InputTransparent ? TapOf(toggle) : Covering(toggle, above: true) is { } cover ? TapOf(cover) : null) is { } switchTap)
                        AddTap(switchName, switchTap);
                    else if (!toggle.InputTransparent) AddTap(switchName, () => toggle.IsToggled = !toggle.IsToggled);
                    _lastLabel = null;
                    return;

                case CheckBox checkBox:
                    var checkName = RowLabel(checkBox) ?? _lastLabel;
                    Line($"CheckBox{Named(checkName)}: {(checkBox.IsChecked ? "checked" : "unchecked")}");
                    AddTap(checkName, () => checkBox.IsChecked = !checkBox.IsChecked);
                    _lastLabel = null;
                    return;

                case RadioButton radio when radio.Content is string radioText:
                    Line($"({(radio.IsChecked ? "x" : " ")}) {radioText}");
                    AddTap(radioText, () => radio.IsChecked = true);
                    return;

                case ActivityIndicator { IsRunning: true }:
                    Line("(busy)");
                    return;

                case WebView web:
                    Line($"[web page: {(web.Source as UrlWebViewSource)?.Url ?? "(html)"}]");
                    return;

                case ListView listView:
                    WalkItems(listView, listView.ItemsSource, listView.IsGroupingEnabled, listView.ItemTemplate, listView.GroupHeaderTemplate,
                        (item, group, index, cell) => ((IListViewController)listView).NotifyRowTapped(group, index, (Cell)cell));
                    return;

                case ItemsView itemsView:
                    WalkContent(itemsView, (itemsView as StructuredItemsView)?.Header, (itemsView as StructuredItemsView)?.HeaderTemplate);
                    var grouped = itemsView is GroupableItemsView { IsGrouped: true };
                    var any = WalkItems(itemsView, itemsView.ItemsSource, grouped, itemsView.ItemTemplate, (itemsView as GroupableItemsView)?.GroupHeaderTemplate,
                        (item, group, index, view) => { if (view is View root && TapOf(root) is { } tap) tap(); else Select(itemsView, item); },
                        (itemsView as GroupableItemsView)?.GroupFooterTemplate);
                    if (!any) WalkContent(itemsView, itemsView.EmptyView, itemsView.EmptyViewTemplate);
                    WalkContent(itemsView, (itemsView as StructuredItemsView)?.Footer, (itemsView as StructuredItemsView)?.FooterTemplate);
                    return;
            }

            // A grid's children are read in the order they show: by row, then column.
            var children = ((IElementController)element).LogicalChildren.ToArray();
            foreach (var child in element is Grid ? children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c)).ToArray() : children) Walk(child);
        }

        /// <summary>The text of the label beside a control in its row (the nearest sibling label, up to two levels up).</summary>
        private static string RowLabel(Element control)
        {
            var e = control;
            for (var level = 0; level < 2 && e.Parent is Layout or ContentView; level++, e = e.Parent)
            {
                var siblings = ((IElementController)e.Parent).LogicalChildren.ToList();
                var index = siblings.IndexOf(e);
                var nearest = siblings
                    .Select((sibling, i) => (Text: sibling == e ? null : FirstText(sibling), Distance: Math.Abs(i - index)))
                    .Where(c => !string.IsNullOrWhiteSpace(c.Text))
                    .OrderBy(c => c.Distance)
                    .FirstOrDefault();
                if (nearest.Text != null) return nearest.Text.Trim();
            }
            return null;
        }

        /// <summary>The file name of a picture: the last part of its address (of an embedded resource, "name.png").</summary>
        private static string PictureName(ImageSource source)
        {
            if (source is FileImageSource file) return string.IsNullOrEmpty(file.File) ? null : System.IO.Path.GetFileName(file.File);
            var uri = (source as UriImageSource)?.Uri ?? source?.GetType().GetProperty("Uri")?.GetValue(source) as Uri;
            if (uri == null) return null;
            var last = uri.OriginalString.TrimEnd('/').Split('/').Last();
            return uri.Scheme == "resource" ? string.Join('.', last.Split('.').TakeLast(2)) : last;
        }

        /// <summary>Whether the nearest view with a tap gesture around the element shows any text.</summary>
        private static bool TextAroundTap(Element element)
        {
            for (var e = element; e != null && e is not Page; e = e.Parent)
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return !string.IsNullOrWhiteSpace(FirstText(view));
            return false;
        }

        private static string FirstText(Element element) => element switch
        {
            Label label when label.IsVisible => label.FormattedText?.ToString() ?? label.Text,
            Layout or ContentView => ((IElementController)element).LogicalChildren.Select(FirstText).FirstOrDefault(t => !string.IsNullOrWhiteSpace(t)),
            _ => null,
        };

        /// <summary>A field answers to its names as shown and without a trailing "*" or ":" (Email* is Email).</summary>
        private void AddField(IEnumerable<string> names, Action<string> type) =>
            _fields.Add((names.Where(n => !string.IsNullOrWhiteSpace(n))
                .SelectMany(n => new[] { n.Trim(), n.Trim().TrimEnd('*', ':', ' ') })
                .Where(n => n.Length > 0).Distinct().ToList(), _layer, type));

        /// <summary>Typing as a user does: the field gets focus, the text, then loses focus.</summary>
        private static void TypeInto(InputView input, string text)
        {
            if (!input.IsEnabled || input.IsReadOnly) throw new CommandException("the field is read-only");
            var controller = (IElementController)input;
            // A field that gives its focus away when focused (e.g. to a date picker) takes no typing.
            var kept = true;
            void Lost(object sender, VisualElement.FocusRequestArgs e) => kept &= e.Focus;
            input.FocusChangeRequested += Lost;
            // Focus is set through the renderer key, so IsFocused and Focused change, but no soft
            // keyboard opens.
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            input.FocusChangeRequested -= Lost;
            // The whole text replaces Text in one assignment, so TextChanged fires once. Typing on
            // an Android keyboard changes the text key by key, with one change per character. Text
            // longer than MaxLength is cut to MaxLength, so "abcdef" with MaxLength 4 becomes
            // "abcd".
            if (kept) input.Text = input.MaxLength >= 0 && text.Length > input.MaxLength ? text[..input.MaxLength] : text;
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        private static string DisplayOf(Picker picker, object item)
        {
            if (picker.ItemDisplayBinding is not Binding binding) return item?.ToString();
            var probe = new Label { BindingContext = item };
            probe.SetBinding(Label.TextProperty, new Binding(binding.Path, BindingMode.OneWay, binding.Converter, binding.ConverterParameter, binding.StringFormat));
            return probe.Text;
        }

        /// <summary>
        /// The tap handler of the element or the nearest element around it (within its layer), found as
        /// Android passes a touch: a visible view with a tap gesture above the element in its grid, covering
        /// its cell, takes it first; then the element; a view that doesn't take it passes it to such a view
        /// beneath it, then to its parent.
        /// </summary>
        private static Action TapOf(Element element)
        {
            for (var e = element; e != null && e is not Page; e = e.Parent)
            {
                if (e is View over && Covering(over, above: true) is { } cover)
                    return () => SendTaps(cover);
                if (e is View view && !view.InputTransparent && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return () => SendTaps(view);
                if (e is View above && Covering(above, above: false) is { } under)
                    return () => SendTaps(under);
                if (e is AiForms.Dialogs.Abstractions.DialogView || e is ItemsView || e is ListView) return null;
            }
            return null;
        }

        private static bool PassesTouches(VisualElement element)
        {
            if (element.InputTransparent) return true;
            for (var e = element.Parent as VisualElement; e != null && e is not Page; e = e.Parent as VisualElement)
                if (e.InputTransparent && (e is not Layout layout || layout.CascadeInputTransparent)) return true;
            return false;
        }

        /// <summary>A button's tap: pressed, released, then clicked.</summary>
        private static void Press(IButtonController c)
        {
            // Pressed, Released and Clicked go out back to back with no delay. A press-and-hold or
            // a long-press handler never sees a held touch.
            c.SendPressed();
            c.SendReleased();
            c.SendClicked();
        }

        /// <summary>A tap reaches every tap gesture of the view (a touch effect's and the app's own).</summary>
        private static void SendTaps(View view)
        {
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(view);
        }

        /// <summary>The topmost visible view with a tap gesture above (or beneath) the view in its grid that covers (fills) its cell.</summary>
        private static View Covering(View view, bool above)
        {
            if (view.Parent is not Grid grid) return null;
            static bool Covers(int start, int span, int innerStart, int innerSpan) => start <= innerStart && innerStart + innerSpan <= start + span;
            var others = above ? grid.Children.SkipWhile(c => c != view).Skip(1) : grid.Children.TakeWhile(c => c != view);
            return others.LastOrDefault(c => c.IsVisible && !c.InputTransparent && c.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
                && c.HorizontalOptions.Alignment == LayoutAlignment.Fill && c.VerticalOptions.Alignment == LayoutAlignment.Fill
                && Covers(Grid.GetRow(c), Grid.GetRowSpan(c), Grid.GetRow(view), Grid.GetRowSpan(view))
                && Covers(Grid.GetColumn(c), Grid.GetColumnSpan(c), Grid.GetColumn(view), Grid.GetColumnSpan(view)));
        }

        private static void Select(ItemsView itemsView, object item)
        {
            if (itemsView is not SelectableItemsView selectable || selectable.SelectionMode == SelectionMode.None)
                throw new CommandException("the list's items can't be selected");
            if (selectable.SelectionMode == SelectionMode.Single) selectable.SelectedItem = item;
            else if (!selectable.SelectedItems.Remove(item)) selectable.SelectedItems.Add(item);
        }

        private void WalkContent(Element owner, object content, DataTemplate template)
        {
            switch (content)
            {
                case null when template == null:
                    return;
                case View view:
                    if (view.Parent == null) view.Parent = owner;
                    Walk(view);
                    return;
                case string text when template == null:
                    Line(text);
                    return;
                default:
                    if (ViewFor(owner, content ?? owner.BindingContext, template) is View made) Walk(made);
                    return;
            }
        }

        /// <summary>
        /// Each item is shown as its template's content bound to it (a group's items after its header);
        /// the views are made once per item and kept, as a list keeps its cells. Tapping an item's text
        /// runs the tap handler inside it, else selects it (onTap).
        /// </summary>
        private bool WalkItems(Element owner, IEnumerable source, bool grouped, DataTemplate template, DataTemplate groupTemplate,
            Action<object, int, int, object> onTap, DataTemplate groupFooterTemplate = null)
        {
            if (source == null) return false;
            var any = false;
            var groups = grouped ? source.Cast<object>().ToList() : new List<object> { source };
            for (var g = 0; g < groups.Count; g++)
            {
                if (grouped)
                {
                    if (groupTemplate != null) ShowItem(owner, groups[g], groupTemplate, null);
                    else if (groups[g]?.ToString() is { } header && groups[g] is not IEnumerable<object>) Line(header);
                }
                var items = (groups[g] as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
                for (var i = 0; i < items.Count; i++)
                {
                    any = true;
                    var group = g;
                    var index = i;
                    var item = items[i];
                    ShowItem(owner, item, template, view => onTap(item, group, index, view));
                }
                // A group's footer shows what it says (if anything) after the group's items.
                if (grouped && groupFooterTemplate != null && ViewFor(owner, groups[g], groupFooterTemplate, (groups[g], groupFooterTemplate)) is View footer) Walk(footer);
            }
            return any;
        }

        private void ShowItem(Element owner, object item, DataTemplate template, Action<object> onTap)
        {
            var made = template == null ? null : ViewFor(owner, item, template);
            var first = _lines.Count;
            var tapsBefore = _taps.Count;
            Line("* ");
            _indent++;
            switch (made)
            {
                case View view:
                    Walk(view);
                    break;
                case ViewCell cell:
                    Walk(cell.View);
                    break;
                case TextCell textCell:
                    Line(string.Join(" · ", new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t))));
                    break;
                case SwitchCell switchCell:
                    Line($"Switch \"{switchCell.Text}\": {(switchCell.On ? "on" : "off")}");
                    break;
                default:
                    Line(item?.ToString() ?? "");
                    break;
            }
            _indent--;

            // The item prints as one line: its texts after the bullet.
            var texts = _lines.Skip(first + 1).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            var whole = string.Join(" · ", texts);
            _lines.RemoveRange(first, _lines.Count - first);
            Line("* " + whole);
            if (onTap == null) return;

            // Its whole text taps it, unless a handler inside took that text.
            var inner = _taps.Skip(tapsBefore).Select(t => t.Name).ToHashSet();
            foreach (var text in texts.Where(t => !inner.Contains(t)).Append(whole).Distinct())
                AddTap(text, () => onTap(made));
        }

        /// <summary>The template's content for the item, made once and kept for that item.</summary>
        private static Element ViewFor(Element owner, object item, DataTemplate template, object key = null)
        {
            // Views are created for every item on the first read, whether on screen or not.
            // Android's list and collection renderers create views only for visible rows and
            // recycle them.
            var views = ItemViews.GetOrCreateValue(owner);
            key ??= item ?? owner;
            if (views.TryGetValue(key, out var kept)) return kept;

            var chosen = template is DataTemplateSelector selector ? selector.SelectTemplate(item, owner) : template;
            if (chosen?.CreateContent() is not Element made) return null;
            made.BindingContext = item;
            if (owner is ItemsView itemsView) itemsView.AddLogicalChild(made);
            else made.Parent = owner;
            views[key] = made;
            return made;
        }
    }
}
