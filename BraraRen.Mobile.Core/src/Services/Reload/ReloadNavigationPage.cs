/*
 * Declares two class-level marker attributes, one carrying a name and value pair, and an empty
 * navigation page that implements the IRegisterAsSelf marker.
 */
using System;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Controls.NavigationPage;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Services.Reload
{
    /// <summary>
    /// AllowMultiple lets one class carry several name and value pairs; nothing here rejects
    /// duplicate names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ReloadParameter : Attribute
    {
        public ReloadParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ReloadInNavigation : Attribute
    {
    }
    /// <summary>
    /// Adds no behaviour beyond BaseNavigationPage.
    /// </summary>
    public class ReloadNavigationPage : BaseNavigationPage, IRegisterAsSelf
    {
        public ReloadNavigationPage()
        {
        }
    }
}
