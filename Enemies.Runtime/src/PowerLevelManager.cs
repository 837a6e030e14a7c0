/*
 * Holds the scene-wide enemy power total: enemies register and unregister their stats, and readers
 * compare the total against a fixed maximum of 5000. The instance is found lazily by a scene
 * search and cleared on destroy.
 */
using Enemies.EnemyAi;
using UnityEngine;

namespace Enemies.Runtime
{
    public class PowerLevelManager : MonoBehaviour
    {
        private static PowerLevelManager _instance;

        private PowerLevelCollection _collection = new PowerLevelCollection();

        public float CurrentPowerLevel => _collection.Power;
        public float MaxPowerLevel => 5000f;
        
        public static PowerLevelManager Instance 
        {
            get  
            {
                if (_instance != default)
                    return _instance;

                // Yields null when no manager exists in the scene, and the search then repeats on
                // every access until one is found.
                _instance = FindObjectOfType<PowerLevelManager>();
                return _instance;
            }
        }

        public void Register(IEnemyStats stats)
        {
            _collection.Add(stats);
        }
        
        public void Unregister(IEnemyStats stats)
        {
            _collection.Remove(stats);
        }
        
        private void OnDestroy()
        {
            // Clearing the static reference makes the next Instance access search the scene again.
            _instance = default;
        }
    }
}
