/*
 * Declares an empty class with no members in this namespace.
 */
namespace Assets.Scripts.windowsTest
{
    class RegularFormula
    {

    }
}
