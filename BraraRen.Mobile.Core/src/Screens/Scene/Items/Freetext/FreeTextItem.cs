/*
 * Builds a free-text scene item whose definition keeps its list of text validation rules in step
 * with its MinLength, MaxLength and IsEmail properties. Each setter stores its value, looks up a
 * rule whose Identifier is the property's name, and then either replaces that rule in place or
 * appends a new one. Each property therefore owns at most one entry in Requirements. The view
 * shows two entry fields and a button whose command answers the item by calling SetResponse with
 * true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using DynamicData;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scene.Items.Freetext;

public class FreeTextItem : SceneItem<FreeTextItemDefinition>
{
}

public class FreeTextItemDefinition
{
    int _minLength;

    public int MinLength
    {
        get => _minLength;
        set
        {
            _minLength = value;

            // The lookup uses the property name as the key, so setting MinLength twice keeps one
            // entry instead of adding a duplicate.
            var requirement = Requirements.FirstOrDefault(x => x.Identifier == nameof(MinLength));

            // An existing rule is reused as it is, and its check reads the _minLength field at run
            // time. For example, MinLength 5 rejects "  abc " because trimming leaves 3
            // characters. A null input makes the comparison null, which counts as not satisfied.
            var newRequirement = requirement ?? new TextValidationDefinition(nameof(MinLength))
            {
                Satisfies = x => x?.Trim().Length >= _minLength,
                Description = $"We're expecting at least {_minLength} characters"
            };

            if (requirement != null)
            {
                Requirements.Replace(requirement, newRequirement);
            }
            else
            {
                Requirements.Add(newRequirement);
            }
        }
    }

    int _maxLength;

    public int MaxLength
    {
        get => _maxLength;
        set
        {
            _maxLength = value;

            var requirement = Requirements.FirstOrDefault(x => x.Identifier == nameof(MaxLength));

            var newRequirement = requirement ?? new TextValidationDefinition(nameof(MaxLength))
            {
                Satisfies = x => x?.Trim().Length <= value,
                Description = $"We're expecting no more than {value} characters"
            };

            if (requirement != null)
            {
                Requirements.Replace(requirement, newRequirement);
            }
            else
            {
                Requirements.Add(newRequirement);
            }
        }
    }

    bool _isEmail;

    public bool IsEmail
    {
        get => _isEmail;
        set
        {
            _isEmail = value;

            var requirement = Requirements.FirstOrDefault(x => x.Identifier == nameof(IsEmail));

            // Turning IsEmail off removes its rule entirely; turning it on adds the rule once.
            if (!value)
            {
                if (requirement != null)
                {
                    Requirements.Remove(requirement);
                }

                return;
            }

            var newRequirement = requirement ?? new TextValidationDefinition(nameof(IsEmail))
            {
                Satisfies = x => x?.Trim().IsValidEmail() == true,
                Description = $"We're expecting a valid email address here"
            };

            if (requirement != null)
            {
                Requirements.Replace(requirement, newRequirement);
            }
            else
            {
                Requirements.Add(newRequirement);
            }
        }
    }

    public Keyboard Keyboard { get; set; } = Keyboard.Text;

    /// <summary>
    /// The setters above add to and replace items in this list, so it starts empty rather than
    /// null.
    /// </summary>
    public List<TextValidationDefinition> Requirements { get; set; } = new();
}

public class FreeTextSceneView : SceneItemView<FreeTextItem>
{
    public FreeTextSceneView(FreeTextItem item) : base(item)
    {
        Content = new ScrollView
        {
            Content = new StackLayout()
            {
                Children =
                {
                    new FormEntry(false)
                    {
                        // The title falls back from the dynamic subtitle to the static Subtitle
                        // and then to a fixed heading. DoValidate returns "too long" for input
                        // longer than three characters and null otherwise, so "abcd" gets the text
                        // and "abc" does not.
                        Title = item.DynamicSubTitle?.Invoke() ?? item.Subtitle ?? "heading",
                        DoValidate = x => x?.Length > 3 ? "too long" : null,
                    },
                    new FormEntry(false)
                    {
                        Title = item.DynamicSubTitle?.Invoke() ?? item.Subtitle ?? "heading",
                        DoValidate = x => x?.Length > 3 ? "too long" : null,
                    },
                    new Button()
                    {
                        Text = "go",
                        Command = new Command(() => item.SetResponse(true))
                    }
                }
            }
        }.Margin(20,0).Top();
    }

    /// <summary>
    /// Both transitions finish at once, whatever the duration.
    /// </summary>
    public override Task AnimateIn(uint duration)
    {
        return Task.CompletedTask;
    }

    public override Task AnimateOut(uint duration)
    {
        return Task.CompletedTask;
    }
}
