/*
 * Names five page-container kinds: single page, navigation stack, master-detail, tabbed and
 * carousel.
 */
#pragma warning disable CS1591 // Ignorer les erreurs de documentation
namespace TalraNix.Infrastructure.Enums
{
    public enum NavigationTypes
    {
        SinglePage,
        NavigationPage,
        MasterdetailPage,
        TabbedPage,
        CarouselPage
    }
}
