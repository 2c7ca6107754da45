/*
 * Describes a selectable country with flag, name, ISO code and translated name; only IsSelected
 * has a backing field and assigns through the inherited SetField.
 */
using TalraNix.Infrastructure.Classes;

namespace CyviTec.DataTransferObjects.DTO
{
    public class Country : NotifyPropertyChangedViewModel
    {
        public string Flag { get; set; }
        public string Name { get; set; }
        public string ISO { get; set; }       
        public Translation NameTranslation { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetField(ref _isSelected, value); }
        }
    }
}
