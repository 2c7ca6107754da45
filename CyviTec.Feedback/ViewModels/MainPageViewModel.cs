/*
 * Backs the feedback form: it collects an e-mail address, a free text and an optional picture,
 * checks them and sends them with FeedBackOperations.SendFeedback. The model and its view share
 * the translated "FreeEntry" placeholder: the view writes it into the editor, and this model
 * treats a text equal to it as no feedback and clears it when Focused turns true. The picture
 * commands raise ShowAddMediaPopUpExecuted, which the view answers by opening or closing its
 * pop-up depending on ShowPicturePopUp. A chosen photo is read into a byte array and shown through
 * Picture, and after a completed send SendFeedbackExecuted lets the view switch cards. LoadData
 * has to finish before the placeholder checks work, because _textFreeEntry is null until then.
 */
namespace CyviTec.Feedback.ViewModels
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using CyviTec.Common.XForms.Classes;
    using TalraNix.Infrastructure.Classes;
    using TalraNix.Infrastructure.Interfaces;
    using TalraNix.UI.Helpers;
    using Plugin.Media;
    using Plugin.Media.Abstractions;
    using Plugin.Permissions.Abstractions;
    using Microsoft.Practices.Unity;
    using Xamarin.Forms;
    using CyviTec.DataTransferObjects.DTO;
    using CyviTec.Operations.FeedBack;
    using TalraNix.Communication.Classes;
    using System.Text.RegularExpressions;
    using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

    /// <summary>
    /// Represent MyModule Main Page View Model.
    /// </summary>
    /// <seealso cref="BaseViewModel" />
    /// <seealso cref="INavigated" />
    public class MainPageViewModel : BaseViewModel, INavigated
    {
        /// <summary>
        /// Occurs when [show add media pop up executed].
        /// </summary>
        public event EventHandler ShowAddMediaPopUpExecuted;

        /// <summary>
        /// Raised only after SendFeedback returns inside the authorized call; the view uses it to
        /// swap the form for its second card.
        /// </summary>
        public event EventHandler SendFeedbackExecuted;
        /// <summary>
        /// Translated placeholder loaded in LoadData. FeedbackText equal to it counts as no
        /// feedback.
        /// </summary>
        string _textFreeEntry;

        /// <summary>
        /// Bytes of the last picture read by UploadImage. It stays null until a picture is chosen
        /// and is sent as it is with the feedback.
        /// </summary>
        byte[] _imageAsByte;

        bool _focused;
        public bool Focused
        {
            get { return _focused; }
            set
            {
                SetField(ref _focused, value);
                // When the editor gains focus while it still shows the placeholder, a background
                // task waits 100 ms and then posts the clearing of FeedbackText to the main
                // thread. Setting Focused to false does nothing more here, because the view
                // restores the placeholder itself.
                if (_focused && FeedbackText == _textFreeEntry)
                    Task.Run(async () => { await Task.Delay(100); Device.BeginInvokeOnMainThread(() => FeedbackText = string.Empty);  });
            }
        }

        string _feedbackText;
        public string FeedbackText
        {
            get { return _feedbackText; }
            set
            {
                SetField(ref _feedbackText, value);
            }
        }        

        /// <summary>
        /// Indicates whether [show popUp].
        /// </summary>
        bool _showPicturePopUp;
        /// <summary>
        /// Whether the picture pop-up is open. The view sets it when its open or close animation
        /// finishes, and reads it to decide which of the two animations to run.
        /// </summary>
        public bool ShowPicturePopUp
        {
            get { return this._showPicturePopUp; }
            set
            {
                SetField(ref _showPicturePopUp, value);
            }
        }

        /// <summary>
        /// The image
        /// </summary>
        public ImageSource _picture;
        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        public ImageSource Picture
        {
            get { return _picture; }
            // Starts as the file image "picture.png" from LoadData and is replaced by the chosen
            // photo in UploadImage.
            set { SetField(ref _picture, value); }
        }
        
        bool _isImageLoaded;

        /// <summary>
        /// Set to true once a chosen photo is shown; nothing here sets it back to false.
        /// </summary>
        public bool IsImageLoaded
        {
            get { return _isImageLoaded; }
            set { SetField(ref _isImageLoaded, value); }
        }

        public ImageSource _pictureText;
        /// <summary>
        /// Receives the translated "AddPicture" text in upper case in LoadData, then the
        /// "ChangePicture" text once a photo is loaded.
        /// </summary>
        public ImageSource PictureText
        {
            get { return _pictureText; }
            set
            {
                SetField(ref _pictureText, value);
            }
        }

        string _email;
        public string Email
        {
            get { return _email; }
            set
            {
                // SendCommandExecute trims this value in place before checking it, so the bound
                // entry shows the trimmed text after a send attempt.
                SetField(ref _email, value);
            }
        }

        /// <summary>
        /// Gets the Add Media Command.
        /// </summary>
        /// <value>
        /// The Add Media Command.
        /// </value>
        public ICommand AddPictureCommand
        {
            get
            {
                // Each read of these command properties builds a new Command around the matching
                // method.
                return new Command(this.AddPictureCommandExecute);
            }
        }

        /// <summary>
        /// Cancels the popUp.
        /// </summary>
        public ICommand CancelPopup
        {
            // Raises the same event as AddPictureCommand. The view toggles the pop-up on that
            // event, so when the pop-up is open this closes it.
            get { return new Command(this.CancelPopupExecute); }
        }

        /// <summary>
        /// Takes the picture.
        /// </summary>
        public ICommand TakePicture
        {
            get { return new Command(this.TakePictureExecute); }
        }

        /// <summary>
        /// Selects the picture.
        /// </summary>
        public ICommand SelectPicture
        {
            get { return new Command(this.SelectPictureExecute); }
        }

        public ICommand BackCommand
        {
            get { return new Command(BackCommandExecute); }
        }

        public ICommand SendCommand
        {
            get { return new Command(SendCommandExecute); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MainPageViewModel"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="shellViewModel">The shell view model.</param>
        public MainPageViewModel(IUnityContainer container, IShellViewModel shellViewModel)
            : base(container, shellViewModel)
        {
        }

        /// <summary>
        /// Navigateds from.
        /// </summary>
        public void NavigatedFrom()
        {
        }

        /// <summary>
        /// Navigateds to.
        /// </summary>
        /// <param name="navigationParameters">The navigation parameters.</param>
        public void NavigatedTo(NavigationParameters navigationParameters)
        {
        }

        /// <summary>
        /// ADD media popupExecute event
        /// </summary>
        private void AddPictureCommandExecute()
        {
            // Nothing happens when no view has subscribed.
            if (this.ShowAddMediaPopUpExecuted != null)
            {
                this.ShowAddMediaPopUpExecuted(this, null);
            }
        }

        /// <summary>
        /// Cancel PopUp
        /// </summary>
        private void CancelPopupExecute()
        {
            if (this.ShowAddMediaPopUpExecuted != null)
            {
                this.ShowAddMediaPopUpExecuted(this, null);
            }
        }

        private void BackCommandExecute()
        {
            // Returns to the previous page through the shell; nothing on the form is cleared here.
            ShellViewModel.NavigateToPrevious();
        }

        private async void SendCommandExecute()
        {
            // The checks run in order and stop at the first failure, each showing a translated
            // warning: empty e-mail, then e-mail format, then feedback text.
            if(string.IsNullOrEmpty(Email))
            {
                await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("NoEmail"), "Ok");
                return;
            }
            // An address made only of spaces passes the empty check, but after trimming it becomes
            // "" and then fails the pattern below.
            Email = Email.Trim();
            // The pattern only asks for at least one character on each side of an @: "a@b" passes,
            // while "@b" and "ab" fail.
            if (!Regex.IsMatch(Email, @".+@.+", RegexOptions.IgnoreCase))
            {
                await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("InvalidEmail"), "Ok");
                return;
            }

            // The placeholder counts as no text, so a form the user never typed in cannot be sent.
            if (string.IsNullOrEmpty(FeedbackText) || FeedbackText == _textFreeEntry)
            {
                await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("NoFeedbackText"), "Ok");
                return;
            }

            // The send runs inside the base class's CallAuthorizedService; the lambda itself
            // catches nothing.
            await CallAuthorizedService(async () =>
            {
                var feedback = new FeedBack();
                feedback.Text = FeedbackText;
                // An image object is attached even when no picture was chosen, with Bytes null in
                // that case. The file name is fixed whether the photo came from the camera or the
                // gallery.
                feedback.Image = new FeedBackImage { Name = "FeedbackPicture.jpg", Bytes = _imageAsByte };
                feedback.Email = Email;

                // The country comes from the shell's "Country" application property; when that
                // property is missing or is not a Country, Iso stays unset.
                var country = ShellViewModel.GetApplicationProperty("Country") as Country;
                if (country != null)
                {
                    feedback.Iso = country.ISO;

                }

                await FeedBackOperations.SendFeedback(feedback);

                // Reached only if SendFeedback did not throw, so the view switches cards only
                // after a completed send.
                if (SendFeedbackExecuted != null)
                {
                    SendFeedbackExecuted(this, null);
                }
            });
        }

        private async void TakePictureExecute()
        {
            // PermissionHelper is given two callbacks: the first takes the photo, and the second
            // shows an OK/Cancel prompt with an empty action, on iOS only.
            await PermissionHelper.CheckAndRequestPermision(Permission.Camera, async () =>
            {
                await CrossMedia.Current.Initialize();
                // Without a usable camera the method returns silently and the pop-up stays as it
                // is.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    return;

                // The photo is also saved to the device album, with compression quality 90 and
                // medium size.
                using (MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "Ixrevo",
                    Name = "FeedbackPicture.jpg",
                    SaveToAlbum = true,
                    CompressionQuality = 90,
                    PhotoSize = PhotoSize.Medium
                }))
                {
                    // A null file means no photo was returned, for example when the user cancels;
                    // nothing changes then.
                    if (file == null)
                    {
                        return;
                    }

                    // Raises the toggle event so the view closes the pop-up before the photo is
                    // read.
                    CancelPopupExecute();

                    UploadImage(file);                    
                }
            }, async () =>
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await ShellViewModel.ShowOkCancelDialog(TalraNixApplication.TranslatorManager.GetTranslation("Information"), "Turn On Camera?", "Ok", "Cancel", () => { });
                }
            }, null);

        }

        private async void SelectPictureExecute()
        {
            // Follows the same flow as TakePictureExecute, but uses the storage permission and the
            // photo gallery, and the picked photo is not saved again.
            await PermissionHelper.CheckAndRequestPermision(Permission.Storage, async () =>
            {
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsPickPhotoSupported)
                    return;

                using (MediaFile file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    CompressionQuality = 90,
                    PhotoSize = PhotoSize.Medium
                }))
                {
                    if (file == null)
                    {
                        return;
                    }
                    CancelPopupExecute();

                    // Awaited here, so the file stays open until its bytes have been read.
                    await this.UploadImage(file);
                }
            }, async () =>
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await ShellViewModel.ShowOkCancelDialog(TalraNixApplication.TranslatorManager.GetTranslation("Information"), "Turn On Storage?", "Ok", "Cancel", () => { });
                }
            }, null);
        }

        async Task UploadImage(MediaFile file)
        {
            // Any exception is swallowed with no message, and properties already set before it
            // keep their new values.
            try
            {
                using (Stream stream = file.GetStream())
                    _imageAsByte = ByteArraysHelpers.ReadToEnd(stream);
                if (_imageAsByte != null)
                {
                    // The factory builds a fresh MemoryStream on each call, because an ImageSource
                    // may open its stream more than once. It reads the field, not a copy, so each
                    // call shows the bytes the field holds at that moment.
                    ImageSource im = ImageSource.FromStream(() => { return new MemoryStream(_imageAsByte); });
                    if (im != null)
                    {
                        Picture = im;
                        PictureText = await TranslatorManager.GetTranslation("ChangePicture");
                        IsImageLoaded = true;
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Executed when the view model is displayed.
        /// </summary>
        /// <param name="navigationParameters">The navigation parameters.</param>
        public async override void LoadData(NavigationParameters navigationParameters)
        {
            // The title is fixed text and is not translated.
            this.Title = "MyModule Main Page";
            // Until this await finishes, Focused and the send check compare the feedback text
            // against null.
            _textFreeEntry = await TranslatorManager.GetTranslation("FreeEntry");
            // A string converts implicitly to a file ImageSource, so the form starts with the
            // bundled placeholder picture.
            Picture = "picture.png";
            PictureText = (await TranslatorManager.GetTranslation("AddPicture")).ToUpper();
        }

        /// <summary>
        /// Executed when the be call operation service  need to be call without connectivity 
        /// to enter a specific action.
        /// </summary>
        public async override void ActionNoConnexionException()
        {
            // Only informs the user; the form keeps its input, so the send can be tried again.
            await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("NoInternetConnectionMessage"), "Ok");
        }
        
        /// <summary>
        /// Executed when a server exception occur during the call operation service 
        /// to enter a specific action.
        /// </summary>
        /// <param name="ex">The ServiceException</param>
        public async override void ActionServiceException(ServiceException ex)
        {
            // Shows the server's own exception message, untranslated, under a translated title.
            await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), ex.Message, "Ok");
        }

        /// <summary>
        /// Actions the unhandled behavior when an unhandled exception occured during CallServices.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public async override void ActionUnHandledException(Exception ex)
        {
            // Any other exception's message is also shown as it is.
            await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), ex.Message, "Ok");
        }
    }
}
