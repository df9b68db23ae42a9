namespace Brarorix.Top.Global.Localization
{
    /// <summary>
    /// The payload of a LanguageChangedEvent; it carries no data.
    /// </summary>
    public struct LanguageChangedEventParametrs
    {
    }
}
