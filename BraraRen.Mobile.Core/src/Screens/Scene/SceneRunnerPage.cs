/*
 * Runs a step-by-step scene. The page watches the view model's current item and handles each one
 * in turn. For each step it fades out the old header and content, builds a view for the new item,
 * and wires the bottom proceed button to that item's response callback. It then animates
 * everything back in. Content views that implement IControlExternalProceedButton get this page as
 * their controller and can restyle the button through SetState. The tap handler reads
 * _currentState to choose between the disabled and enabled paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DryIoc;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Controls.Header;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using BraraRen.Mobile.Core.Screens.Scene.Items.Freetext;
using BraraRen.Mobile.Core.Screens.Scene.Items.RunActivity;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Core.DebugContent;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Scene;

[HideFromGoto]
public class SceneRunnerPage : BasePage<SceneRunnerViewModel>, IExternalProceedButtonStateController
{
    /// <summary>
    /// Resolved only when Container is first read.
    /// </summary>
    private readonly Lazy<IContainer> _containerFactory;
    protected IContainer Container => _containerFactory.Value;
    
    public SelrefenDebugHeaderGrid HeaderGrid;
    public View BackButtonView;

    public ContentView ResponseContentView;
    public ActivityIndicator LoadingIndicator;
    public Grid KeyboardContainer;
    public ContentView BottomFrame;

    /// <summary>
    /// The view shown for the previous step, which the next OnNextItem pass animates out.
    /// </summary>
    public SceneItemView? LastContent;
    private Button BottomButton;
    /// <summary>
    /// Cleared at the start of each step's button setup and set by SetState; null is treated by the
    /// tap handler as enabled.
    /// </summary>
    private SelrefenButtonState? _currentState;
    private View BottomPaddingView;
    
    public SceneItemBase? CurrentItem { get; set; }
    
    public Label TitleLabel => HeaderGrid.TitleLabel;
    public Label SubtitleLabel => HeaderGrid.DescriptionLabel;

    public SceneRunnerPage(SceneRunnerViewModel viewModel, IStyles styles, Lazy<IContainer> containerFactory) : base(viewModel, styles)
    {
        _containerFactory = containerFactory;
        // Build must run first: the bindings below emit the current values at once and touch
        // LoadingIndicator and the other fields that Build assigns.
        Build();
        SetBindings();
    }

    private void SetBindings()
    {
        // SynchronizationContext.Current is captured when the constructor runs, and the queued
        // OnNextItem passes are scheduled on it.
        this
            .WhenAnyValue(x => x.ViewModel.CurrentItem)
            .WhereNotNull()
            .SelectInTurn(OnNextItem, SynchronizationContext.Current)
            .Subscribe()
            .DisposeWith(ViewModel!.Disposables);
            
        this
            .WhenAnyValue(x => x.ViewModel.Busy)
            .Subscribe(x =>
            {
                // Fades the indicator to opacity 1 while busy and to 0 otherwise, over 50 ms in
                // both cases.
                this.LoadingIndicator?
                    .FadeTo(x ? 1 : 0, 
                        x ? 50u : 50u);
            })
            .DisposeWith(ViewModel!.Disposables);

        // Only true values pass, and each one runs OnCompleted.
        this
            .WhenAnyValue(x => x.ViewModel.Completed)
            .Where(x => x)
            .SelectMany(_ => OnCompleted())
            .Subscribe()
            .DisposeWith(ViewModel!.Disposables);
    }

    private async Task<Unit> OnCompleted()
    {
        return Unit.Default;
    }

    /// <summary>
    /// Runs for every non-null CurrentItem. Calls are queued, so a step change during an animation
    /// starts its pass only after the earlier one has finished.
    /// </summary>
    public async Task<Unit> OnNextItem(SceneItemBase item)
    {
        // One duration shared by the label fades and the content's AnimateOut and AnimateIn.
        var dur = 100u;
        var outEasing = Easing.SinOut;
        var inEasing = Easing.SinIn;
        
        // Stored as factories so that every animation starts at the same moment inside
        // Task.WhenAll below.
        var outAnimations = new List<Func<Task>>
        {
            () =>
            {
                return TitleLabel.FadeTo(0, dur, outEasing);
            },
            () =>
            {
                return SubtitleLabel.FadeTo(0, dur, outEasing);
            }
        };
        
        // The first step has no previous content, so only the two labels fade out.
        if (LastContent is { } svi)
        {
            outAnimations.Add(() =>
            {
                return svi.AnimateOut(dur);
            });
        }
        
        // Set before the fade-out awaits, so a back tap during the animation already targets the
        // new item.
        CurrentItem = item;

        if (!CurrentItem.CanGoBack)
        {
            // Neither this fade nor the bottom panel slide is awaited; both run alongside the out
            // animations.
            BackButtonView.FadeTo(0, 250);
        }

        if (!CurrentItem.ShowBottomPanel)
        {
            BottomFrame.TranslateTo(0, 100, 250);
            BottomPaddingView.TranslateTo(0, 100, 250);
        }

        // Header text and content are swapped only after every out animation has finished.
        await Task.WhenAll(outAnimations.Select(x => x.Invoke()));

        // A dynamic delegate takes precedence over the static text and is evaluated once per step.
        var subtitleLabels = (item.DynamicSubTitle?.Invoke() ?? item.Subtitle);

        this.SubtitleLabel.Text = subtitleLabels;
        // A blank subtitle is hidden so that it takes no space in the header layout.
        this.SubtitleLabel.IsVisible = !String.IsNullOrWhiteSpace(subtitleLabels);
            
        this.TitleLabel.Text = item.DynamicHeaderTitle?.Invoke() ?? item.HeadingTitle;

        // Each yield gives the UI loop a turn between the text change, the opacity change and the
        // content build.
        await Task.Yield();
        
        this.SubtitleLabel.Opacity = 0.01;
        this.TitleLabel.Opacity = 0.01;
        await Task.Yield();
        
        var content = await GetContentForItem(item);

        if (content != null)
        {
            // The content reports answers through the item's own callback.
            content.SetResponse = item.SetResponse;
        }
        
        if (content is IControlExternalProceedButton ch)
        {
            // Gives the content a way to call SetState on this page's bottom button.
            ch.ProceedButtonStateController = this;
        }
        
        ResponseContentView.Content = content?.Content ?? new BoxView();

        ResponseContentView.Content.Opacity = 0;
        
        await Task.Delay(TimeSpan.FromSeconds(0.025));
        
        if (CurrentItem.ShowBottomPanel)
        {
            // Rebuilt on every step so that it captures this step's content and item rather than
            // earlier ones.
            this.BottomButton.Command = new Prism.Commands.DelegateCommand(async () =>
            {
                // _currentState is whatever SetState last applied for this step, or null if this
                // content never reported a state.
                if (_currentState?.Style == SelrefenButtonStyle.Disabled)
                {
                    // A tap on a disabled button is only forwarded to the content; no response is
                    // sent.
                    if (content is IControlExternalProceedButton ch)
                    {
                        ch.OnDisabledButtonTap();
                    }
                }
                else
                {
                    if (content is IControlExternalProceedButton ch)
                    {
                        // The content may intercept the tap. StopExecution ends the handler, while
                        // any other outcome, or content without the interface, sends Unit.Default
                        // as the item's response.
                        var r = await ch.OnEnabledButtonTap();
                        
                        if (r == ExternalProceedButtonInterceptOutcome.StopExecution)
                        {
                            return;
                        }
                    }
                    
                    item.SetResponse.Invoke(Unit.Default);
                }
            });
        
            this.BottomButton.Text = CurrentItem.BottomButtonText;
            // Slides the panel and its padding back to zero offset from the 100-unit hidden
            // position.
            BottomFrame.TranslateTo(0, 0, 250);
            BottomPaddingView.TranslateTo(0, 0, 250);
        }

        // Reset so that a style from the previous step cannot steer taps. If the content reports
        // no state, the button keeps its old look but taps take the enabled path.
        _currentState = null;
        if (content is IControlExternalProceedButton cec)
        {
            var state = cec.GetDesiredState();
            if (state != null)
            {
                this.SetState(state);
            }
        }

        if (CurrentItem.CanGoBack)
        {
            BackButtonView.FadeTo(1, 250);
        }
        
        // Labels with blank text stay at opacity 0.01 instead of fading in.
        if (!string.IsNullOrWhiteSpace(this.TitleLabel.Text))
        {
            this.TitleLabel.FadeTo(1, 250);
            this.TitleLabel.TranslateTo(0, 0, 200, inEasing);
        }
        
        if (!string.IsNullOrWhiteSpace(this.SubtitleLabel.Text))
        {
            this.SubtitleLabel.FadeTo(1, 250);
            this.SubtitleLabel.TranslateTo(0, 0, 200, inEasing);
        }
        
        this.ResponseContentView.Content.FadeTo(1, 100, inEasing);
        
        // Not awaited, so it overlaps the fade of ResponseContentView.Content.
        content?.AnimateIn(dur);

        LastContent = content;
        
        if (content is ISceneItemOnAppearing isoa)
        {
            // Awaited, so a queued next item waits until the content has finished its appearing
            // work.
            await isoa.OnAppearing();
        }
        
        return Unit.Default;
    }
    
    /// <summary>
    /// Virtual so that a subclass can map more item types; any unmatched type yields null.
    /// </summary>
    public virtual async Task<SceneItemView?> GetContentForItem<TItem>(TItem item)
    where TItem : SceneItemBase
    {
        return item switch
        {
            FreeTextItem fti => new FreeTextSceneView(fti),
            RunActivitySceneItem rsi => new RunActivitySceneView(rsi),
            _ => null
        };
    }

    private void Build()
    {
        // Row 3 is at least 20 tall. With a bottom safe-area inset of 34 it is 34, and with an
        // inset of 0 it is 20. The busy indicator is added after the header, so it draws above it
        // in row 0.
        Content = new Grid
        {
            BackgroundColor = Styles.AppColours.BackgroundColour,
            RowSpacing = 0,
            RowDefinitions = Rows.Define(
                GridLength.Auto,
                GridLength.Star,
                GridLength.Auto,
                Math.Max(LastKnownSafeAreaInsets.Bottom, 20)
            ),
            Children =
            {
                Header()
                    .Row(0),
                
                BottomActionPanel()
                    .Row(2),
                
                ContentArea()
                    .Row(1),
                
                BusyIndicator()
                    .Row(0),
                
                new BoxView() 
                    .FillExpand()
                    .Row(3)
                    .Assign(out BottomPaddingView)
                    .Apply(x =>
                    {
                        x.BackgroundColor = Color.White;
                        // Starts 100 units down, matching BottomFrame, so the two slide in and out
                        // together.
                        x.TranslationY = 100d;
                    })
            },
        }.Assign(out KeyboardContainer);
    }

    private ActivityIndicator BusyIndicator()
    {
        // Always running; the Busy binding shows and hides it through opacity alone.
        return new ActivityIndicator()
            {
                IsRunning = true
            }
            .Right()
            .Top()
            .Apply(x =>
            {
                x.Opacity = 1;
            })
            .Apply(x =>
            {
                x.Scale = 1;
            })
            .Apply(x =>
            {
                x.TranslationY = -8;
            })
            .Assign(out LoadingIndicator);
    }
    
    private ContentView ContentArea()
    {
        return new ContentView
            {
                Content = new ContentView()
                    .Assign(out ResponseContentView)
            }
            .FillVertical()
            .FillHorizontal()
            .Margin(0);
    }
    
    private ContentView BottomActionPanel()
    {
        return new ContentView
            {
                Padding = new Thickness(20, 20, 20, 0),
                BackgroundColor = Color.White,
                Content = new Button
                {
                    Text = ""
                }.Assign(out BottomButton)
                    .Apply(x =>
                    {
                        // Gives UI automation a stable id for finding the proceed button.
                        x.AutomationId = "Scene-Continue-Button";
                    })
            }
            .Apply(x =>
            {
                // Hidden below its row at first; OnNextItem slides it to 0 when the item has
                // ShowBottomPanel.
                x.TranslationY = 100d;
            })
            .Assign(out BottomFrame);
    }

    private Grid Header()
    {
        return new Grid
        {
            Children =
            {
                new BoxView()
                    .FillExpand()
                    .Apply(x =>
                    {
                        x.BackgroundColor = Color.White;
                    }),

                new SelrefenImageCornerGrid(),
                
                new StackLayout
                    {
                        Spacing = 0,
                        Children =
                        {
                            new BackButton
                                {
                                    Opacity = 1d
                                }
                                .Invoke(x => x.Clicked += (_,_) =>
                                {
                                    // The back button sends GoBack through the same SetResponse
                                    // callback that answers use. It does nothing if no item or
                                    // callback is set.
                                    CurrentItem?.SetResponse?.Invoke(SceneRunnerDirectionInput.GoBack);
                                })
                                .Assign(out BackButtonView),

                            new SelrefenDebugHeaderGrid()
                                .Assign(out HeaderGrid),
                        }
                    }.Margins(0, BasePage.LastKnownSafeAreaTopInset, 0, 0),
            }
        }.Padding(0);
    }

    /// <summary>
    /// The state is recorded before any await, so a tap right after this call already sees the new
    /// style. Because the method is async void, callers cannot await the colour transition.
    /// </summary>
    public async void SetState(SelrefenButtonState state)
    {
        _currentState = state;
        
        state.Deconstruct(out var style, out var text);

        this.BottomButton.Text = text;
        
        var ac = Styles.AppColours;

        // Picks background, text and border colours for the style; any style not listed throws.
        var (newBg, newTextCol, newBorderCol) = style switch
        {
            SelrefenButtonStyle.Primary => (ac.Accent, ac.CardColour, ac.Accent),
            SelrefenButtonStyle.Secondary => (ac.CardColour, ac.Accent, ac.Accent),
            SelrefenButtonStyle.Disabled => (ac.GreyWeb, ac.GreyBlue, ac.GreyWeb),
            _ => throw new SwitchExpressionException(style)
        };

        BottomButton.BorderWidth = 1D;
        
        // Animates all three colours at the same time from the button's current values.
        await Task.WhenAll(
            BottomButton.ColorTo(BottomButton.BackgroundColor, newBg, x => BottomButton.BackgroundColor = x),
            BottomButton.ColorTo(BottomButton.TextColor, newTextCol, x => BottomButton.TextColor = x),
            BottomButton.ColorTo(BottomButton.BorderColor, newBorderCol, x => BottomButton.BorderColor = x));
    }

}
