/*
 * Stands in for SunnyUI: the enums that the page's designer sets. The stand-in keeps one look, so
 * the style values are stored only.
 */
namespace Sunny.UI
{
    public enum UIStyle
    {
        Custom,
        Colorful,
        Orange
    }

    public enum UIDropDownStyle
    {
        DropDown,
        DropDownList
    }

    public enum UICornerRadiusSides
    {
        None,
        All
    }
}
