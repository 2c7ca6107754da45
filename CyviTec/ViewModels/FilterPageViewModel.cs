/*
 * Builds the lists for the parking filter screen from the shared parking data and returns the
 * user's choices to the previous page. LoadData resolves the parking DataManager that
 * BusyPageModel registered, then starts SetFacilities and, for the VALVABEX application,
 * SetPaymentMethods. Both are async void and are not awaited, so the lists fill in after LoadData
 * returns. Rows toggle their IsActive state through ActiveCommand. ConfirmCommand gathers the
 * active or checked entries and passes them back with NavigateToPrevious.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CyviTec.Common.Constants;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Models;
using TalraNix.Core.Interfaces;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;
using Microsoft.Practices.Unity;
using System.Collections.ObjectModel;
using TalraNix.Core.Classes;

namespace CyviTec.ViewModels
{
    public class FilterPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved in LoadData, so it is null until LoadData runs. Both list builders depend on
        /// it.
        /// </summary>
        DataManager<IList<Parking>> _parkingManager;

        /// <summary>
        /// Filled only for VALVABEX. ConfirmCommandExecute reads it only in that branch.
        /// </summary>
        IEnumerable<FilterModel> _services = new ObservableCollection<FilterModel>();
        public IEnumerable<FilterModel> Services { get => _services; set => SetField(ref _services, value); }

        /// <summary>
        /// Holds one Facility per distinct image name from the allowed set, taken from the first
        /// parking that carries it.
        /// </summary>
        ObservableCollection<Facility> _facilities = new ObservableCollection<Facility>();
        public ObservableCollection<Facility> Facilities { get => _facilities; set => SetField(ref _facilities, value); }

        IEnumerable<FilterModel> _paymentMethods = new ObservableCollection<FilterModel>();
        public IEnumerable<FilterModel> PaymentMethods { get => _paymentMethods; set => SetField(ref _paymentMethods, value); }


        public ICommand BackCommand => new Command(BackCommandExecute);
        public ICommand ConfirmCommand => new Command(ConfirmCommandExecute);

        public FilterPageViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel)
        {
            
        }

        public override void NavigatedTo(NavigationParameters navigationParameters)
        {
          
        }

        /// <summary>
        /// Walks every parking's facilities, keeps the first one per ImageName that is on the
        /// allowed list, and publishes the result as Facilities. For VALVABEX it also wraps each
        /// one as a FilterModel in Services.
        /// </summary>
        async void SetFacilities()
        {
            var listF = new List<Facility>();
            var parkings = await _parkingManager.GetData(false);
            if(parkings != null)
            {
                foreach (Parking p in parkings)
                {
                    foreach (Facility f in p.Facilities)
                    {
                        // The duplicate check runs before the allowed-list check. A facility that
                        // is not allowed is not added, so a later facility with the same image
                        // name is checked again.
                        if (listF.FirstOrDefault(o => o.ImageName == f.ImageName) == null)
                        {
                            // This rewrites ImageName on the Facility object that came from the
                            // parking data, not on a copy made here.
                            if(String.IsNullOrEmpty(f.ImageName) || f.ImageName.Equals("empty.png"))
                            {
                                f.ImageName = "placeholderFacility.png";
                            }
                            
                            // Only these image names are kept. A name rewritten to the placeholder
                            // just above is not among them, so it is never added.
                            if(f.ImageName == "P13.png" || f.ImageName == "P14.png" || f.ImageName == "P15.png" || f.ImageName == "P19.png" || f.ImageName == "P22.png" || f.ImageName == "P26.png" || f.ImageName == "P39.png" || f.ImageName == "P69.png")    
                            listF.Add(f);
                        }
                    }
                }
                Facilities = new ObservableCollection<Facility>(listF);
            
                if(ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.VALVABEX)
                {
                    ObservableCollection<FilterModel> services = new ObservableCollection<FilterModel>();
                    foreach (Facility f in Facilities) {
                        services.Add(new FilterModel
                        {
                            Id = f.Code,
                            Image = f.ImageName.Split('.')[0] + "disabled",
                            Label = f.Name.TextToDisplay,
                            BaseImageName = f.ImageName,
                            ActiveCommand = new Command<object>(ActiveServiceCommandExecute)
                        });
                    }
                    Services = services;
            	}
			}
        }

		/// <summary>
		/// Collects, across all parkings, each payment method whose lower-cased code is in the
		/// accepted list, once per code. It then pads the list to an even length.
		/// </summary>
		async void SetPaymentMethods()
		{
			var listM = new List<FilterModel>();
			var methods = new List<string> { "cash", "p card", "amex", "mastercard", "visa", "maestro", "ec", "servipark app" };
            var parkings = await _parkingManager.GetData(false);
            if (parkings != null)
            {
                foreach (Parking p in parkings)
                {
                    foreach (Method m in p.PaymentMethods.Methods)
                    {
                        if (methods.Contains(m.Code.ToLower()))
                        {
                            // Duplicates are found by comparing the code as stored, not its
                            // lower-cased form.
                            if (!listM.Select(fm => fm.Id).Contains(m.Code))
                            {
                                if (m.Code.ToLower() == "servipark app")
                                {
                                    // This renames the Method object itself, so the new name also
                                    // shows wherever else that object is used.
                                    m.Name = "DB BahnPark App";
                                }
                                listM.Add(new FilterModel
                                {
                                    BaseImageName = m.IconUrl,
                                    Image = m.IconUrl.Split('.')[0] + "disabled",
                                    Id = m.Code,
                                    Label = m.Name,
                                    ActiveCommand = new Command<object>(ActivePaymentMethodCommandExecute)
                                });
                            }
                        }
                    }
                }
                // An odd count gets one blank entry with no Id, for example 5 methods become 6.
                // The list length is therefore always even.
                if (listM.Count % 2 != 0)
                {
                    listM.Add(new FilterModel
                    {
                        BaseImageName = "",
                        Image = "",
                        Label = ""
                    });
                }
                PaymentMethods = new ObservableCollection<FilterModel>(listM);
            }
        }

        void BackCommandExecute()
        {
            ShellViewModel.NavigateToPrevious();
        }

        /// <summary>
        /// For VALVABEX the previous page receives lists of Id strings for active services and
        /// payment methods. Otherwise it receives the checked Facility objects under
        /// "SelectedFacilities".
        /// </summary>
        void ConfirmCommandExecute()
        {
            NavigationParameters navigationParameters = new NavigationParameters();
            if (ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.VALVABEX)
            {
                var selectedFacilities = Services.Where(se => se.IsActive)
                                                    .Select(se => se.Id)
                                                    .ToList();
                var selectedPaymentMethods = PaymentMethods.Where(pm => pm.IsActive)
                                                    .Select(pm => pm.Id)
                                                    .ToList();
                navigationParameters.Parameters.Add("SelectedFacilities", selectedFacilities);
                navigationParameters.Parameters.Add("SelectedPaymentMethods", selectedPaymentMethods);
            }
            else
            {
                var selectedFacilities = Facilities.Where(f => f.IsChecked).ToList();
                navigationParameters.Parameters.Add("SelectedFacilities", selectedFacilities);
            }
            ShellViewModel.NavigateToPrevious(false, navigationParameters);
        }

        /// <summary>
        /// The command parameter is cast to string, and the matching entry's IsActive is flipped.
        /// An unknown id does nothing.
        /// </summary>
        void ActiveServiceCommandExecute(object id)
        {
            FilterModel s = Services.FirstOrDefault(se => se.Id == (string) id);
            if (s!= null)
            {
                s.IsActive = !s.IsActive;
            }
        }

        void ActivePaymentMethodCommandExecute(object id)
        {
            FilterModel pm = PaymentMethods.FirstOrDefault(p => p.Id == (string)id);
            if (pm!= null)
            {
                pm.IsActive = !pm.IsActive;
            }
        }

    /// <summary>
    /// These handlers are empty, so errors routed to them are ignored on this screen.
    /// </summary>
    public override void ActionNoConnexionException()
        {
            
        }

        public override void ActionServiceException(TalraNix.Communication.Classes.ServiceException ex)
        {
            
        }

        public override void ActionUnHandledException(Exception ex)
        {

        }

        public override void LoadData(NavigationParameters navigationParameters)
        {
            
            // Resolves the instance registered as a container-controlled singleton in
            // BusyPageModel.InitManagers, so every screen shares the same parking data.
            _parkingManager = Container.Resolve<DataManager<IList<Parking>>>();
            SetFacilities();
            if(ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.VALVABEX)
            {
                SetPaymentMethods();
            }
        }
    }
}
