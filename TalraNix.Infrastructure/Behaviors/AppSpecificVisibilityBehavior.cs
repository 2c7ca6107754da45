/*
 * Attached property that hides a view when its application identifier differs from the running
 * app's. Setting ApplicationIdentifier from XAML or code fires OnApplicationIdentifierChanged,
 * which compares the new value with TalraNixApplication.ApplicationIdentifierString.
 */
using TalraNix.Infrastructure.Classes;
using Xamarin.Forms;

#pragma warning disable CS1591 // Ignorer les erreurs de documentation

namespace TalraNix.Infrastructure.Behaviors
{
    public static class AppSpecificVisibilityBehavior
    {
        /// <summary>
        /// Defaults to null, which hides nothing; all of the work happens in the change callback.
        /// </summary>
        public static readonly BindableProperty ApplicationIdentifierProperty =
           BindableProperty.CreateAttached("ApplicationIdentifier",
               typeof(string),
               typeof(AppSpecificVisibilityBehavior),
               null,
               propertyChanged: OnApplicationIdentifierChanged);

        public static string GetApplicationIdentifier(BindableObject view)
        {
            return (string)view.GetValue(ApplicationIdentifierProperty);
        }

        public static void SetApplicationIdentifier(BindableObject view, string value)
        {
            view.SetValue(ApplicationIdentifierProperty, value);
        }

        private static void OnApplicationIdentifierChanged(BindableObject view, object oldValue, object newValue)
        {
            if(view is View visual)
            { 
                string applicationIdentifier = (string)newValue;
                if (!string.IsNullOrEmpty(applicationIdentifier))
                {
                    if(Application.Current is TalraNixApplication application)
                    {
                        // The comparison is case-sensitive. A mismatch sets IsVisible to false,
                        // but this callback never sets it back to true, so clearing or changing
                        // the value later leaves the view hidden.
                        if(application.ApplicationIdentifierString != applicationIdentifier)
                        {
                            visual.IsVisible = false;
                        }
                    }
                }
            }
        }
    }
}
