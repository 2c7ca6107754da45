/*
 * A view model that keeps model-state errors.
 */
namespace TalraNix.UI.Interfaces
{
    public interface IValidationViewModel
    {
    }
}
