/*
 * Edits a card number held in MyPcardModel.PCardNumber on a modal screen. LoadData copies the
 * "NumPCardKey" navigation parameter into the model and shows a translated warning when
 * PCardUtils.IsNumberValid rejects it; the screen stays open so the user can correct it.
 * ValidateCommand accepts only a non-empty valid number, stores it, and closes the modal while
 * passing the number back. CloseViewCommand closes with no parameters, so the caller receives
 * nothing.
 */
using CyviTec.Common.Utils;
using CyviTec.Common.XForms.Classes;
using CyviTec.DataTransferObjects;
using CyviTec.Map.Models;
using CyviTec.Operations;
using Microsoft.Practices.Unity;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.Map.ViewModels
{
    public class MyPcardViewModel : BaseViewModel
    {
        #region Variables

        private Common.XForms.Architecture.Model _model = new MyPcardModel();
        public MyPcardModel Model => _model as MyPcardModel;

        #endregion
        #region Commands

        /// <summary>
        /// Each read of these properties builds a new Command around the same handler.
        /// </summary>
        public ICommand CloseViewCommand => new Command(CloseViewCommandExecute);
        public ICommand ValidateCommand => new Command(ValidateCommandExecute);
        #endregion

        #region Constructors

        public MyPcardViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel)
        {
        }

        #endregion

        #region Methods

        public async override void LoadData(NavigationParameters navigationParameters)
        {
            if (navigationParameters != null)
            {
                if (navigationParameters.Parameters.ContainsKey("NumPCardKey"))
                {
                    // The as cast turns a value that is not a string into null.
                    Model.PCardNumber = navigationParameters.Parameters["NumPCardKey"] as string;
                    if (!PCardUtils.IsNumberValid(Model.PCardNumber))
                        await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("PcardFormatError"), "Ok");
                }
            }
        }

        private void CloseViewCommandExecute()
        {
            ShellViewModel.NavigateToPrevious(animated: false, parameters: null, isModal: true);
        }
        private async void ValidateCommandExecute()
        {
            if (!string.IsNullOrEmpty(Model.PCardNumber) && PCardUtils.IsNumberValid(Model.PCardNumber))
            {
                // The number is written under one key to the application property, the persistent
                // store and the return parameter. The navigation below does not wait for the
                // persistent save to finish.
                ShellViewModel.SetApplicationProperty("NumPCardKey", Model.PCardNumber);
                ShellViewModel.SavePersistentPropertyAsync("NumPCardKey", Model.PCardNumber, false);
                NavigationParameters p = new NavigationParameters();
                p.Parameters.Add("NumPCardKey", Model.PCardNumber);
                ShellViewModel.NavigateToPrevious(animated: false, parameters: p, isModal: true);
            }
            else
                await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("PcardFormatError"), "Ok");
        }
        #endregion
    }
}
