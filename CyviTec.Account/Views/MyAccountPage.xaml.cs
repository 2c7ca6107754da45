 /*
  * Builds the account page's customer details as a column of caption/value rows. It chooses one of
  * two fixed field sets from the view model's customer type. The constructor hides the navigation
  * bar, inflates the XAML and assigns the view model, and only then calls InitCustomerInfos, which
  * reads that view model to pick the field set and uses it as the binding source for every value
  * label. Each row pairs a translated caption with a label bound by property name to the view
  * model. The row set is built once, so later changes to CustomerType do not rebuild it.
  */
 using CyviTec.Account.ViewModels;
using CyviTec.DataTransferObjects.DTO;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;

namespace CyviTec.Account.Views
{
    public partial class MyAccountPage : ContentPage
    {
		/// <summary>
		/// Typed view over BindingContext: the getter casts whatever context is set, so a non-null
		/// context that is not an IViewModel makes it throw, and the setter is what hands the view
		/// model to the XAML bindings.
		/// </summary>
		public IViewModel ViewModel
		{
			get { return (IViewModel)BindingContext; }
			set { BindingContext = value; }
		}

		public MyAccountPage(MyAccountViewModel viewModel)
		{
            NavigationPage.SetHasNavigationBar(this, false);
            // InitializeComponent must run before InitCustomerInfos, since it creates
            // CustomerLayout, the container the rows are added to.
            InitializeComponent();
            // Assigned before the rows are built; if InitCustomerInfos ran first, its cast would
            // see no view model and no rows would be added.
            ViewModel = viewModel;
            InitCustomerInfos();
		}

        /// <summary>
        /// Picks the field list with the customer-type test, then for each index builds a
        /// horizontal row, sets the caption from a translation key and binds the value label to the
        /// matching view model property. If ViewModel is not a MyAccountViewModel, the as-cast
        /// yields null, both branches are skipped and CustomerLayout stays empty.
        /// </summary>
        private void InitCustomerInfos()
        {
            var viewmodel = ViewModel as MyAccountViewModel;
            // Individual customers get the 13 personal fields; any other CustomerType value,
            // including null, falls through to the 10-field company branch below.
            if (viewmodel != null && viewmodel.CustomerType == CustomerTypeEnum.Individual.CustomerTypeString())
            {
                // The bound must equal the number of switch cases: cases 0 to 12 cover i < 13
                // exactly, and an index with no case would add a row with a blank caption and an
                // unbound value.
                for (int i = 0; i < 13; i++)
                {
                    // A fixed height of 50 keeps the individual rows uniform.
                    StackLayout stacklayout = new StackLayout()
                    {
                        BackgroundColor = Color.White,
                        Orientation = StackOrientation.Horizontal,
                        HeightRequest = 50,
                    };

                    Common.XForms.CustomControls.ExtendedLabel labelType = new Common.XForms.CustomControls.ExtendedLabel()
                    {
                        TextColor = Color.FromHex("#B2B1B1"),
                        FontSize = 16,
                        FontName = "HelveticaLTStd-Cond.otf",
                        FriendlyFontName = "HelveticaNeue",
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(5),

                    };

                    // Styled like the caption, but its BindingContext is set to the view model
                    // directly, so the binding resolves even before the row is attached to the
                    // page.
                    Common.XForms.CustomControls.ExtendedLabel valueLabel = new Common.XForms.CustomControls.ExtendedLabel()
                    {
                        TextColor = Color.FromHex("#B2B1B1"),
                        FontSize = 16,
                        FontName = "HelveticaLTStd-Cond.otf",
                        FriendlyFontName = "HelveticaNeue",
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(5),
                        BindingContext = ViewModel,
                    };

                    // The index alone decides both the caption and the bound property, so
                    // reordering the cases reorders the rows on screen; for example, i = 3 yields
                    // the address row, the fourth from the top.
                    switch (i)
                    {
                        case 0:
                            // Each caption is read from the translation lookup's Result before the
                            // row is added, and the binding path beside it must match a view model
                            // property name exactly.
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("gender").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerGender");
                            break;
                        case 1:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("lastName").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerLastName");
                            break;
                        case 2:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("firstName").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerFirstName");
                            break;
                        case 3:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("address").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerAddress");
                            break;
                        case 4:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("postalCode").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerPostalCode");
                            break;
                        case 5:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("country").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerCountry");
                            break;
                        case 6:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("language").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerLanguage");
                            break;
                        case 7:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("phone").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerPhone");
                            break;
                        case 8:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("gsm").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerGSM");
                            break;
                        case 9:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("fax").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerFax");
                            break;
                        case 10:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("email").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerEmail");
                            break;
                        case 11:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("job").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerJob");
                            break;
                        case 12:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("birthDate").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerBirthDate");
                            break;
                    }
                    // Caption first and value second, so in the horizontal row the caption sits on
                    // the left.
                    stacklayout.Children.Add(labelType);
                    stacklayout.Children.Add(valueLabel);

                    CustomerLayout.Children.Add(stacklayout);
                }
            }
            else if (viewmodel != null)
            {
                // Company branch: ten indices map to cases 0 to 8 plus default, so i = 9 becomes
                // the contact-person fax row, and raising the bound would repeat that fax row for
                // each extra index instead of leaving it blank.
                for (int i = 0; i < 10; i++)
                {
                    // No HeightRequest here, so each company row sizes to its labels instead of
                    // taking the fixed 50 used for individuals.
                    StackLayout stacklayout = new StackLayout()
                    {
                        BackgroundColor = Color.White,
                        Orientation = StackOrientation.Horizontal                        
                    };

                    Common.XForms.CustomControls.ExtendedLabel labelType = new Common.XForms.CustomControls.ExtendedLabel()
                    {
                        TextColor = Color.FromHex("#B2B1B1"),
                        FontSize = 16,
                        FontName = "HelveticaLTStd-Cond.otf",
                        FriendlyFontName = "HelveticaNeue",
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(5),
                    };

                    Common.XForms.CustomControls.ExtendedLabel valueLabel = new Common.XForms.CustomControls.ExtendedLabel()
                    {
                        TextColor = Color.FromHex("#B2B1B1"),
                        FontSize = 16,
                        FontName = "HelveticaLTStd-Cond.otf",
                        FriendlyFontName = "HelveticaNeue",
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(5),
                        BindingContext = ViewModel,
                    };

                    // The company list shares the language, address, postal code and country keys
                    // with the individual list but in a different order, with language second
                    // instead of seventh.
                    switch (i)
                    {
                        case 0:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("companyName").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerCompanyName");
                            break;
                        case 1:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("language").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerLanguage");
                            break;

                        case 2:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("address").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerAddress");
                            break;

                        case 3:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("postalCode").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerPostalCode");
                            break;

                        case 4:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("country").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerCountry");
                            break;

                        case 5:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("contactPersonTitle").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerContactPersonTitle");
                            break;

                        case 6:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("contactPersonEmail").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerContactPersonEmail");
                            break;

                        case 7:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("contactPersonName").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerContactPersonName");
                            break;

                        case 8:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("contactPersonPhone").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerContactPersonPhone");
                            break;

                        // Using default rather than case 9 makes this the catch-all for every
                        // index from 9 upward.
                        default:
                            labelType.Text = Common.XForms.Classes.TranslatorManager.GetTranslation("contactPersonFax").Result;
                            valueLabel.SetBinding(Label.TextProperty, "CustomerContactPersonFax");
                            break;
                    }

                    stacklayout.Children.Add(labelType);
                    stacklayout.Children.Add(valueLabel);

                    // Adds to the same CustomerLayout as the individual branch; only one branch
                    // runs per page, so the two field sets never mix.
                    CustomerLayout.Children.Add(stacklayout);
                }
            }
        }
	}
}
