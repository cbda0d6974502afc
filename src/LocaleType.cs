/// <summary>
/// Five locales numbered 0 to 4; MAX_LOCALE equals their count, 5.
/// </summary>
public enum LocaleType
{
    EN,
    SE,
    DK,
    NO,
    DE,
    MAX_LOCALE
};
