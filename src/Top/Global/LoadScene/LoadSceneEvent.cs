/*
 * Scene-load event type; adds no members beyond its SceneEvent base.
 */
namespace Brarorix.Top.Global.LoadScene
{
    public class LoadSceneEvent : SceneEvent
    {
    }
}
