/*
 * Enumerations for locale policy, localizable kind, bundle mode and localized member kind. Each
 * member has an explicit value, so reordering the members keeps their numbers.
 */
namespace VALROVIA.Glocalization
{
    public enum LocaleManagementPolicy
    {
        Manual = 0,
        ManualCascade = 1,
        AutoCascade = 2,
    }

    public enum LocalizableType
    {
        BuiltIn = 0,
        Custom = 1,
    }

    public enum LocalizationBundleMode
    {
        Standard = 0,
        External = 1,
    }

    public enum LocalizedFieldMemberType
    {
        None = 0,
        Field = 1,
        Property = 2,
    }
}
