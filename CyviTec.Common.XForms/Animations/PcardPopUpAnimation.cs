/*
 * The animation of the P-card filter pop-up.
 */
namespace CyviTec.Common.XForms.Animations
{
    public class PcardPopUpAnimation : MFAnimation
    {
    }
}
