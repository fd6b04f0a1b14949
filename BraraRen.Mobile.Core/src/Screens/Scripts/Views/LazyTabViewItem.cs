/*
 * Tab view item that carries an optional delegate returning its content view.
 */
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views;

public class LazyTabViewItem : TabViewItem
{
    public Func<View>? GetContent { get; set; }
}
