/*
 * Exposes an enemy's stats object to code that holds only this interface.
 */
using Enemies.EnemyAi;
using UnityEngine;

namespace Enemies.Runtime
{
    public interface IEnemyStatsProvider
    {
        IEnemyStats EnemyStats { get; }
    }
}
