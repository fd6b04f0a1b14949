#pragma warning disable
namespace CommunityToolkit.Mvvm.ComponentModel.__Internals
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.ComponentModel;
    using System.CodeDom.Compiler;

    [EditorBrowsable(EditorBrowsableState.Never)]
     [ObsoleteAttribute("This type is not intended to be used directly by user code")]
    [GeneratedCode("CommunityToolkit.Mvvm.SourceGenerators.ObservablePropertyGenerator", "8.0.0.0")]
    [DebuggerNonUserCode]
    [ExcludeFromCodeCoverage]
    static partial class __KnownINotifyPropertyChangingArgs
    {

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs Title = new global::System.ComponentModel.PropertyChangingEventArgs("Title");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs UserInteractionDisabled = new global::System.ComponentModel.PropertyChangingEventArgs("UserInteractionDisabled");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs HeaderRequest = new global::System.ComponentModel.PropertyChangingEventArgs("HeaderRequest");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs Mode = new global::System.ComponentModel.PropertyChangingEventArgs("Mode");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs Context = new global::System.ComponentModel.PropertyChangingEventArgs("Context");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs Query = new global::System.ComponentModel.PropertyChangingEventArgs("Query");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs SessionGuid = new global::System.ComponentModel.PropertyChangingEventArgs("SessionGuid");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs SuggestionsResponse = new global::System.ComponentModel.PropertyChangingEventArgs("SuggestionsResponse");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs SelectedAddress = new global::System.ComponentModel.PropertyChangingEventArgs("SelectedAddress");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs CanSave = new global::System.ComponentModel.PropertyChangingEventArgs("CanSave");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs Label = new global::System.ComponentModel.PropertyChangingEventArgs("Label");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs Line3 = new global::System.ComponentModel.PropertyChangingEventArgs("Line3");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs UnitApartment = new global::System.ComponentModel.PropertyChangingEventArgs("UnitApartment");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs SetAsPrimary = new global::System.ComponentModel.PropertyChangingEventArgs("SetAsPrimary");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs SaveAddress = new global::System.ComponentModel.PropertyChangingEventArgs("SaveAddress");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs Subtitle = new global::System.ComponentModel.PropertyChangingEventArgs("Subtitle");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs Command = new global::System.ComponentModel.PropertyChangingEventArgs("Command");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs IsEnabled = new global::System.ComponentModel.PropertyChangingEventArgs("IsEnabled");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs NavigateTo = new global::System.ComponentModel.PropertyChangingEventArgs("NavigateTo");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs BindTo = new global::System.ComponentModel.PropertyChangingEventArgs("BindTo");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs AncestorType = new global::System.ComponentModel.PropertyChangingEventArgs("AncestorType");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs MenuItems = new global::System.ComponentModel.PropertyChangingEventArgs("MenuItems");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs LoggingOut = new global::System.ComponentModel.PropertyChangingEventArgs("LoggingOut");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs FaceId = new global::System.ComponentModel.PropertyChangingEventArgs("FaceId");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs LocationServices = new global::System.ComponentModel.PropertyChangingEventArgs("LocationServices");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs OrderItemsCount = new global::System.ComponentModel.PropertyChangingEventArgs("OrderItemsCount");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs SelectedStore = new global::System.ComponentModel.PropertyChangingEventArgs("SelectedStore");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs StoreId = new global::System.ComponentModel.PropertyChangingEventArgs("StoreId");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs Store = new global::System.ComponentModel.PropertyChangingEventArgs("Store");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs TradingHours = new global::System.ComponentModel.PropertyChangingEventArgs("TradingHours");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ObsoleteAttribute("This field is not intended to be referenced directly by user code")]
        public static readonly global::System.ComponentModel.PropertyChangingEventArgs ClosedOnPublicHolidays = new global::System.ComponentModel.PropertyChangingEventArgs("ClosedOnPublicHolidays");
    }
}
#pragma warning restore
