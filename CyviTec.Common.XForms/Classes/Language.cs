/*
 * A row of the language list in the settings: the Language id, the language's own name and whether
 * it is the chosen one.
 */
using TalraNix.Infrastructure.Classes;

namespace CyviTec.Common.XForms.Classes
{
    public class Language : NotifyPropertyChangedViewModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetField(ref _isSelected, value); }
        }
    }
}
