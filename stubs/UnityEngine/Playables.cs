// Stand-in of the Unity engine's Timeline player: a PlayableDirector keeps its duration; nothing
// is played.
namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        /// <summary>Seconds the timeline lasts.</summary>
        public double duration { get; set; }

        public void Play() { }
        public void Stop() { }
    }
}
