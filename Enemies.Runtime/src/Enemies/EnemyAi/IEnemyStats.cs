namespace Enemies.EnemyAi
{
    /// <summary>
    /// The stats of one kind of enemy, as far as the power level register reads them.
    /// </summary>
    public interface IEnemyStats
    {
        float Power { get; }
    }
}
