/*
 * Has the Xamarin.Forms build tasks compile every XAML file of the account module at build time
 * (XamlC), as the pages that carry no [XamlCompilation] of their own would otherwise be parsed when
 * they open.
 */
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
