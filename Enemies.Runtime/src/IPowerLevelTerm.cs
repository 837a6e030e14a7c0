namespace Enemies.Runtime
{
    /// <summary>
    /// Marks a component that adds a term to an object's power level.
    /// </summary>
    public interface IPowerLevelTerm
    {
    }
}
