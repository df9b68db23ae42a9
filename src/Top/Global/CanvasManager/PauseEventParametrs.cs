namespace Brarorix.Top.Global.CanvasManager
{
    /// <summary>
    /// The payload of a PauseEvent; it carries no data.
    /// </summary>
    public struct PauseEventParametrs
    {
    }
}
