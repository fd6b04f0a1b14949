/*
 * Builds a shadowless frame with rounded corners and a grey border, holding a grid with one
 * centred "Order Pending" label and no tap handling of its own. The constructor assigns the grid
 * to MainGrid and fills it from GetNotInCartViews, so the look is fixed once the frame is
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;
using DynamicData;
using System.Collections.Generic;
using System.Drawing;
using BraraRen.Mobile.Core.Screens.Medication.Models;
using BraraRen.Mobile.Core.Style;
using Color = Xamarin.Forms.Color;

namespace BraraRen.Mobile.Core.Screens.Medication.Views
{
  public class MedicationAlreadyInOrderButton : Frame
  {
    private Grid MainGrid;
    
    
    /// <summary>
    /// This is re-read from Styles.Instance on each access, so the border and label use whatever
    /// colour set is current when the constructor runs.
    /// </summary>
    protected Color Grey => Styles.Instance.AppColours.GreyBlue;

    public MedicationAlreadyInOrderButton()
    {
      HasShadow = false;
      CornerRadius = 8;

      BorderColor = Grey;
      
      Padding = new Thickness(8, 8);
      Content = new Grid().Assign(out MainGrid);

      MainGrid.Children.AddRange(GetNotInCartViews());
    }
    
    IEnumerable<View> GetNotInCartViews()
    {
      return new View[]
             {
               new Label {Text = "Order Pending"}
                 .TextColor(Grey)
                 .Invoke(x => x.FontSize = 14)
                 .Center()
             };
    }
  }
}
