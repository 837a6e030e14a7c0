/*
 * Tallies enemy power by keeping one entry per distinct stats object, with a count of how many
 * times it is registered. Add either increments an entry or creates one, Remove decrements an
 * entry and drops it at zero, and Power sums each entry's power times its count.
 */
using System.Collections.Generic;
using System.Linq;
using Enemies.EnemyAi;

namespace Enemies.Runtime
{
    public class PowerLevelCollection
    {
        private List<PowerItem> _powerItems = new List<PowerItem>();
        
        public float Power
        {
            get
            {
                // Worked case: two enemies sharing stats with Power 50, plus one with Power 30,
                // give 50 * 2 + 30 * 1 = 130.
                var result = 0f;
                
                foreach (var item in _powerItems)
                {
                    result += item.Power * item.Number;
                }

                return result;
            }
        }

        public int Size => _powerItems.Count;

        public void Add(IEnemyStats stats)
        {
            if (stats == default)
                return;

            // The operands are interface-typed, so == compares references, and two separate stats
            // objects with equal values get separate entries.
            var item = _powerItems.FirstOrDefault(x => x.Stats == stats);

            if (item != default)
            {
                item.Number++;
                return;
            }
            
            item = new PowerItem
            {
                Stats = stats,
                Number = 1
            };

            _powerItems.Add(item);
        }

        public void Remove(IEnemyStats stats)
        {
            if (stats == default)
                return;

            var item = _powerItems.FirstOrDefault(x => x.Stats == stats);

            // Removing stats that were never added, or were already fully removed, is ignored.
            if (item == default)
                return;

            item.Number--;
            
            // Dropping the entry at zero keeps Size equal to the number of distinct stats still
            // registered.
            if (item.Number == 0)
                _powerItems.Remove(item);
        }
    }
}
