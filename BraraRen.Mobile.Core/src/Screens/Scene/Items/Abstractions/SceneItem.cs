/*
 * Describes one step of a scene: its titles, navigation flags, bottom-panel settings and optional
 * delegates for response handling, validation and display conditions. SceneItem<T> adds a typed
 * Config that is created by default.
 */
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;

using Prism.Mvvm;

using System;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions
{
    public class SceneItem<T> : SceneItemBase where T: new()
    {
        /// <summary>
        /// This property hides the base object Config and has separate storage. Code that reads
        /// Config through SceneItemBase does not see this value.
        /// </summary>
        public T Config { get; set; } = new T();
    }

    public class SceneItemBase : BindableBase
    {
        public string? Identifier { get; set; }

        public string? HeadingTitle { get; set; }

        public string? Subtitle { get; set; }

        /// <summary>
        /// These delegates give titles that are computed when called, beside the fixed HeadingTitle
        /// and Subtitle.
        /// </summary>
        public Func<string?>? DynamicHeaderTitle { get; set; }

        public Func<string?>? DynamicSubTitle { get; set; }

        public object? Config { get; set; }

        /// <summary>
        /// Every step defaults to being in the back stack, allowing back navigation and showing the
        /// bottom panel with a "Continue" button.
        /// </summary>
        public bool IncludeInBackStack { get; set; } = true;

        public bool CanGoBack { get; set; } = true;

        public bool ShowBottomPanel { get; set; } = true;

        public string? BottomButtonText { get; set; } = "Continue";

        public Func<object, Task>? SetResponse { get; set; }
        
        public Func<Task<bool>>? Validate { get; set; }

        public Func<Task<bool>>? Condition { get; set; }

    }
}
