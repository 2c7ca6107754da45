/*
 * The animation of the DB filter pop-up.
 */
namespace CyviTec.Common.XForms.Animations
{
    public class DbPopupAnimation : MFAnimation
    {
    }
}
