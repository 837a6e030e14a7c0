/*
 * Edit-mode test harness. CalculateTestPath uses the assigned graph or looks one up by agent type,
 * then builds a fresh path between two transforms. Gizmos draw the result.
 */
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
    [ExecuteInEditMode]
    public class SimpleFlyPathTest : MonoBehaviour
    {
        [SerializeField] private SimpleFlyAgentType _agentType;
        [SerializeField] private Transform _testOrigin;
        [SerializeField] private Transform _testDestination;
        [SerializeField] private SimpleFlyGraph _graph;
        private SimpleFlyPath _path;

        public void CalculateTestPath()
        {
            if (!_graph)
            {
                _graph = SimpleFly.GetGraph(_agentType);
            }

            // A new SimpleFlyPath starts at index 0, so the existing-route reuse never applies to
            // test runs.
            _path = new SimpleFlyPath(_graph);
            _path.Calculate(_testOrigin.position, _testDestination.position);
        }

        public void ClearPath()
        {
            _path?.Clear();
        }

        private void OnDrawGizmos()
        {
            _path?.DrawGizmos();
        }
    }
}
