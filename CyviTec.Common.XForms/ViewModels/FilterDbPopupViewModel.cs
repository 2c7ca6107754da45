/*
 * Exposes a popup's model and animation, plus two commands: one closes whatever popup the current
 * page is showing, and one opens the model's URL in the device browser. The constructor gives the
 * animation the same model instance the view model holds. Closing first tries the current page as
 * a GenericPage, and otherwise falls back to a popup view model bound as that page's
 * BindingContext.
 */
using CyviTec.Common.XForms.Architecture;
using CyviTec.Common.XForms.Animations;
using CyviTec.Common.XForms.CustomControls;
using CyviTec.Common.XForms.Interfaces;
using CyviTec.Common.XForms.Models;
using System;
using System.Windows.Input;
using TalraNix.Infrastructure.Classes;
using Xamarin.Forms;

namespace CyviTec.Common.XForms.ViewModels
{
    public class FilterDbPopupViewModel
    {
        private Architecture.Model _model = new FilterDbPopupModel();
        public Architecture.Model Model
        {
            get { return _model; }
        }
        public MFAnimation PopUpAnimation = new DbPopupAnimation();

        public FilterDbPopupViewModel()
        {
            // The `as` cast yields null here if the model does not derive from MFAnimationModel.
            PopUpAnimation.Model = Model as MFAnimationModel;
        }

        /// <summary>
        /// Commande
        /// </summary>
        public ICommand MaCommande
        {
            get
            {
                // Each read of the property builds a new Command wrapping HidePopUp; no instance
                // is kept.
                return new Command(HidePopUp);
            }
        }

        /// <summary>
        /// Encapusation de l'action de la commande
        /// </summary>
        private void HidePopUp()
        {
            GenericPage genpage = TalraNixApplication.ShellViewModel.PagesManager.CurrentPage as GenericPage;

            if (genpage != null)
            {
                genpage.HidePopUp();
                // Returning here keeps the BindingContext path from also being tried for a
                // GenericPage.
                return;
            }

            // Reached only when the current page is not a GenericPage; if its BindingContext is
            // not an IPopupViewModel, nothing is hidden.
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
            // The command parameter is not used; the single-string Uri constructor throws if Url
            // is null or not an absolute URI.
            Device.OpenUri(new Uri((_model as FilterDbPopupModel).Url));
        }
    }
}
