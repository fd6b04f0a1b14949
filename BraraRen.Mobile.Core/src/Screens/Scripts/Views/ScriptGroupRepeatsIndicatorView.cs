/*
 * Renders a square badge with a repeats count over a "rpts" caption, and its background colour
 * follows the style of the view model's RepeatsIndicator. SetContent builds the frame and keeps
 * the count label in a field. SetBindings then updates that label and the frame colour whenever
 * RepeatsIndicator changes to a non-null value.
 */
using System;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views
{
	public class ScriptGroupRepeatsIndicatorView : ReactiveContentView<ScriptGroupViewModel>
	{
		Label RepeatsCountLabel;

        /// <summary>
        /// The content must be built first, because the subscription writes to RepeatsCountLabel
        /// and to the background of Content.
        /// </summary>
        public ScriptGroupRepeatsIndicatorView()
        {
            this.SetContent();
            this.SetBindings();
        }

        private void SetBindings()
        {
            this.WhenAnyValue(x => x.ViewModel.RepeatsIndicator)
                .WhereNotNull()
                .Subscribe(x =>
                {
                    this.RepeatsCountLabel.Text = x.Count.ToString("N0");

                    // IsArchiveGroup is tested before the style arms, so an archived group is
                    // always grey whatever its style. Warning and Negative share the same red.
                    this.Content.BackgroundColor = x.Style switch
                    {
                        _ when this.ViewModel.IsArchiveGroup => Styles.Instance.AppColours.GreyWeb,

                        ScriptBadgeStyle.Positive    => Color.FromHex("#7AB800"),
                        ScriptBadgeStyle.Warning     => Color.FromHex("#ED1C24"),
                        ScriptBadgeStyle.Negative    => Color.FromHex("#ED1C24"),
                        ScriptBadgeStyle.Information => Styles.Instance.AppColours.GreyBlue,
                        ScriptBadgeStyle.Disabled    => Styles.Instance.AppColours.GreyWeb,

                        _ => Styles.Instance.AppColours.GreyWeb,
                    };
                });
        }

        void SetContent()
		{
			this.Content = new Frame()
			{
				CornerRadius = 6,

				Content = new StackLayout
				{
					Spacing = 0,
					Children =
					{
						new Label {
							TextColor = Color.White,
							LineHeight = 0,
							CharacterSpacing = 0,
						}
							.Font("Bold", 20)
							.Top()
							.CenterHorizontal()
							.TextCenter()
							.Assign(out RepeatsCountLabel),

						new Label {
							Text = "rpts",
							TextColor = Color.White,
							TranslationY = -4,
						}
						.Font("Regular", 12)
						.Center()
						.TextCenter(),
					}
				}
				.Center(),
			}.Size(48).Top();
		}
	}
}
