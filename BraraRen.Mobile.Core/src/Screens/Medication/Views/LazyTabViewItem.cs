/*
 * TabViewItem that also stores a delegate producing its View, which callers can invoke when they
 * need the content.
 */
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Medication.Views
{
  public class LazyTabViewItem : TabViewItem
  {
    public Func<View> GetContent
    {
      get;
      set;
    }
  }
}
