/*
 * Base for tappable dashboard cards. SetData stores a DashboardElement as the BindingContext. A
 * tap runs TappedCommand, which finds the nearest ancestor bound to a DashboardViewModel and
 * passes the element to that view model's ActionSummaryCardTappedCommand.
 */
using System.Reactive.Linq;
using System.Windows.Input;
using CustomerApi.Shared.Dashboard;
using BraraRen.Mobile.Core.Controls.Card;
using Prism.Commands;
using ReactiveUI;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    public class DashboardActionCardView : GridCardView
    {
        public ICommand TappedCommand { get; set; }

        public DashboardActionCardView() : base(20)
        {
            TappedCommand = new DelegateCommand(Tapped);
        }

        public DashboardActionCardView(int margin) : base(margin)
        {
            TappedCommand = new DelegateCommand(Tapped);
        }

        /// <summary>
        /// Assumes SetData ran with a DashboardElement; any other BindingContext makes this cast
        /// fail.
        /// </summary>
        public virtual string CurrentElementIdentifier => ((DashboardElement)BindingContext).ElementIdentifier;
        public virtual void SetData(DashboardElement summary) => BindingContext = summary;

        /// <summary>
        /// Walks up the Parent chain and returns the first DashboardViewModel found, or null if the
        /// card is not placed under one.
        /// </summary>
        protected DashboardViewModel GetParentViewModel()
        {
            Element parent = Parent;
            while (parent != null)
            {
                if (parent.BindingContext is DashboardViewModel dashboardParent)
                {
                    return dashboardParent;
                }
                parent = parent.Parent;
            }

            return null;
        }

        protected virtual void Tapped()
        {
            var dashboardVm = GetParentViewModel();

            if (dashboardVm != null)
            {
                // InvokeCommand runs the command with BindingContext only when it can execute;
                // with no dashboard ancestor, the tap is ignored.
                Observable.Return(BindingContext).InvokeCommand(dashboardVm.ActionSummaryCardTappedCommand);
            }
        }
    }
}
