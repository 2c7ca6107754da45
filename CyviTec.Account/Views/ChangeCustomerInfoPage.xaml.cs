/*
 * Builds the customer-details edit form in code rather than in markup. The constructor hides the
 * navigation bar, loads the XAML, stores the view model as the binding context, and only then
 * calls InitCustomerInfos, because that method reads the view model. InitCustomerInfos picks one
 * of two field lists from the view model's customer type and appends one horizontal row per field
 * to CustomerLayout. Each row pairs a translated caption with an entry bound to a view-model
 * property by name. The switch on the loop index decides the caption key, the bound property and
 * the keyboard for each row, so the case order is the on-screen order.
 */
using CyviTec.Common.XForms.CustomControls;
using TalraNix.Infrastructure.Interfaces;
using CyviTec.DataTransferObjects.DTO;
using Xamarin.Forms;
using CyviTec.Common.XForms.Classes;
using CyviTec.Account.ViewModels;

namespace CyviTec.Account.Views
{
    public partial class ChangeCustomerInfoPage : ContentPage
    {
        /// <summary>
        /// Typed wrapper over BindingContext, so the page and every entry created below share one
        /// object. The getter uses a direct cast, so a BindingContext that is not an IViewModel
        /// throws InvalidCastException, while a null context returns null.
        /// </summary>
        public IViewModel ViewModel
        {
            get { return (IViewModel)this.BindingContext; }
            set { this.BindingContext = value; }
        }

        /// <summary>
        /// The order of the steps below matters: InitCustomerInfos needs both the XAML-created
        /// CustomerLayout and the assigned view model.
        /// </summary>
        public ChangeCustomerInfoPage(ChangeCustomerInfoViewModel viewModel)
        {
            // Hides the bar of any NavigationPage this page is pushed onto, so the page is shown
            // without the standard navigation header.
            NavigationPage.SetHasNavigationBar(this, false);
            // Must run before InitCustomerInfos, because it creates the named elements from the
            // XAML, including the CustomerLayout that the rows are added to.
            InitializeComponent();
            // Must come before InitCustomerInfos, which casts this value and copies it into each
            // entry's BindingContext; if it is set later, no rows are built.
            this.ViewModel = viewModel;
            this.InitCustomerInfos();
        }

        /// <summary>
        /// Appends every row once and never clears CustomerLayout, so it relies on being called a
        /// single time from the constructor. If the view model is not a
        /// ChangeCustomerInfoViewModel, the method adds nothing and the form stays empty.
        /// </summary>
        private void InitCustomerInfos()
        {
            // The `as` cast yields null instead of throwing, which the following check turns into
            // an empty form.
            var viewModel = this.ViewModel as ChangeCustomerInfoViewModel;
            if (viewModel != null)
            {
                // Compares the customer-type string against the string form of the Individual enum
                // value. Any other value, including null, takes the company branch below.
                if (viewModel.CustomerType == CustomerTypeEnum.Individual.CustomerTypeString())
                {
                    // Fifteen rows for individuals: indexes 0 to 13 each have a case, and index 14
                    // falls to the default, the birth-date row.
                    for (int i = 0; i < 15; i++)
                    {
                        //Layout
                        StackLayout infoLayout = new StackLayout
                        {
                            BackgroundColor = Color.White,
                            Orientation = StackOrientation.Horizontal,
                            HeightRequest = 50
                        };

                        // Caption for the row. FillAndExpand vertically with centred text keeps it
                        // vertically aligned inside the 50-unit row height.
                        ExtendedLabel customerInfoLabel = new ExtendedLabel
                        {
                            TextColor = Color.FromHex("#B2B1B1"),
                            FontSize = 16,
                            FontName = "HelveticaLTStd-Cond.otf",
                            FriendlyFontName = "HelveticaNeue",
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            Margin = 5
                        };

                        // Input for the row. Horizontal FillAndExpand lets the entry take the
                        // width the caption leaves over. BindingContext is set explicitly to the
                        // page's view model, and the binding paths set below are resolved against
                        // it.
                        ExtendedEntry customerInfoEntry = new ExtendedEntry
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start,
                            VerticalOptions = LayoutOptions.Center,
                            Margin = 5,
                            TextColor = Color.FromHex("#B2B1B1"),
                            FontName = "HelveticaLTStd-Cond.otf",
                            FriendlyFontName = "HelveticaNeue",
                            FontSize = 16,
                            Keyboard = Keyboard.Text,
                            BackgroundColor = Color.Transparent,
                            BindingContext = ViewModel
                        };

                        // Maps the row index to a translation key, a view-model property path and,
                        // for some rows, a non-default keyboard. Reordering the cases reorders the
                        // form.
                        switch (i)
                        {
                            case 0:
                                // `.Result` waits synchronously for each translation lookup, so
                                // the rows are built one lookup at a time before the constructor
                                // returns.
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("gender").Result;
                                // The path is resolved by name against the entry's BindingContext,
                                // so it must match a ChangeCustomerInfoViewModel property exactly.
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerGender"));
                                break;
                            case 1:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("lastName").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerLastName"));
                                break;
                            case 2:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("firstName").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerFirstName"));
                                break;
                            case 3:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("address").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerAddress"));
                                break;
                            case 4:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("number").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerAddressNumber"));
                                break;
                            case 5:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("postalCode").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerPostalCode"));
                                break;
                            case 6:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("city").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerCity"));
                                break;
                            case 7:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("country").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerCountry"));
                                break;
                            case 8:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("language").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerLanguage"));
                                break;
                            case 9:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("phone").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerPhone"));
                                // Phone, GSM and fax rows replace the default text keyboard with a
                                // numeric one. Only the on-screen keyboard changes; nothing here
                                // checks the value.
                                customerInfoEntry.Keyboard = Keyboard.Numeric;
                                break;
                            case 10:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("gsm").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerGSM"));
                                customerInfoEntry.Keyboard = Keyboard.Numeric;
                                break;
                            case 11:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("fax").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerFax"));
                                customerInfoEntry.Keyboard = Keyboard.Numeric;
                                break;
                            case 12:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("email").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerEmail"));
                                // The email row gets the email keyboard. Like the other keyboard
                                // changes, it does not restrict what can be typed.
                                customerInfoEntry.Keyboard = Keyboard.Email;
                                break;
                            case 13:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("job").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerJob"));
                                break;
                            // Reached only for i = 14, the last pass of the 15-row loop, so the
                            // birth-date row is always the final row.
                            default:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("birthDate").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerBirthDate"));
                                break;
                        }

                        // The caption is added before the entry, so in the horizontal layout the
                        // caption sits on the left and the entry on the right.
                        infoLayout.Children.Add(customerInfoLabel);
                        infoLayout.Children.Add(customerInfoEntry);
                        // Rows are stacked in loop order, so index 0 (gender) is the top row.
                        CustomerLayout.Children.Add(infoLayout);
                    }
                }
                else
                {
                    // Twelve rows for non-individual customers: indexes 0 to 10 have cases, and
                    // index 11 falls to the default, the contact fax row.
                    for (int i = 0; i < 12; i++)
                    {
                        //Layout
                        StackLayout infoLayout = new StackLayout
                        {
                            BackgroundColor = Color.White,
                            Orientation = StackOrientation.Horizontal,
                            HeightRequest = 50
                        };

                        ExtendedLabel customerInfoLabel = new ExtendedLabel
                        {
                            TextColor = Color.FromHex("#B2B1B1"),
                            FontSize = 16,
                            FontName = "HelveticaLTStd-Cond.otf",
                            FriendlyFontName = "HelveticaNeue",
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            Margin = 5
                        };

                        // Same styling as the individual branch except HorizontalOptions is Start,
                        // so here the entry is sized to its content instead of filling the row's
                        // remaining width.
                        ExtendedEntry customerInfoEntry = new ExtendedEntry
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start,
                            VerticalOptions = LayoutOptions.Center,
                            FontName = "HelveticaLTStd-Cond.otf",
                            FriendlyFontName = "HelveticaNeue",
                            FontSize = 16,
                            TextColor = Color.FromHex("#B2B1B1"),
                            Margin = 5,
                            Keyboard = Keyboard.Text,
                            BackgroundColor = Color.Transparent,
                            BindingContext = ViewModel
                        };

                        // The company order differs from the individual one: language and house
                        // number come before address, and the contact-person fields close the
                        // list.
                        switch (i)
                        {
                            case 0:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("companyName").Result;
                                // Only this branch binds CustomerCompanyName and the
                                // CustomerContactPerson* properties; the individual branch uses
                                // the personal-name, phone and birth-date properties instead.
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerCompanyName"));
                                break;
                            case 1:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("language").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerLanguage"));
                                break;
                            case 2:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("number").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerAddressNumber"));
                                break;
                            case 3:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("address").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerAddress"));
                                break;
                            case 4:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("postalCode").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerPostalCode"));
                                break;
                            case 5:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("city").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerCity"));
                                break;
                            case 6:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("country").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerCountry"));
                                break;
                            case 7:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("contactPersonTitle").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerContactPersonTitle"));
                                break;
                            case 8:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("contactPersonEmail").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerContactPersonEmail"));
                                // The contact email row uses the email keyboard, matching the
                                // email row of the individual form.
                                customerInfoEntry.Keyboard = Keyboard.Email;
                                break;
                            case 9:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("contactPersonName").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerContactPersonName"));
                                break;
                            case 10:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("contactPersonPhone").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerContactPersonPhone"));
                                // The contact phone row uses the numeric keyboard. This default
                                // row is text only unless a case changes it.
                                customerInfoEntry.Keyboard = Keyboard.Numeric;
                                break;
                            // Reached only for i = 11, the last pass of the 12-row loop, which
                            // makes contact fax the final row and gives it the numeric keyboard as
                            // well.
                            default:
                                customerInfoLabel.Text = TranslatorManager.GetTranslation("contactPersonFax").Result;
                                customerInfoEntry.SetBinding(ExtendedEntry.TextProperty, new Binding("CustomerContactPersonFax"));
                                customerInfoEntry.Keyboard = Keyboard.Numeric;
                                break;
                        }

                        // Same assembly as the individual branch: caption left, entry right.
                        infoLayout.Children.Add(customerInfoLabel);
                        infoLayout.Children.Add(customerInfoEntry);
                        // Appends the finished row to the shared container. The layout is never
                        // cleared, so a second call would show every field twice.
                        CustomerLayout.Children.Add(infoLayout);
                    }
                }
            }
        }
    }
}
