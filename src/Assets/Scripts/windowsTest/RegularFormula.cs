namespace Assets.Scripts.windowsTest
{
    /// <summary>
    /// Declares no members, so it holds no state or behaviour.
    /// </summary>
    class RegularFormula
    {

    }
}
