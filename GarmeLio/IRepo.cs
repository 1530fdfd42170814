/*
 * Declares an empty marker interface with no members.
 */
namespace GarmeLio
{
    public interface IRepo {
    }
}
