/*
 * Anything stored in a database exposes its name through GetName.
 */
namespace Brarorix.Top.Common.Database
{
    public interface IInfo
    {
        string GetName();
    }
}
