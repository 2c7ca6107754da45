/*
 * Builds the P-Card login page entirely in code, with no view logic of its own: every entry and
 * button binds by path to the binding context's properties and commands. A background image sits
 * under a scrolling nine-row grid. The private fields (contract, password) and business fields
 * (card number, client number) share rows 4 and 5. Their visibility is bound to IsBusiness, the
 * private ones through the negating converter, so only one pair shows.
 */
using Xamarin.Forms;

using TalraNix.Infrastructure.Interfaces;
using TalraNix.UI.Converters;
using TalraNix.UI.CustomControls;

using CyviTec.Common.XForms.Classes;
using CyviTec.Common.XForms.Constants;
using CyviTec.Common.XForms.CustomControls;

using BackImageButton = TalraNix.UI.UserControls.ImageButton;
using RoundedBox = RoundedBoxView.Forms.Plugin.Abstractions.RoundedBoxView;
using ExtendedLabel = CyviTec.Common.XForms.CustomControls.ExtendedLabel;

namespace CyviTec.Account.Views
{
    public partial class LoginPage : ContentPage, IView
    {
        #region [ Constants ]

        /// <summary>
        /// Each font is given as a file name plus a friendly name; the helpers below always set the
        /// two together.
        /// </summary>
        private const string BoldFontName = "HelveticaLTStd-BoldCond.otf";
        private const string BoldFriendlyFontName = "HelveticaNeue-CondensedBold";
        private const string RegularFontName = "HelveticaLTStd-Cond.otf";
        private const string RegularFriendlyFontName = "HelveticaNeue";

        #endregion [ Constants ]

        #region [ Fields ]

        /// <summary>
        /// The white box's grid column is bound to "BoxSelected", so it slides behind whichever of
        /// the two labels is selected.
        /// </summary>
        private RoundedBox BoxSelected;
        private ExtendedLabel LabelPrivate;
        private ExtendedLabel LabelBusiness;

        #endregion [ Fields ]

        #region [ Public Methods ]

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginPage"/> class.
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();
        }

        #endregion [ Public Methods ]

        #region [ Private Methods ]

        /// <summary>
        /// The sign-in label and activity indicator share a cell and both bind to
        /// ShellViewModel.IsBusy, so one replaces the other while busy.
        /// </summary>
        private void InitializeComponent()
        {
            var booleanToNotBooleanConverter = new BooleanToNotBooleanConverter();
            Resources = new ResourceDictionary();
            Resources.Add("BooleanToNotBooleanConverter", booleanToNotBooleanConverter);

            var background = new Image
            {
                Source = ImageSource.FromFile("backgroundLogin.jpg"),
                Aspect = Aspect.AspectFill
            };

            var contentGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(24) },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            // Logo
            var logo = new Image
            {
                Source = ImageSource.FromFile("pcardLogo.png"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 50, 0, 0)
            };
            Grid.SetRow(logo, 0);
            contentGrid.Children.Add(logo);

            // Back button
            var backButton = new BackImageButton
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            backButton.SetValue(BackImageButton.SourceProperty, ImageSource.FromFile("back.png"));
            backButton.SetBinding(BackImageButton.CommandProperty, new Binding("ToPreviousCommand"));
            backButton.SetValue(BackImageButton.ButtonPaddingProperty, new Thickness(20, 25, 50, 5));
            contentGrid.Children.Add(backButton);

            // Information texts
            var infosLabel = CreateBoldLabel(Translate("PCardInfosConnection"), Color.White, 14);
            infosLabel.VerticalOptions = LayoutOptions.Center;
            infosLabel.HorizontalOptions = LayoutOptions.Center;
            infosLabel.HorizontalTextAlignment = TextAlignment.Center;
            infosLabel.Margin = new Thickness(40, 0, 40, 0);
            Grid.SetRow(infosLabel, 1);
            contentGrid.Children.Add(infosLabel);

            var explanationLabel = CreateBoldLabel(Translate("PCardExplication"), Color.White, 14);
            explanationLabel.VerticalOptions = LayoutOptions.Center;
            explanationLabel.HorizontalOptions = LayoutOptions.Center;
            explanationLabel.HorizontalTextAlignment = TextAlignment.Center;
            explanationLabel.Margin = new Thickness(40, 0, 40, 0);
            Grid.SetRow(explanationLabel, 2);
            contentGrid.Children.Add(explanationLabel);

            // Private / business switch
            var switchBorder = new RoundedBox
            {
                HeightRequest = 50,
                Margin = new Thickness(40, 0, 40, 0),
                VerticalOptions = LayoutOptions.Center
            };
            switchBorder.SetValue(RoundedBox.BorderColorProperty, Color.White);
            switchBorder.SetValue(RoundedBox.BorderThicknessProperty, 2);
            switchBorder.SetValue(RoundedBox.CornerRadiusProperty, 7d);
            switchBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPrivateVisible"));
            Grid.SetRow(switchBorder, 3);
            contentGrid.Children.Add(switchBorder);

            var switchGrid = new Grid
            {
                HeightRequest = 50,
                Margin = new Thickness(40, 0, 40, 0),
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(switchGrid, 3);

            BoxSelected = new RoundedBox
            {
                HeightRequest = 50,
                BackgroundColor = Color.White,
                StyleId = "BoxSelected"
            };
            BoxSelected.SetValue(RoundedBox.CornerRadiusProperty, 7d);
            BoxSelected.SetBinding(Grid.ColumnProperty, new Binding("BoxSelected"));
            switchGrid.Children.Add(BoxSelected);

            var privateButton = new FeedbackButton();
            Grid.SetColumn(privateButton, 0);
            privateButton.SetBinding(FeedbackButton.CommandProperty, new Binding("PrivateCommand"));
            privateButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPrivateVisible"));
            LabelPrivate = CreateBoldLabel(TranslateUpperCase("Private"), ColorConstants.RegalBlue, 10);
            LabelPrivate.VerticalOptions = LayoutOptions.Center;
            LabelPrivate.HorizontalOptions = LayoutOptions.Center;
            LabelPrivate.StyleId = "LabelPrivate";
            privateButton.Content = new Grid { Children = { LabelPrivate } };
            switchGrid.Children.Add(privateButton);

            var businessButton = new FeedbackButton();
            Grid.SetColumn(businessButton, 1);
            businessButton.SetBinding(FeedbackButton.CommandProperty, new Binding("BusinessCommand"));
            LabelBusiness = CreateBoldLabel(TranslateUpperCase("Business"), Color.White, 10);
            LabelBusiness.VerticalOptions = LayoutOptions.Center;
            LabelBusiness.HorizontalOptions = LayoutOptions.Center;
            LabelBusiness.StyleId = "LabelBusiness";
            businessButton.Content = new Grid { Children = { LabelBusiness } };
            switchGrid.Children.Add(businessButton);

            contentGrid.Children.Add(switchGrid);

            // Private: contract number
            var contractLayout = new StackLayout
            {
                Margin = new Thickness(40, 0, 40, 20),
                BackgroundColor = Color.Transparent
            };
            Grid.SetRow(contractLayout, 4);
            contractLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusiness", converter: booleanToNotBooleanConverter));

            var contractLabel = CreateBoldLabel(TranslateUpperCase("PCardContractNumber"), Color.White, 14);
            contractLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            contractLabel.VerticalTextAlignment = TextAlignment.Center;
            contractLabel.LineBreakMode = LineBreakMode.WordWrap;
            contractLayout.Children.Add(contractLabel);

            var contractEntry = CreateEntry("IdContract", Translate("InsertContractId"));
            contractEntry.Keyboard = Keyboard.Text;
            contractLayout.Children.Add(contractEntry);

            contractLayout.Children.Add(CreateSeparator());
            contentGrid.Children.Add(contractLayout);

            // Private: password
            var passwordLayout = new StackLayout
            {
                Margin = new Thickness(40, 20, 40, 20),
                BackgroundColor = Color.Transparent
            };
            Grid.SetRow(passwordLayout, 5);
            passwordLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusiness", converter: booleanToNotBooleanConverter));

            var passwordLabel = CreateBoldLabel(TranslateUpperCase("Password"), Color.White, 14);
            passwordLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            passwordLabel.VerticalTextAlignment = TextAlignment.Center;
            passwordLayout.Children.Add(passwordLabel);

            var passwordEntry = CreateEntry("Password", Translate("InsertPassword"));
            passwordEntry.IsPassword = true;
            passwordLayout.Children.Add(passwordEntry);

            passwordLayout.Children.Add(CreateSeparator());

            var forgotPasswordButton = new FeedbackButton
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            forgotPasswordButton.SetBinding(FeedbackButton.CommandProperty, new Binding("ForgotPasswordCommand"));
            forgotPasswordButton.Content = CreateLinkLabel(Translate("forgotPassword"));
            passwordLayout.Children.Add(forgotPasswordButton);

            contentGrid.Children.Add(passwordLayout);

            // Business: card number
            var cardNumberLayout = new StackLayout
            {
                Margin = new Thickness(40, 0, 40, 20),
                BackgroundColor = Color.Transparent
            };
            Grid.SetRow(cardNumberLayout, 4);
            cardNumberLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusiness"));

            var cardNumberLabel = CreateBoldLabel(TranslateUpperCase("PCardNumber"), Color.White, 14);
            cardNumberLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            cardNumberLabel.VerticalTextAlignment = TextAlignment.Center;
            cardNumberLabel.LineBreakMode = LineBreakMode.WordWrap;
            cardNumberLayout.Children.Add(cardNumberLabel);

            var cardNumberEntry = CreateEntry("PCardNumber", Translate("InsertPCardNumber"));
            cardNumberEntry.Keyboard = Keyboard.Numeric;
            cardNumberLayout.Children.Add(cardNumberEntry);

            cardNumberLayout.Children.Add(CreateSeparator());
            contentGrid.Children.Add(cardNumberLayout);

            // Business: client number
            var clientNumberLayout = new StackLayout
            {
                Margin = new Thickness(40, 20, 40, 20),
                BackgroundColor = Color.Transparent
            };
            Grid.SetRow(clientNumberLayout, 5);
            clientNumberLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusiness"));

            var clientNumberLabel = CreateBoldLabel(TranslateUpperCase("ClientNumber"), Color.White, 14);
            clientNumberLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            clientNumberLabel.VerticalTextAlignment = TextAlignment.Center;
            clientNumberLayout.Children.Add(clientNumberLabel);

            var clientNumberEntry = CreateEntry("ClientNumber", Translate("InsertClientNumber"));
            Grid.SetColumn(clientNumberEntry, 0);
            clientNumberEntry.Keyboard = Keyboard.Email;
            clientNumberLayout.Children.Add(clientNumberEntry);

            clientNumberLayout.Children.Add(CreateSeparator());
            contentGrid.Children.Add(clientNumberLayout);

            // Sign in
            var loginButton = new FeedbackButton { Margin = new Thickness(40, 20, 40, 10) };
            loginButton.SetBinding(FeedbackButton.CommandProperty, new Binding("LoginCommand"));
            Grid.SetRow(loginButton, 6);

            var loginGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var loginBackground = new RoundedBox
            {
                BackgroundColor = ColorConstants.BrightSun,
                HeightRequest = 48,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            loginBackground.SetValue(RoundedBox.CornerRadiusProperty, 20d);
            loginGrid.Children.Add(loginBackground);

            var signinLabel = CreateBoldLabel(TranslateUpperCase("Signin"), ColorConstants.RegalBlue, 14);
            signinLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShellViewModel.IsBusy", converter: booleanToNotBooleanConverter));
            signinLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            signinLabel.HorizontalTextAlignment = TextAlignment.Center;
            signinLabel.VerticalTextAlignment = TextAlignment.Center;
            signinLabel.LineBreakMode = LineBreakMode.WordWrap;
            loginGrid.Children.Add(signinLabel);

            var busyIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("ShellViewModel.IsBusy"));
            loginGrid.Children.Add(busyIndicator);

            loginButton.Content = loginGrid;
            contentGrid.Children.Add(loginButton);

            // Link card
            var linkCardButton = new FeedbackButton { Margin = new Thickness(40, 0, 40, 0) };
            linkCardButton.SetBinding(FeedbackButton.CommandProperty, new Binding("ToResetPasswordPageCommand"));
            Grid.SetRow(linkCardButton, 7);
            linkCardButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusiness", converter: booleanToNotBooleanConverter));

            var linkCardLabel = CreateLinkLabel(Translate("linkPCard"));
            linkCardLabel.VerticalTextAlignment = TextAlignment.Center;
            linkCardButton.Content = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { linkCardLabel }
            };
            contentGrid.Children.Add(linkCardButton);

            // Subscribe
            var subscribeButton = new FeedbackButton { Margin = new Thickness(40, 10, 40, 40) };
            subscribeButton.SetBinding(FeedbackButton.CommandProperty, new Binding("ToSubscribePageCommand"));
            Grid.SetRow(subscribeButton, 8);

            var subscribeLabel = CreateLinkLabel(Translate("subscribePCard"));
            subscribeLabel.VerticalTextAlignment = TextAlignment.Center;
            subscribeButton.Content = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { subscribeLabel }
            };
            contentGrid.Children.Add(subscribeButton);

            var rootGrid = new Grid
            {
                Children =
                {
                    background,
                    new ScrollView { Content = contentGrid }
                }
            };

            Content = rootGrid;
        }

        /// <summary>
        /// The markup extension is run directly with no service provider, so the translated text is
        /// fixed when the page is built.
        /// </summary>
        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static string TranslateUpperCase(string key)
        {
            return (string)new TranslateUpperCaseExtension { Text = key }.ProvideValue(null);
        }

        private static ExtendedLabel CreateBoldLabel(string text, Color textColor, double fontSize)
        {
            var label = new ExtendedLabel
            {
                Text = text,
                TextColor = textColor,
                FontSize = fontSize
            };
            label.SetValue(ExtendedLabel.FontNameProperty, BoldFontName);
            label.SetValue(ExtendedLabel.FriendlyFontNameProperty, BoldFriendlyFontName);
            return label;
        }

        private static ExtendedLabel CreateLinkLabel(string text)
        {
            var label = new ExtendedLabel
            {
                Text = text,
                TextColor = ColorConstants.Periwinkle,
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };
            label.SetValue(ExtendedLabel.FontNameProperty, RegularFontName);
            label.SetValue(ExtendedLabel.FriendlyFontNameProperty, RegularFriendlyFontName);
            label.SetValue(ExtendedLabel.IsUnderlineProperty, true);
            return label;
        }

        /// <summary>
        /// Entry.Text binds two-way by default, so typed text flows back into the named
        /// binding-context property.
        /// </summary>
        private static ExtendedEntry CreateEntry(string textPath, string placeholder)
        {
            var entry = new ExtendedEntry
            {
                TextColor = Color.White,
                Placeholder = placeholder
            };
            entry.SetBinding(Entry.TextProperty, new Binding(textPath));
            entry.SetValue(ExtendedEntry.FontNameProperty, RegularFontName);
            entry.SetValue(ExtendedEntry.FriendlyFontNameProperty, RegularFriendlyFontName);
            entry.SetValue(ExtendedEntry.PlaceholderTextColorProperty, ColorConstants.Periwinkle);
            return entry;
        }

        private static Grid CreateSeparator()
        {
            return new Grid
            {
                BackgroundColor = ColorConstants.WildBlueYonder,
                HeightRequest = 2
            };
        }

        #endregion [ Private Methods ]
    }
}
