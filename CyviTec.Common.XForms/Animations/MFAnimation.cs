/*
 * Shows a pop-up by animating its model: Animate fades the model's Opacity, to which the pop-up's
 * view is bound, from 0 to 1.
 */
using CyviTec.Common.XForms.Models;
using Xamarin.Forms;

namespace CyviTec.Common.XForms.Animations
{
    public abstract class MFAnimation : IAnimatable
    {
        public MFAnimationModel Model { get; set; }

        public void Animate()
        {
            new Animation(v => Model.Opacity = v, 0, 1, Easing.CubicOut).Commit(this, GetType().Name, 16, 500);
        }

        public void BatchBegin()
        {
        }

        public void BatchCommit()
        {
        }
    }
}
