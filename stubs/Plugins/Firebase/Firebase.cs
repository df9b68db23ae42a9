// Stand-in of the Firebase SDK: the app check (FirebaseApp, DependencyStatus), analytics
// (Firebase.Analytics) and remote config (Firebase.RemoteConfig) as the game calls them. No network
// is reached: dependencies are always available, analytics keeps what it is sent in memory, remote
// config answers with the defaults set on it, and every task is complete when it is returned.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public static class FirebaseApp
    {
        /// <summary>Nothing is installed on a device here, so nothing is ever missing.</summary>
        public static DependencyStatus CheckDependencies()
        {
            return DependencyStatus.Available;
        }

        public static Task<DependencyStatus> FixDependenciesAsync()
        {
            return Task.FromResult(CheckDependencies());
        }
    }
}
