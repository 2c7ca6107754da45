/*
 * Model of an animated pop-up: the Opacity its MFAnimation drives.
 */
using CyviTec.Common.XForms.Architecture;

namespace CyviTec.Common.XForms.Models
{
    public class MFAnimationModel : Model
    {
        private double _opacity;
        public double Opacity
        {
            get { return _opacity; }
            set { SetField(ref _opacity, value); }
        }
    }
}
