/*
 * Stores undirected links between integer ids as a map from each id to the set of its neighbours.
 * Add and Remove update both ends, so a link always shows up in both ids' sets. Any lookup,
 * including the indexer, creates and keeps an empty set for an unknown id. Merge folds one id's
 * links into another and then deletes the folded id.
 */
using System.Collections.Generic;

namespace Doors.Runtime
{
    public class ConnectionCollection
    {
        /// <summary>
        /// Reading an unknown id returns a new empty set and stores it, so reads also grow the map.
        /// </summary>
        public IEnumerable<int> this[int id] => GetHash(id);

        public void Add(int fromId, int toId)
        {
            GetHash(fromId).Add(toId);
            GetHash(toId).Add(fromId);
        }

        public void Remove(int fromId, int toId)
        {
            GetHash(fromId).Remove(toId);
            GetHash(toId).Remove(fromId);
        }

        private HashSet<int> GetHash(int id)
        {
            if (_connections.TryGetValue(id, out var hash))
            {
                return hash;
            }
            
            hash = new HashSet<int>();
            _connections[id] = hash;
            return hash;
        }

        /// <summary>
        /// Example: with idA 1 and idB 2, where 2 links to {1, 3}, set 1 gains 3, set 3 swaps 2 for
        /// 1, and the entry for 2 is deleted.
        /// </summary>
        public void Merge(int idA, int idB)
        {
            var hashA = GetHash(idA);

            // The link between the two is dropped rather than turned into a self-link.
            hashA.Remove(idB);
            foreach (int connection in GetHash(idB))
            {
                if (connection == idA) continue;
                hashA.Add(connection);

                // Other ids' links to idB now point at idA.
                var hash = GetHash(connection);
                hash.Remove(idB);
                hash.Add(idA);
            }

            _connections.Remove(idB);
        }

        private readonly Dictionary<int, HashSet<int>> _connections = new Dictionary<int, HashSet<int>>();
    }
}
