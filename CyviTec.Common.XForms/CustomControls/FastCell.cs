/*
 * A list cell that builds its view once, on its first binding context, and then only fills it in
 * each time the context changes (isRecycled: the cell showed another item before).
 */
using Xamarin.Forms;

namespace CyviTec.Common.XForms.CustomControls
{
    public abstract class FastCell : ViewCell
    {
        private object _firstBindingContext;

        protected abstract void InitializeCell();

        protected abstract void SetupCell(bool isRecycled);

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext == null)
            {
                return;
            }

            if (_firstBindingContext == null)
            {
                InitializeCell();
                _firstBindingContext = BindingContext;
            }

            SetupCell(_firstBindingContext != BindingContext);
        }
    }
}
