/*
 * The "MySearchTemplate" style of the SearchControl. Its template binds the search bar, the result
 * list, the no-result text and the cancel and filter buttons to the view model of the page that
 * hosts the control, and the control's own look and commands through the templated parent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// Every XAML file of this assembly is compiled, PCardPopup's too (its code-behind has no attribute).
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace CyviTec.Common.XForms.Resources
{
    public partial class SearchTemplateResource : ResourceDictionary
    {
        public SearchTemplateResource()
        {
            InitializeComponent();
        }
    }
}
