/*
 * Base of the view models of the screens where the user picks a car park on a map of their own
 * (GetMap, from the platform's IMapService): the screen's title, the platform's tracking service and
 * Syncronise, which puts the car parks of ParkingType on that map. These screens are built with no
 * arguments, so they take the container and shell of the running app.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using CyviTec.Common.Services;
using CyviTec.DataTransferObjects.DTO;
using Microsoft.Practices.Unity;
using TalraNix.Core.Classes;
using TalraNix.Infrastructure.Classes;
using TalraNix.Map;
using TK.CustomMap;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace CyviTec.Map.ViewModels
{
    public abstract class ParkingSelectionBaseViewModel : BaseViewModel
    {
        #region Properties

        public ITrackingService TrackingService => DependencyService.Get<ITrackingService>();

        public MapControl GetMap { get; set; }

        /// <summary>
        /// The Parking.typeField of the car parks the screen shows.
        /// </summary>
        public string ParkingType { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// The view, view model and screen names identify the screen; the title is shown.
        /// </summary>
        protected ParkingSelectionBaseViewModel(string viewName, string viewModelName, string screenName, string title)
            : base(TalraNixApplication.ShellViewModel.Container, TalraNixApplication.ShellViewModel)
        {
            Title = title;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Nothing to load: these screens set themselves up in their constructors.
        /// </summary>
        public override void LoadData(NavigationParameters navigationParameters)
        {
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Shows on the map the car parks of ParkingType that the app has loaded.
        /// </summary>
        protected void Syncronise()
        {
            IList<Parking> parkings = Container.Resolve<DataManager<IList<Parking>>>().Data ?? new List<Parking>();
            GetMap.CustomPins = parkings.Where(p => p.typeField == ParkingType)
                .Select(p => new TKCustomMapPin { ID = p.idField, Title = p.nameField, Position = new Position(p.latFieldAsDouble, p.lonFieldAsDouble) })
                .ToList();
        }

        #endregion
    }
}
