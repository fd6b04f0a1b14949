/*
 * Shows a green-backed image 100 high at double scale with clipping turned off, so it can spread
 * past its bounds. The image type stores the information reported by each successful load.
 */
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Playground.Controls.Parallax;


public class LoadingView : ContentView
{
    public CachedImageWithImageInformationA Image;
    public LoadingView()
    {
        Content = new CachedImageWithImageInformationA().Assign(out Image);
        IsClippedToBounds = false;
        Image.BackgroundColor = Color.Green;
        Image.Aspect = Aspect.AspectFill;
        Image.Height(100);
        Image.Scale = 2;
        Image.CenterVertical();
        Image.Source = "/Users/devuser/Source/brararen-mobile/src/Mobile/BraraRen.Mobile.Core/Resources/Images/files/heart-pattern-double.png";
    }
}

public class CachedImageWithImageInformationA : FFImageLoading.Forms.CachedImage
{
    public FFImageLoading.Work.ImageInformation ImageInformation { get; set; }

    public CachedImageWithImageInformationA()
    {
        // The stored value comes from the most recent successful load.
        Success += (sender, x) => this.ImageInformation = x.ImageInformation;
    }
}
