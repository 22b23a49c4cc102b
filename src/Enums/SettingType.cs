/*
 * Lists three setting states; NONE is zero and so the default value.
 */
namespace Common.Enums
{
    public enum SettingType
    {
        NONE,
        INHERITED,
        OVERRIDDEN
    }
}
