/*
 * Names the groups of image assets, from logos and glassware to tap numbers.
 */
namespace ZalroDex.Common.Models
{
    public enum AssetGroups
    {
        SelnoNiaLogo,
        GlasswareIcon,
        GlasswareMask,
        Keg,
        MenuIcons,
        SocialNetworks,
        TapNumbers
    }
}
