/*
 * Declares Repo as an IRepo implementation that adds no members of its own.
 */
namespace GarmeLio
{
    public class Repo : IRepo {
    }
}
