/*
 * Lets a signed-in user change their password. NavigatedTo captures the contract id from the
 * shell's application properties. ConfirmNewPasswordCommand checks that the two new-password
 * entries match, then sends the contract id, the old and new passwords, the country's ISO code and
 * the user token to the remote change-password operation. On success it stores the new password
 * persistently, thanks the user and navigates back. A mismatch or an UnexpectedException only
 * shows a translated warning and leaves the page open.
 */
using CyviTec.Common.XForms.Classes;
using CyviTec.Common.XForms.Interfaces;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Operations.Account;
using CyviTec.Operations.IxrevoApi;
using TalraNix.Communication.Classes;
using TalraNix.Communication.Exceptions;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using System;
using System.Windows.Input;
using Microsoft.Practices.Unity;
using Xamarin.Forms;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.Account.ViewModels
{
    public class ChangePasswordViewModel : TalraNix.Infrastructure.Classes.BaseViewModel, INavigated
    {
        #region Properties
        /// <summary>
        /// Contract id sent with the change request. It is filled only by NavigatedTo, so it stays
        /// null until the page has been navigated to.
        /// </summary>
        private string _contractId;

        /// <summary>
        /// Current password as typed by the user, passed unchanged as the credential being
        /// replaced.
        /// </summary>
        private string _oldPassword;
        public string OldPassword
        {
            get => _oldPassword;
            set => SetField(ref _oldPassword, value, "OldPassword");
        }

        private string _newPassword;
        public string NewPassword
        {
            get => _newPassword;
            set => SetField(ref _newPassword, value, "NewPassword");
        }

        /// <summary>
        /// Second entry of the new password. It is compared with NewPassword using ordinal,
        /// case-sensitive string equality before any request is made.
        /// </summary>
        private string _confirmNewPassword;
        public string ConfirmNewPassword
        {
            get => _confirmNewPassword;
            set => SetField(ref _confirmNewPassword, value, "ConfirmNewPassword");
        }

        #endregion

        #region Commands

        public ICommand ToPreviousCommand
        {
            get
            {
                return new Command(() => ShellViewModel.NavigateToPrevious());
            }
        }

        public ICommand ConfirmNewPasswordCommand
        {
            get
            {
                // Only UnexpectedException is caught inside this lambda. Any other exception from
                // the call escapes to CallAuthorizedService.
                return new Command(() => CallAuthorizedService(async () =>
                {
                    if (NewPassword == ConfirmNewPassword)
                    {
                        Country countryProperty = ShellViewModel.GetApplicationProperty("Country") as Country;
                        string tokenOfAuthorization = ShellViewModel.GetUserToken(true);
                        try
                        {
                            await IxrevoApiOperations.ChangePassword(_contractId, OldPassword, NewPassword, countryProperty.ISO, tokenOfAuthorization);
                            // Runs only after ChangePassword returns without throwing, so the
                            // stored password is replaced only after the server accepted the
                            // change.
                            await ShellViewModel.SavePersistentPropertyAsync("Password", NewPassword, true);
                            await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("thankYou"), await TranslatorManager.GetTranslation("changedPassword"), "Ok");
                            ShellViewModel.NavigateToPrevious();
                        }
                        catch(UnexpectedException)
                        {
                            // The page and the typed values are kept, so the user can retry.
                            await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("warning"), await TranslatorManager.GetTranslation("ChangePasswordError"), "Ok");
                        }

                    }
                    else
                    {
                        await ShellViewModel.ShowMessage(TranslatorManager.GetTranslation("warning").Result, await TranslatorManager.GetTranslation("passwordNotMatching"), "Ok");
                    }
                }));
            }
        }

        #endregion

        #region Constructors
        public ChangePasswordViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel)
        {

        }
        #endregion

        #region Override methods
        /// <summary>
        /// These overrides are left empty, so no-connection, service and unhandled errors produce
        /// no message from this page.
        /// </summary>
        public override void ActionNoConnexionException()
        {
        }

        public override void ActionServiceException(ServiceException ex)
        {
        }

        public override void ActionUnHandledException(Exception ex)
        {
        }

        public override void LoadData(NavigationParameters navigationParameters)
        {
        }

        public void NavigatedFrom()
        {
        }

        /// <summary>
        /// Re-read on every arrival, so a later login with a different contract is picked up.
        /// </summary>
        public void NavigatedTo(NavigationParameters navigationParameters)
        {
            _contractId = ShellViewModel.GetApplicationProperty("IdContract") as string;
        }
        #endregion
    }
}
