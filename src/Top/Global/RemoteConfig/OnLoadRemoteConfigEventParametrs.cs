namespace Brarorix.Top.Global.RemoteConfig
{
    /// <summary>
    /// The payload of an OnLoadRemoteConfigEvent; it carries no data.
    /// </summary>
    public struct OnLoadRemoteConfigEventParametrs
    {
    }
}
