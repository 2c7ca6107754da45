/*
 * Has the Xamarin.Forms build tasks compile every XAML file of the settings module at build time
 * (XamlC), as its pages carry no [XamlCompilation] of their own.
 */
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
