/*
 * Shows a choice dialog that lists the given items using title, subtitle and colour selectors for
 * each item, and returns the picked item. Also shows a generic error alert. Both Choose overloads
 * build the same configuration. One shows the dialog directly through AiForms' Dialog.Instance
 * with its own view model. The other hands the configuration to IMobileDialogService.Choose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AiForms.Dialogs;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Choice;
using Prism.Services;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Extensions
{
	public static class UserDialogExtensions
	{
		public static async Task<T> Choose<T>(
			this IPageDialogService userDialogs,
			string title,
			ICollection<T> choices,
			Func<T, string> titleSelector,
			Func<T, string>? subtitleSelector = null,
			Func<T, Color>? colorSelector = null,
			string? icon = null,
			ImageSource? iconImage = null,
			string? continueText = null,
			string? subtitle = null)
		{
			var config = new ChoiceDialogConfiguration<T>
			{
				Title = title,
				Subtitle = subtitle,
				Options = choices.ToList(),
				TitleForOption = titleSelector,
				SubtitleForOption = subtitleSelector,
				ColorForOption = colorSelector,
				Icon = icon,
				IconImageSource = iconImage,
				ContinueText = continueText
			};

			// The view model holds the configuration and exposes the awaited Result.
			var choiceVm = new ChoiceDialogViewModel<T>(config);
			// ShowAsync finishing does not guarantee a choice was made; the answer comes from
			// choiceVm.Result.
			// Closed by back or a tap outside, the dialog set no result: that is a cancel.
			if (!await Dialog.Instance.ShowAsync(new ChoiceDialogView<T>(), choiceVm))
				choiceVm.SetCancelled();

			return await choiceVm.Result;
		}

		public static Task<T> Choose<T>(
			this IMobileDialogService userDialogs,
			string title,
			ICollection<T> choices,
			Func<T, string> titleSelector,
			Func<T, string>? subtitleSelector = null,
			Func<T, Color>? colorSelector = null,
			string? icon = null,
			ImageSource? iconImage = null,
			string? continueText = null,
			string? subtitle = null)
		{
			var config = new ChoiceDialogConfiguration<T>
			{
				Title = title,
				Subtitle = subtitle,
				Options = choices.ToList(),
				TitleForOption = titleSelector,
				SubtitleForOption = subtitleSelector,
				ColorForOption = colorSelector,
				Icon = icon,
				IconImageSource = iconImage,
				ContinueText = continueText
			};

			// Returns the service's task directly without awaiting it, leaving showing and
			// cancellation to the service.
			return userDialogs.Choose(config);
		}

		public static async Task ShowError(this IMobileDialogService userDialogs, string activity)
		{
			// activity should be a verb phrase. For example, "load orders" reads "Something went
			// wrong when attempting to load orders. Please try again later".
			await userDialogs.DisplayNativeAlertAsync(
				"Error", $"Something went wrong when attempting to {activity}. Please try again later", "Ok");
		}
	}
}
