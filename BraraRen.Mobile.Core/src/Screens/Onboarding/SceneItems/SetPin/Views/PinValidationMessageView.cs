/*
 * Label that shows one ValidationRule taken from its binding context. The text binds to
 * Description, and the colour binds to State, mapped to the app's primary, accent or red colour
 * for Indeterminate, Passed and Failed.
 */
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SetPin.Views
{
    public class PinValidationMessageView : Label
    {
        public PinValidationMessageView()
        {
            FontSize = 14;
            FontFamily = "Regular";

            this.Bind(nameof(ValidationRule.Description));
            this.Bind(TextColorProperty, nameof(ValidationRule.State), mode: BindingMode.OneWay, convert: (ValidationState s) => ColorForState(s));
        }

        /// <summary>
        /// Any other state value throws, so a new ValidationState member needs a case here.
        /// </summary>
        Color ColorForState(ValidationState s) => s switch
        {
            ValidationState.Indeterminate => Styles.Instance.AppColours.Primary,
            ValidationState.Passed => Styles.Instance.AppColours.Accent,
            ValidationState.Failed => Styles.Instance.AppColours.SELREFENRed,
            _ => throw new System.Runtime.CompilerServices.SwitchExpressionException(s)
        };
    }
}
