/*
 * Empty abstract base for manager classes, with no members.
 */
namespace FS.Managers
{
    public abstract class AbstractManager
    {
    }
}
