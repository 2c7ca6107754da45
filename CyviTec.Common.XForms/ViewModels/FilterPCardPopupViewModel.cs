/*
 * View model of the P-card filter pop-up: LoadData creates a FilterPCardPopUpModel and fills its
 * title and text from the server translations, and the Miritor app gets its own texts, the P-card
 * link and a taller pop-up. MaCommande closes the pop-up through the current page, and
 * OpenUrlCommand opens the model's Url on the device. PopUpAnimation is the pop-up's fade-in
 * animation.
 */
using CyviTec.Common.XForms.Architecture;
using CyviTec.Common.XForms.Animations;
using CyviTec.Common.XForms.CustomControls;
using CyviTec.Common.XForms.Interfaces;
using CyviTec.Common.XForms.Models;
using Microsoft.Practices.Unity;
using System;
using System.Windows.Input;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;
using CyviTec.Common.XForms.Classes;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.Common.XForms.ViewModels
{
    public class FilterPCardPopupViewModel : BaseViewModel, INavigated
    {
        private Architecture.Model _model;

        public Architecture.Model Model
        {
            get { return _model; }
        }
        public MFAnimation PopUpAnimation = new PcardPopUpAnimation();

        public FilterPCardPopupViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel)
        {
            PopUpAnimation.Model = Model as MFAnimationModel;
        }

        /// <summary>
        /// Commande
        /// </summary>
        public ICommand MaCommande
        {
            get
            {
                return new Command(HidePopUp);
            }
        }

        /// <summary>
        /// Encapusation de l'action de la commande
        /// </summary>
        private void HidePopUp()
        {
            // A GenericPage holds the pop-ups in its own root grid and removes them itself; on any
            // other page, the page's view model closes them if it implements IPopupViewModel, and
            // otherwise nothing happens.
            GenericPage genpage = TalraNixApplication.ShellViewModel.PagesManager.CurrentPage as GenericPage;

            if (genpage != null)
            {
                genpage.HidePopUp();
                return;
            }

    IPopupViewModel popupVM = TalraNixApplication.ShellViewModel.PagesManager.CurrentPage.BindingContext as IPopupViewModel;
            if (popupVM != null)
                popupVM.HidePopUp();
        }

        public ICommand OpenUrlCommand
        {
            get
            {
                return new Command(OpenUrlCommandExecute);
            }
        }

        private void OpenUrlCommandExecute(object obj)
        {
            // This needs LoadData to have run, since the Url comes from the FilterPCardPopUpModel
            // that LoadData creates.
            Device.OpenUri(new Uri((_model as FilterPCardPopUpModel).Url));
        }

        public override async void LoadData(NavigationParameters navigationParameters)
        {
            // Each load starts from a fresh model; apps other than Miritor keep its defaults of no
            // link and a height of 300.
            _model = new FilterPCardPopUpModel();

            // Miritor gets the Conti texts, the link and a height of 400; GetTranslation returns
            // the key itself when it finds no text.
            if (ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor)
            {
                (Model as FilterPCardPopUpModel).Title = await TranslatorManager.GetTranslation("PopupFilterPcardTitleConti");
                (Model as FilterPCardPopUpModel).Content = await TranslatorManager.GetTranslation("PopupFilterPcardContentConti");
                (Model as FilterPCardPopUpModel).ShowUrl = true;
                (Model as FilterPCardPopUpModel).Size = 400;
            }
            else
            {
                (Model as FilterPCardPopUpModel).Title = await TranslatorManager.GetTranslation("PopupFilterPcardTitle");
                (Model as FilterPCardPopUpModel).Content = await TranslatorManager.GetTranslation("PopupFilterPcardContent");
            }
        }
    }
}
