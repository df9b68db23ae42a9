namespace Brarorix.Injectro.Core
{
    /// <summary>
    /// Marker for every object the contexts register, inject and hand out.
    /// </summary>
    public interface IBean
    {
    }
}
