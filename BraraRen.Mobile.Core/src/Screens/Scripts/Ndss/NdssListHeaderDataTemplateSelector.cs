/*
 * Picks the section header for each customer group in the NDSS list. A group whose key has the
 * Self relationship gets an accent-coloured bar with the fixed self title. Any other non-empty
 * group gets a DefaultColor bar whose title comes from the configured delegate. Empty non-self
 * groups and items that are not groups get a zero-height blank. Both bars are built by HeaderBar,
 * which binds the title and the action parameter to the group's Key.
 */
using System;
using BraraRen.DTO.Shared;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scripts.Ndss;

public class NdssListHeaderDataTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Used as the background of non-self headers and as the action button's text colour in every
    /// header.
    /// </summary>
    private const string DefaultColor = "#0054A6";
    
    private readonly DataTemplate _selfTemplate;
    private readonly DataTemplate _blankTemplate;
    private readonly DataTemplate _defaultTemplate;
    
    public NdssListHeaderDataTemplateSelector(NdssListHeaderConfiguration config)
    {
        _blankTemplate = new DataTemplate(() =>
        {
            return new ViewCell()
            {
                View = new BoxView() { BackgroundColor = Color.White, HeightRequest = 0 }
            };
        });

        _defaultTemplate = new DataTemplate(() =>
        {
            return new ViewCell()
            {
                View = HeaderBar(Color.FromHex(DefaultColor), config.DefaultTitleTemplate, config.Action)
            };
        });
        
        _selfTemplate = new DataTemplate(() =>
        {
            return new ViewCell()
            {
                View = HeaderBar(Styles.Instance.AppColours.Accent, _ => config.SelfTitleTemplate, config.Action)
            };
        });
    }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        if (item is not IGroupedCollection<CustomerStubDTO> grouping)
            return _blankTemplate;
        
        // The Self check comes before the count check, so the user's own header shows even when
        // their group is empty.
        if (grouping.Key.RelationshipKind == CustomerRelationshipKind.Self)
            return _selfTemplate;

        if (grouping is { Count: 0 })
            return _blankTemplate;

        return _defaultTemplate;
    }


    /// <summary>
    /// Lays out the title and the action side by side; FillExpand on the title takes the spare
    /// width, which pushes the button to the trailing edge.
    /// </summary>
    private static StackLayout HeaderBar(Color color, Func<CustomerStubDTO, string> titleTemplate, ScriptListHeaderActionConfiguration? action)
    {
        return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = color,
                Children =
                {
                    TitleLabel(titleTemplate),
                    ActionButton(action, Color.FromHex(DefaultColor))
                }
            }.Padding(-1, 10);
    }
    
    /// <summary>
    /// The label binds to the group's Key and passes it through titleSelector. The default template
    /// uses that CustomerStubDTO to build its title, while the self template ignores it and returns
    /// a constant.
    /// </summary>
    private static Label TitleLabel(Func<CustomerStubDTO, string> titleSelector)
    {
        return new Label
            {
                FontSize = 16,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            }
            .Padding(24, Device.RuntimePlatform == Device.Android ? 4 : 8)
            .FillExpand()
            .Bind(
                "Key",
                convert: titleSelector
            );
    }

    /// <summary>
    /// With no action configured, the button is still created but hidden. Otherwise its text is the
    /// icon glyph in the regular icon font, and its command parameter is bound to the group's Key,
    /// so the command receives that CustomerStubDTO.
    /// </summary>
    static Button ActionButton(ScriptListHeaderActionConfiguration? actionConfiguration, Color color)
    {
        return new Button
            {
                IsVisible = actionConfiguration is not null,
                FontFamily = "fa6-regular",
                Text = actionConfiguration?.Icon,
                TextColor = color,
                FontSize = 12,
                BackgroundColor = Color.White,
                Command = actionConfiguration?.Command
            }
            .Margin(24, -2)
            .Invoke(x =>
            {
                // Android gets a fixed 30 by 30 centred button, while other platforms keep their
                // natural size with 10 padding.
                if (Device.RuntimePlatform == Device.Android)
                    x.Size(30).Center();
                else
                    x.Padding(10);
            })
            .Bind(
                Button.CommandParameterProperty,
                "Key"
            );
    }
}
