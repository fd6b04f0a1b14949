/*
 * Describes one playground entry: a title, a description and a factory building its control.
 */
using System;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Playground.Controls.Models;

public class ControlConfigurationDefinition
{
    public string Title { get; set; }
    public string Description { get; set; }
    public Func<View> GetControl { get; set; }
}
