/*
 * Lists the elements a menu can show; Undefined is first, so default(MenuElements) is Undefined.
 */
namespace ZalroDex.Common.Models
{
    public enum MenuElements
    {
        Undefined,
        Menu,
        BarLogo,
        SelnoNiaLogo,
        SocialMedia,
        SocialLocation,
        TappingSoon,
        Events,
        LastCall,
        Advertisements,
        HappyHourClock,
        NYECountdown,
        MenuPageImage
    }
}
