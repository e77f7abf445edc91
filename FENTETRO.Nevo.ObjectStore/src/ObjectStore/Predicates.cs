/*
 * Declares Predicates in the ObjectStore namespace as a class with no members.
 */
namespace ObjectStore
{
    public class Predicates
    {
    }

}
