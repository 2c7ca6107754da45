/*
 * Bindable model with a single card number string, stored through the base SetField helper.
 */
using CyviTec.Common.XForms.Architecture;

namespace CyviTec.Map.Models
{
    public class MyPcardModel : Model
    {
        #region Variables

        private string _pcardNumber;
        
        #endregion

        #region Properties
        public string PCardNumber
        {
            get => _pcardNumber;
            set => SetField(ref _pcardNumber, value);
        }
        #endregion
    }
}
