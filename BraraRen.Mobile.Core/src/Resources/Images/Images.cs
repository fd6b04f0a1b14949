/*
 * Provides the app's image sources by name, almost all as PNG files embedded in this assembly.
 * Each property calls EmbeddedImage, which turns a base file name into a resource URI, so every
 * read builds a new source rather than returning a shared one. One image is fetched from a remote
 * address instead. Callers holding a dynamic name can use Named or ProgramImage, which go through
 * the same URI builder.
 */
using System;
using System.Reflection;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Resources.Images
{
	public static class Images
	{
		static Assembly ThisAssembly => _thisAssemblyFactory.Value;

		static readonly Lazy<Assembly> _thisAssemblyFactory = new(() => typeof(Images).Assembly);

		/// <summary>
		/// Each string is the resource file's base name, with no folder or extension; the folder
		/// and ".png" are added by EmbeddedImage.
		/// </summary>
		public static ImageSource BraraRenLogo => EmbeddedImage("logo-navheader-lg");

		public static ImageSource CornerPattern => EmbeddedImage("pattern-corner");
		public static ImageSource HowToAddToken => EmbeddedImage("how-to-add-token");

		public static ImageSource TiledPattern => EmbeddedImage("heart-pattern");

		public static ImageSource WavePattern => EmbeddedImage("wave-pattern");

		public static ImageSource RewardsCard => EmbeddedImage("rewards-card");

		public static ImageSource FirstLaunchLogo => EmbeddedImage("fl-logo");

		public static ImageSource PrimaryCornerPattern => EmbeddedImage("fl-bottom");

		public static ImageSource MyStylised => EmbeddedImage("my");

		public static ImageSource RewardsPlus => EmbeddedImage("rewards-plus");

		public static ImageSource Ribbon => EmbeddedImage("ribbon");

		public static ImageSource RibbonSimple => EmbeddedImage("ribbon-simple");

		public static ImageSource Wallet => EmbeddedImage("wallet");

		public static ImageSource Card => EmbeddedImage("card");

		public static ImageSource Store => EmbeddedImage("store");
		
		public static ImageSource Present => EmbeddedImage("present");

		public static ImageSource CornerBottomLeft => EmbeddedImage("twcm-cnr-bottom-left");

		public static ImageSource CornerTopRight => EmbeddedImage("twcm-cnr-top-right");

		public static ImageSource CornerTopRightSmall => EmbeddedImage("twcm-cnr-top-right-small");

		public static ImageSource RewardsPlusWhite => EmbeddedImage("rewards-plus-white");
		public static ImageSource RatingStarEmpty => EmbeddedImage("star-empty");
		
		public static ImageSource RatingStarFilled => EmbeddedImage("star-filled");
		
		public static ImageSource ClickAndCollect => EmbeddedImage("Click-Collect");
		public static ImageSource FreeDelivery => EmbeddedImage("Free-delivery");
		
		/// <summary>
		/// Unlike the other images, this one is loaded over the network from a fixed absolute URI
		/// rather than from the assembly, so it needs connectivity to appear.
		/// </summary>
		public static ImageSource RatingsTrustMark =>
		    ImageSource.FromUri(new Uri("https://cdn.pharmacy-shop.example/assets/bazaarvoice_trustmark.png"));
        
		public static ImageSource GenericMedication => EmbeddedImage("generic-medication-image");

		public static ImageSource Ndss => EmbeddedImage("ndss");
		/// <summary>
		/// The kind is spliced into the name, so ProgramImage("x") resolves the resource
		/// "program-x.png"; nothing checks that such a resource exists.
		/// </summary>
		public static ImageSource ProgramImage(string kind) => EmbeddedImage($"program-{kind}");

		/// <summary>
		/// Public route for callers that only have a name at runtime. It returns the concrete
		/// EmbeddedResourceImageSource type rather than ImageSource.
		/// </summary>
		public static EmbeddedResourceImageSource Named(string name) => EmbeddedImage(name);

		static EmbeddedResourceImageSource EmbeddedImage(string name) =>
			new EmbeddedResourceImageSource(new Uri($"resource://BraraRen.Mobile.Core.Resources.Images.files.{name}.png",
			UriKind.Absolute));
		
	}
}
