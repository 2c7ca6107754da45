/*
 * One model-state error of a view model, as held in BaseViewModel.ValidationErrors.
 */
namespace TalraNix.UI.Classes
{
    public class ValidationError
    {
    }
}
