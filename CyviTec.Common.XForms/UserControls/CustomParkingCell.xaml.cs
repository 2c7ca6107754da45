/*
 * Shows one Parking item in a list by copying its image, name, address and distance text straight
 * into named XAML controls, without data bindings.
 */
using CyviTec.Common.XForms.CustomControls;
using CyviTec.DataTransferObjects.DTO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.Common.XForms.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomParkingCell : FastCell
    {
        public CustomParkingCell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Override of the FastCell hook; it loads the same XAML layout as the constructor.
        /// </summary>
        protected override void InitializeCell()
        {
            InitializeComponent();
        }

        protected override void SetupCell(bool isRecycled)
        {
            // Any other context, including null, leaves the controls unchanged, so a reused cell
            // keeps its earlier content.
            if (BindingContext is Parking parking)
            {
                LeftImage.Source = ImageSource.FromFile(parking.Image);
                MainTitle.Text = parking.Name;
                Address.Text = parking.Address;
                Distance.Text = parking.DistanceAsString;
            }
        }
    }
}
