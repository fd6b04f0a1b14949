/*
 * Provides two image views that fade in once their content is ready.
 * CachedImageWithImageInformation sizes itself to a target width while keeping the loaded image's
 * aspect ratio. ElectronicPrescriptionQRView stacks a QR image above a label bound to Token and
 * reveals both when SetImage supplies the image stream.
 */
using FFImageLoading.Forms;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.TokenLookup
{
	public class CachedImageWithImageInformation : CachedImage
	{
		public int TargetWidth { get; set; }
		public FFImageLoading.Work.ImageInformation ImageInformation { get; set; }

		public CachedImageWithImageInformation()
		{
			Opacity = 0.001; // not 0 because of ffimageloading lazyload
			Success += (sender, x) =>
			{
				Device.InvokeOnMainThreadAsync(() =>
				{
					// Keeps the aspect ratio at TargetWidth: a 600x400 image with TargetWidth 300
					// gives 300 / 600 * 400 = 200.
					var height = (TargetWidth / (double)x.ImageInformation.CurrentWidth) * x.ImageInformation.CurrentHeight;

					WidthRequest = TargetWidth;
					HeightRequest = height;
					this.FadeTo(1, 250);
				});
			};
		}
	}

	public class ElectronicPrescriptionQRView : Grid
	{
		private CachedImage QRImage;
		private Label TokenLabel;

		public ElectronicPrescriptionQRView()
		{
			BackgroundColor = Styles.Instance.AppColours.BackgroundColour;
			RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto);
			Padding = new Thickness(20, 10);
			// GetChildren is an iterator, so QRImage and TokenLabel are only assigned as this loop
			// enumerates it.
			foreach (var view in GetChildren())
			{
				Children.Add(view);
			}
		}

		IEnumerable<View> GetChildren()
		{
			yield return new CachedImage
			{
				Aspect = Aspect.AspectFit,
				FadeAnimationForCachedImages = true,
				Opacity = 0
			}
				.Assign(out QRImage)
				.Size(200 * Styles.FontSizeMultiplier)
				.Margin(10);

			yield return new Label
			{
				Text = "",
				Opacity = 0,
				FontSize = 14 * Styles.FontSizeMultiplier,
				FontFamily = "Semibold",
			}
				.Center()
				.TextCenter()
				.Row(1)
				.Bind("Token")
				.Assign(out TokenLabel);
		}

		public async Task<Unit> SetImage(Stream source)
		{
			// Delay for 200ms so slow devices don't do wonky animations.
			await Task.Delay(TimeSpan.FromSeconds(0.2));
			// The factory hands back the same stream object each time it is called.
			QRImage.Source = ImageSource.FromStream(() => source);

			await Task.WhenAll(
				QRImage.FadeTo(1, 250),
				TokenLabel.FadeTo(1, 250));

			return Unit.Default;
		}
	}
}
