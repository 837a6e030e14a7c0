/*
 * Keeps the areas an agent type can reach and an undirected link set between their ids, and tracks
 * which areas are open. Area 0 starts open. Each new link re-walks everything reachable from area
 * 0 and opens it, so openness spreads out from the starting area. Merging keeps the lower id,
 * moves the higher id's links onto it and carries its open state across. Areas are found by Id,
 * not by list position, because merges leave gaps in the ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Enemies.Runtime;
using UnityEngine;

namespace Doors.Runtime
{
    [Serializable]
    public class DoorGraph
    {
        [SerializeField] private AgentType _agentType;
        [SerializeField] private List<DoorArea> _doorAreas;

        public AgentType AgentType => _agentType;
        public IEnumerable<DoorArea> Areas => _doorAreas;

        /// <summary>
        /// Uses HumanoidNormal and a default area, which the other constructor turns into open area
        /// 0.
        /// </summary>
        public DoorGraph() : this(AgentType.HumanoidNormal, default)
        {
            
        }

        /// <summary>
        /// This field is private and lacks SerializeField, so Unity does not save the links along
        /// with the areas.
        /// </summary>
        private ConnectionCollection _connections = new ConnectionCollection();
        
        /// <summary>
        /// Whatever id the given area had, it becomes open area 0 and is the only entry.
        /// </summary>
        public DoorGraph(AgentType agentType, DoorArea doorArea)
        {
            _agentType = agentType;
            doorArea.Id = 0;
            doorArea.IsOpen = true;
            _doorAreas = new List<DoorArea> { doorArea, };
        }

        /// <summary>
        /// Only grows the list, never shrinks it; for example, a list holding only id 0 with size 3
        /// gains ids 1 and 2.
        /// </summary>
        public void SetSize(int size)
        {
            while (_doorAreas.Count < size)
            {
                DoorArea doorArea = default;
                AddArea(ref doorArea);
            }
        }
        public bool IsOpened(int id) => IsValidId(id) && GetDoorArea(id).IsOpen;

        /// <summary>
        /// Links every pair, so ids {1, 2, 3} give 1-2, 1-3 and 2-3, and the graph is re-walked
        /// after each pair.
        /// </summary>
        public void Connect(List<int> ids)
        {
            if (ids.Count <= 1)
            {
                return;
            }
            
            for (int indexA = 0; indexA < ids.Count - 1; indexA++)
            {
                for (int indexB = indexA + 1; indexB < ids.Count; indexB++)
                {
                    Connect(ids[indexA], ids[indexB]);
                }
            }
        }
        
        public void Connect(int idA, int idB)
        {
            if (!IsValidId(idA) || !IsValidId(idB))
            {
                return;
            }
            
            if (idA == idB)
            {
                return;
            }

            _connections.Add(idA, idB);
            // The walk starts at area 0 with an empty visited list; links between areas not
            // reachable from 0 open nothing.
            RefreshGraph(0, new List<int>());
        }

        /// <summary>
        /// Depth-first walk that only opens areas and never closes them; the visited list stops it
        /// from looping on cycles.
        /// </summary>
        private void RefreshGraph(int id, List<int> visited)
        {
            if (!IsValidId(id))
            {
                return;
            }
            
            if (visited.Contains(id))
            {
                return;
            }

            OpenArea(id);
            visited.Add(id);
            
            // An id with no links yields an empty set here, which ends that branch.
            foreach (int connection in _connections[id])
            {
                RefreshGraph(connection, visited);
            }
        }


        public bool IsValidId(int id) => _doorAreas.Any(x => x.Id == id);

        /// <summary>
        /// An unknown id returns the default struct, which reads as id 0 and closed.
        /// </summary>
        public DoorArea GetDoorArea(int id) => _doorAreas.FirstOrDefault(x => x.Id == id);

        private int GetIndexForDoorArea(int id) => _doorAreas.FindIndex(x => x.Id == id);

        /// <summary>
        /// The new id is written back through ref, so the caller's copy carries it.
        /// </summary>
        public void AddArea(ref DoorArea newArea)
        {
            // The new id is above every id in use, so ids 0 and 2 left after a merge give 3.
            newArea.Id = _doorAreas.Max(x => x.Id) + 1;
            _doorAreas.Add(newArea);
        }

        /// <summary>
        /// Returns false for equal or unknown ids; TryMerge(5, 2) removes area 5, moves its links
        /// to 2 and opens 2 if 5 was open.
        /// </summary>
        public bool TryMerge(int idA, int idB)
        {
            if (idA == idB)
            {
                return false;
            }

            if (_doorAreas.All(x => x.Id != idA))
            {
                return false;
            }
            
            if (_doorAreas.All(x => x.Id != idB))
            {
                return false;
            }
            
            int higherId = Math.Max(idA, idB);
            int lowerId = Math.Min(idA, idB);

            var higher = _doorAreas.First(x => x.Id == higherId);
            _doorAreas.Remove(higher);
            _connections.Merge(lowerId, higherId);

            if (higher.IsOpen)
            {
                OpenArea(lowerId);
            }
            
            return true;
        }
        
        /// <summary>
        /// The list hands back a copy of the struct, so it is changed and written back; unknown ids
        /// do nothing.
        /// </summary>
        public void OpenArea(int id)
        {
            int index = GetIndexForDoorArea(id);

            if (index == -1)
            {
                return;
            }

            var area = _doorAreas[index];
            area.IsOpen = true;
            _doorAreas[index] = area;
        }
        
        public static DoorGraph Create(AgentType agentType, Vector3 playerPosition)
        {
            var doorArea = new DoorArea
            {
                Id = 0,
                IsOpen = true,
                SamplePosition = playerPosition,
                Color = UnityEngine.Color.cyan
            };
            return new DoorGraph(agentType, doorArea);
        }

        /// <summary>
        /// The predicate receives each area's sample point, and the first match is returned as a
        /// copy; with no match, a new area at position gets the next id and a random colour.
        /// </summary>
        public DoorArea GetOrCreateDoorArea(Vector3 position, Func<Vector3, bool> IsSameAreaFunc)
        {
            foreach (var door in _doorAreas)
            {
                if (IsSameAreaFunc.Invoke(door.SamplePosition))
                {
                    return door;
                }
            }

            var doorArea = new DoorArea { SamplePosition = position, Color = UnityEngine.Random.ColorHSV() };
            AddArea(ref doorArea);
            return doorArea;
        }
    }
}
