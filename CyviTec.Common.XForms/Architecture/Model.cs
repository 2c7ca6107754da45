/*
 * Base of the screen models: properties that notify their changes through SetField.
 */
using TalraNix.Infrastructure.Classes;

namespace CyviTec.Common.XForms.Architecture
{
    public class Model : NotifyPropertyChangedViewModel
    {
    }
}
