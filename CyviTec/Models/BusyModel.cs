/*
 * Holds a single loading flag that starts as true and is assigned through SetField whenever it
 * changes.
 */
using CyviTec.Common.XForms.Architecture;

namespace CyviTec.Models
{
    public class BusyModel: Model
    {
        private bool _isLoading = true;
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                SetField(ref _isLoading, value);
            }
        }
    }
}
