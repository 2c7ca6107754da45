/*
 * Models one selectable filter entry: an id, a label, an optional command, and an image and colour
 * that follow its active state. Setting IsActive derives Image from BaseImageName and picks one of
 * two colours. Size is computed from the current screen width each time it is read. Id and
 * BaseImageName are assigned directly, while every other setter goes through SetField.
 */
using CyviTec.Common.XForms.Architecture;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;

namespace CyviTec.Models
{
    public class FilterModel : Model
    {
        private string _id;
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public Command ActiveCommand
        {
            get;set;
        }

        private string _baseImageName;
        public string BaseImageName
        {
            get
            {
                return _baseImageName;
            }
            set
            {
                _baseImageName = value;
            }
        }

        private string _image;
        public string Image
        {
            get
            {
                return _image;
            }
            set
            {
                SetField(ref _image, value);
            }
        }

        private string _label;
        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                SetField(ref _label, value);
            }
        }

        /// <summary>
        /// Starts at the same grey that the inactive branch of IsActive sets, so a new filter
        /// already shows the inactive colour even though Image stays null until IsActive is
        /// assigned.
        /// </summary>
        private string _color = "#B2B2B2"; 

        private bool _isActive;
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            // BaseImageName must already be set before this runs, because both branches read it.
            // Image and Color are updated before _isActive is stored, so anything reacting to
            // those two changes still sees the old IsActive value.
            set
            {
                if(value)
                {
                    Image = _baseImageName;
                    Color = "#003975";
                }
                else
                {
                    // Keeps the text before the first dot and appends a suffix, dropping the
                    // extension: "filter.png" gives "filterdisabled", and "a.b.png" gives
                    // "adisabled".
                    Image = _baseImageName.Split('.')[0] + "disabled";
                    Color = "#B2B2B2";
                }
                SetField(ref _isActive, value);
            }
        }

        public double Size
        {   
			get
			{
				// Half the screen width minus 50, recomputed on every read: a width of 400 gives
				// 150, and any width below 100 gives a negative size.
				return (TalraNixApplication.ScreenSizeService.GetScreenSize().Width / 2) - 50;
			}
        }

        public string Color
        {
            get
            {
                return _color;
            }
            set
            {
                SetField(ref _color, value);
            }
        }
    }
}
