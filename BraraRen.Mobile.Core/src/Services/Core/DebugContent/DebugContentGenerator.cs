/*
 * Builds a debug screen for a view model by reflecting over the public properties its own class
 * declares and turning each into a control chosen by its type. An optional caller callback is
 * tried first for each property, and the type checks run in a fixed order, so the first branch
 * that matches decides the control. The rows are stacked under a header in a three-row grid, which
 * starts invisible and fades in shortly after it is returned. The shared container is also used to
 * list registered pages, offer them in a chooser dialog and navigate to the chosen one.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DryIoc;
using Microsoft.Extensions.DependencyInjection;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Style;
using NodaTime;
using NodaTime.Text;
using Prism.Navigation;
using Prism.Services;
using Serilog;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using View = Xamarin.Forms.View;
using DataTemplate = Xamarin.Forms.DataTemplate;

using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using AppTheme = Xamarin.Essentials.AppTheme;
using CachedImage = FFImageLoading.Forms.CachedImage;
using System.Windows.Input;
using BraraRen.Mobile.Core.Controls.Card;
using System.Collections;
using BraraRen.Mobile.Core.Controls;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Behaviors;

namespace BraraRen.Mobile.Core.Services.Core.DebugContent
{
    /// <summary>
    /// The logger comes from the base class, the container provides page registrations, dialogs and
    /// navigation, and the humanising helper labels every generated control.
    /// </summary>
    public class DebugContentGenerator : ServiceBase<DebugContentGenerator>, IDebugContentGenerator
    {
        /// <summary>
        /// Queried only by GoToAny, both to enumerate registrations and to resolve the dialog and
        /// navigation services.
        /// </summary>
        private readonly IContainer _container;
        private readonly IAppInfo _appInfo;
        Random r = new Random();
        public DebugContentGenerator(Lazy<ILogger> loggerFactory, IAppInfo appInfo, IContainer container)
            : base(loggerFactory)
        {
            _appInfo = appInfo;
            _container = container;
        }

        /// <summary>
        /// For each property, maybeCustomMatch receives the viewModel argument, the PropertyInfo
        /// and the value read from the page's view model, and a non-null result is used in place of
        /// the default control for that property.
        /// </summary>
        public View GenerateDebugContentForViewModel<TPage, TViewModel>(TPage page, TViewModel viewModel,
            Func<TViewModel, PropertyInfo, object, View> maybeCustomMatch = null)
            where TPage : BasePage<TViewModel>
            where TViewModel : ViewModelBase
        {
            // This replaces the colour set on the shared Styles singleton for the whole app, not
            // only this page, and then gives the page that singleton's implicit styles.
            BraraRen.Mobile.Core.Style.Styles.Instance.AppColours = new StandardAppColourSet();
            page.Resources = BraraRen.Mobile.Core.Style.Styles.Instance.Implicit;

            // TPage is constrained to BasePage, but this runtime check still decides the outcome:
            // a page without IHaveViewModel gets a single explanatory label instead of the debug
            // UI.
            if (page is not IHaveViewModel basePage)
            {
                return new Label { Text = $"{page} is not an IViewFor" };
            }

            // Reflection, reading values and the date setter all use the page's view model, while
            // the custom callback and the header use the viewModel argument, so the two can
            // differ.
            var vm = basePage.ViewModel;

            // DeclaredOnly drops properties inherited from ViewModelBase or any other base class,
            // and reflection does not guarantee an order, so row order follows whatever
            // GetProperties returns.
            var publicProperties = vm.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

            var sl = new StackLayout
            {
                Spacing = 18,
                BackgroundColor=Color.FromHex("F4F4F4"),
            };

            // The fluent Padding call returns the same layout, so sl and vs refer to one
            // StackLayout.
            var vs = sl.Padding(20, 20);

            foreach (var p in publicProperties)
            {
                // Every getter is called here, even for properties a custom match will handle, so
                // a getter that throws stops the whole build.
                var value = p.GetValue(vm);
                var view = maybeCustomMatch?.Invoke(viewModel, p, value);

                if (view is not null)
                {
                    vs.Children.Add(view);
                    continue;
                }

                View defaultView;

                var valueObject = value;
                // Command properties become buttons whose text removes every "Command" in the name
                // before humanising, e.g. "LoginCommand" becomes "Login".
                if (p.PropertyType.ImplementsServiceType(typeof(ICommand)))
                {
                    var button = new Button
                    {
                        AutomationId = ToHumanString(p.Name.Replace("Command", "")),
                        BackgroundColor = Color.FromHex("#00A550"),
                        CornerRadius = 6,
                        Text = ToHumanString(p.Name.Replace("Command", "")),
                        Command = (ICommand)valueObject
                    };

                    defaultView = button.AsyncWrapped();
                }
                //Property is a STRING and it is NOT a setter OR it it a Json string
                else if (p.PropertyType == typeof(string) && !p.CanWrite || p.Name.EndsWith("json", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The heading shows the upper-cased name, and the second label binds its Text
                    // to the property by name against the binding context the view inherits.
                    StackLayout stackLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            new Label
                            {
                                Text=ToHumanString(p.Name).ToUpper(),
                                FontSize=12,
                            }.CenterVertical(),
                            new Label
                            {
                                FontSize=8,
                            }.Bind(p.Name).CenterVertical().FillExpand()
                        }
                    };
                    defaultView = stackLayout;
                }
                //Property is a STRING and it is a setter
                else if (p.PropertyType == typeof(string) &&
                         p.CanWrite)
                {
                    // Only writable strings reach this branch. The entry is masked when the name
                    // contains "password" and gets the email keyboard when it contains "email",
                    // both ignoring case.
                    StackLayout stackLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Spacing = 4,
                        Children =
                        {
                            new Label
                            {
                                Text=ToHumanString(p.Name).ToUpper(),
                                FontSize=12,
                            }.CenterVertical(),
                            new StandardEntry
                            {
                                PlaceholderColor=Color.FromHex("#153D59").MultiplyAlpha(0.6),
                                CornerRadius=6,
                                BorderThickness=1,
                                Padding=new Thickness(10,12),
                                Placeholder= ToHumanString(p.Name),
                                IsPassword = p.Name.Contains("password", StringComparison.InvariantCultureIgnoreCase),
                                Keyboard = p.Name switch
                                {
                                    _ when p.Name.Contains("email", StringComparison.InvariantCultureIgnoreCase) => Keyboard.Email,
                                    _ => Keyboard.Default,
                                },
                            }.Bind(p.Name).InShadow(out var sv).CenterVertical().FillExpand()
                        }
                    };

                    defaultView = stackLayout;
                }
                //Property is a BOOL (nullable)
                else if (p.PropertyType == typeof(bool) ||
                         p.PropertyType == typeof(bool?))
                {
                    var stackLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label
                            {
                                Text=ToHumanString(p.Name)+":",
                            }.CenterVertical(),
                            new Switch
                            {
                                OnColor=Color.FromHex("#00A550"),
                            }.Bind(p.Name).CenterVertical().Right()
                        }
                    };
                    defaultView = stackLayout;
                }
                //Property is a writable NUMERIC (nullable)
                else if ((p.PropertyType == typeof(double) ||
                          p.PropertyType == typeof(double?)) && p.CanWrite)
                {
                    var stackLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label
                            {
                                Text=ToHumanString(p.Name)+":",
                            }.CenterVertical().FillExpand(),
                            new Entry
                            {
                                Keyboard=Keyboard.Numeric
                            }.Bind(p.Name).CenterVertical().Right(),
                        }
                    };
                    defaultView = stackLayout;
                }
                //Property is a writable NUMERIC (nullable)
                else if ((p.PropertyType == typeof(int) ||
                          p.PropertyType == typeof(int?)) && p.CanWrite)
                {
                    var stackLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label
                            {
                                Text=ToHumanString(p.Name)+":",

                            }.CenterVertical().FillExpand(),
                            new Entry
                            {
                                Keyboard=Keyboard.Numeric
                            }.Bind(p.Name).CenterVertical().Right(),
                        }
                    };
                    defaultView = stackLayout;
                }
                //Property is a DATE
                else if (p.PropertyType == typeof(LocalDate))
                {
                    // The invariant dd/MM/yyyy pattern fits the ten-character mask used below, so
                    // only a complete masked value can parse.
                    var datePattern = LocalDatePattern.CreateWithInvariantCulture("dd/MM/yyyy");
                    StackLayout stackLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Spacing = 4,
                        Children =
                        {
                            new Label
                            {
                                Text=ToHumanString(p.Name).ToUpper(),
                                FontSize=12,
                            }.CenterVertical(),
                            new Grid
                            {
                                Children =
                                {
                                    new StandardEntry
                                    {
                                        // The text is formatted once from the value read at build
                                        // time and is not bound, so later changes in the view
                                        // model do not show in this entry.
                                        Placeholder=p.Name.ToHumanString(),
                                        Text=datePattern.Format((LocalDate)value),
                                        Behaviors =
                                        {
                                            new MaskedBehavior
                                            {
                                                Mask="XX/XX/XXXX"
                                            }
                                        }
                                    }.Invoke(x =>
                                    {
                                        x.Focused +=(sender, args) =>
                                        {
                                        };
                                        x.TextChanged += (sender, args) =>
                                        {
                                            // Null text is treated as empty, which fails to parse.
                                            // A partial entry such as "05/1" also fails, which
                                            // leaves the property untouched while the user is
                                            // still typing.
                                            var result = datePattern.Parse(args.NewTextValue ?? "");
                                            if (result.Success && p.CanWrite)
                                            {
                                                // The write goes through reflection on the page's
                                                // view model and only follows a successful parse;
                                                // read-only dates can be edited on screen but are
                                                // never written back.
                                                p.SetValue(vm, result.Value);
                                            }
                                        };
                                    })
                                }
                            }
                        }
                    };
                    defaultView = stackLayout;
                }
                else if (p.PropertyType.ImplementsServiceType( typeof(IEnumerable)))
                {
                    var sl1 = new StackLayout();
                    sl1.Children.Add(new Label
                    {
                        Text=p.Name.ToHumanString(),
                    }.Center());
                    var col = new CollectionView
                    {
                        BackgroundColor = Styles.Instance.AppColours.SELREFENGrassLight,
                    }
                    .Bind(ItemsView.ItemsSourceProperty, p.Name)
                    .Invoke(x =>
                    {
                        // Only the first generic argument is used as the item type, e.g. the key
                        // type for a dictionary, and non-generic enumerables such as arrays have
                        // none, so they get no selection binding.
                        var type = p.PropertyType.GetGenericArguments().FirstOrDefault();
                        if (type == null)
                        {
                            return;
                        }

                        // Unlike the outer scan, this searches all public properties, inherited
                        // ones included, for a name starting with "Selected" whose type is the
                        // item type or has it as its first generic argument. The first match wins.
                        var sel = vm.GetType()
                            .GetProperties()
                            .FirstOrDefault(p => (p.PropertyType == type || p.PropertyType.IsGenericType && p.PropertyType.GenericTypeArguments[0] == type) && p.Name.StartsWith("Selected"));

                        if (sel != null)
                        {
                            Logger.Information("Selection property is {Property}", sel);
                            // The selected item is bound to that property by name, with single
                            // selection turned on only when such a property exists.
                            x.Bind(SelectableItemsView.SelectedItemProperty, sel.Name);
                            x.SelectionMode = SelectionMode.Single;
                        }
                    });

                    sl1.Children.Add(col);
                    // The section is placed at the top so it does not stretch to fill the stack.
                    defaultView = sl1.Top();

                }
                else
                {
                    // Any property type not matched above is listed with its name and type, so it
                    // stays visible on the debug screen.
                    defaultView = new Label
                    {
                        Text = $"No case to handle property '{p.Name}' of type '{p.PropertyType}'",
                        FontSize = 14,
                    };
                }

                vs.Children.Add(defaultView);
            }

            // The expanding filler takes up the leftover space and keeps the rows packed at the
            // top.
            vs.Children.Add(new BoxView().FillExpandVertical());


            // The fixed rows are 50 and 100 units high and the scrolling content takes the rest.
            // The corner image spans rows 0 and 1 behind the header.
            var gr = new Grid
            {
                BackgroundColor = IsDarkTheme ? Color.Black : Color.White,
                RowDefinitions = { new RowDefinition { Height = 50 }, new RowDefinition { Height = 100 }, new RowDefinition { Height = GridLength.Star } },
                RowSpacing = 0,
                Children =
                {
                    new CachedImage
                    {
                        // The scale and offsets push the pattern partly off the top-right corner.
                        Scale = 1.6,
                        TranslationX = -25,
                        TranslationY = 30,
                        Source = Images.CornerPattern,
                    }.Top().Right().Row(0,2),
                    new BoxView
                    {
                        BackgroundColor  = Color.White.MultiplyAlpha(0.5),
                    }.FillExpandHorizontal().Row(0),
                    new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                        },
                        Children =
                        {
                            new MagicDebugHeader(viewModel).Row(0).Top().Left(),
                            new Label
                            {
                                FontSize = 28,
                                Text="[DBG]: "+ToHumanString(vm.GetType().Name.Replace("ViewModel", "")),
                            }.Row(1).Left(),
                        },
                    }.Margin(20, 4).Row(1),
                    new ScrollView
                    {
                        Content = vs.FillExpand()
                    }.Row(2)
                }
            };

            // The grid is returned fully transparent, so it is invisible until the delayed fade
            // below runs.
            gr.Opacity = 0;

            // The delay is not awaited, so the method returns at once and the fade to full opacity
            // starts about half a second later.
            Task.Delay(TimeSpan.FromSeconds(0.5)).ContinueWith(async _ =>
            {
                await gr.FadeTo(1);
            });

            return gr.FillExpandVertical();
        }

        /// <summary>
        /// Reads the static Essentials theme rather than the injected app info, and any exception
        /// from that read is treated as the light theme.
        /// </summary>
        public bool IsDarkTheme
        {
            get
            {
                try
                {
                    return global::Xamarin.Essentials.AppInfo.RequestedTheme == AppTheme.Dark;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Pages qualify when their registered implementation subclasses ContentPage and has no
        /// HideFromGoto attribute. Registrations are grouped by full type name and the one with the
        /// highest FactoryRegistrationOrder is kept, so each page is offered once.
        /// </summary>
        async Task GoToAny()
        {
            var registrations = _container.GetServiceRegistrations()
                .Where(x => x.ImplementationType?.IsSubclassOf(typeof(ContentPage)) ?? false)
                .Where(x => x.ImplementationType.GetCustomAttribute<HideFromGotoAttribute>() == null)
                .GroupBy(x => x.ImplementationType.FullName)
                .Select(x => x.OrderByDescending(y => y.FactoryRegistrationOrder).First())
                .ToList();

            var s = "";

            var dialogs = _container.GetService<IPageDialogService>();
            // A choice whose ServiceType is null counts as no selection, and the method returns
            // without navigating.
            var choice = await dialogs.Choose("where to?", registrations, x => x.ImplementationType.Name);
            if (choice.ServiceType is not null)
            {
                s = choice.ImplementationType?.Name;
            }

            if (string.IsNullOrWhiteSpace(s)) return;
            // The navigation key is the class's simple Name, not its full name, so two pages with
            // the same name in different namespaces lead to the same target.
            await _container.GetService<INavigationService>().NavigateAsync(s);
        }

        /// <summary>
        /// Public wrapper over the string extension, used for every label, placeholder and heading
        /// in the generated screen.
        /// </summary>
        public string ToHumanString(string s)
        {
            return s.ToHumanString();
        }
    }
}
