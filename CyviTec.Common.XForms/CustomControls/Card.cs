/*
 * A framed card that holds one part of a page's content.
 */
using Xamarin.Forms;

namespace CyviTec.Common.XForms.CustomControls
{
    public class Card : Frame
    {
    }
}
