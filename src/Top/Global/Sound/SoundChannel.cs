namespace Brarorix.Top.Global.Sound
{
    /// <summary>
    /// The volume group a sound belongs to. Each channel has its own volume setting in the options.
    /// </summary>
    public enum SoundChannel
    {
        Sound,
        Music,
        Radio,
        Voices,
        Effect
    }
}
