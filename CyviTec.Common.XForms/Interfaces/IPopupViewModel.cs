/*
 * Implemented by the view model of a page that shows pop-ups: closes the pop-up shown.
 */
namespace CyviTec.Common.XForms.Interfaces
{
    public interface IPopupViewModel
    {
        void HidePopUp();
    }
}
