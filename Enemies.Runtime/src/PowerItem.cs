using Enemies.EnemyAi;

namespace Enemies.Runtime
{
    /// <summary>
    /// One stats object in a PowerLevelCollection and how many times it is registered.
    /// </summary>
    public class PowerItem
    {
        public IEnemyStats Stats;
        public int Number;

        public float Power => Stats.Power;
    }
}
