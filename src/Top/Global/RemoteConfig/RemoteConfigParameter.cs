/*
 * One remote config entry: its key for the loader, a boxed value, its enum name and its declared
 * value type.
 */
namespace Brarorix.Top.Global.RemoteConfig
{
    public class RemoteConfigParameter
    {
        public string Key;
        public object Value;
        public RemoteConfigParameterName ParameterName;
        public RemoteConfigParameterType ParameterType;
    }
}
