/*
 * Hosts one dashboard section as a view that keeps a shared size context from its constructor.
 * OnSectionData stores the section, lazily creates a placeholder label, shows the section
 * identifier and animates to a colour picked from the section kind. The generic subclass only
 * retypes Content for handlers with their own view type.
 */
using System;
using System.ComponentModel;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Xamarin.Forms;

using CustomerApi.Shared.Dashboard;
using BraraRen.Mobile.Core.Extensions;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    public class DashboardSectionHandler : ContentView, INotifyPropertyChanged
    {

        #region Bindable Properties

        /// <summary>
        /// Bound one-way with a null default, so Section stays null until OnSectionData or a
        /// binding sets it.
        /// </summary>
        public static readonly BindableProperty SectionProperty = BindableProperty.Create(nameof(Section), typeof(DashboardSection), typeof(DashboardSectionHandler), default(DashboardSection), defaultBindingMode: BindingMode.OneWay);

        public DashboardSection Section
        {
            get { return (DashboardSection)GetValue(SectionProperty); }
            set { SetValue(SectionProperty, value); }
        }

        #endregion

        #region Lifecycle

        public DashboardSectionHandler(DashboardStackContext context)
        {
            this.Context = context;
        }

        public DashboardStackContext Context { get; set; }

        #endregion

        #region Methods

        public string SectionIdentifier
        {
            get
            {
                // Reads through Section, so this throws a NullReferenceException if called before
                // any section is set.
                return Section.SectionIdentifier;
            }
        }

        public virtual async Task OnSectionData(DashboardSection section)
        {
            this.Section = section;

            // Seeding with the kind's hash code makes sections of the same kind get the same
            // colour.
            var r = new Random(section.SectionKind.GetHashCode());

            // The view is created on the first call only, and later calls update the existing
            // view.
            if (this.Content == null)
            {
                this.Content = CreateEmptyContent();
            }
            if (this.Content is Label l)
            {
                l.Text = section.SectionIdentifier;

                var colours = new[] { Color.Red, Color.Green, Color.Blue, Color.Yellow };
                // r.Next(0, 4) returns 0 to 3, the indexes of the four colours, and the animation
                // starts from the handler's own background colour.
                this.ColorTo(this.BackgroundColor, colours[r.Next(0, 4)], x => this.Content.BackgroundColor = x, 1000, default);

            }

        }
        protected virtual View CreateEmptyContent()
        {
            return new Label()
                .Height(200)
                .FillExpandHorizontal();
        }

        #endregion
    }



    public class DashboardSectionHandler<T> : DashboardSectionHandler where T : View
    {
        protected DashboardSectionHandler(DashboardStackContext context) : base(context)
        {
        }


        public new T Content
        {
            // A non-null Content of another view type makes this cast throw an
            // InvalidCastException.
            get => (T)base.Content;
            set => base.Content = value;
        }
    }

    public class DashboardStackContext
    {
        public double Height { get; set; }

        public double Width { get; set; }
    }
}
