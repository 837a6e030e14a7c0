using System.Collections.Generic;
using System.Linq;
using Doors.Runtime;
using Enemies.Runtime;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DoorsTests : SceneTest
    {
        private static int[] Open(DoorGraph graph) => graph.Areas.Where(a => a.IsOpen).Select(a => a.Id).ToArray();

        [Fact]
        public void DoorGraph_AreasOpenAsTheyAreConnectedToAreaZero()
        {
            var graph = DoorGraph.Create(AgentType.HumanoidNormal, Vector3.zero);
            graph.SetSize(4);

            graph.Connect(1, 2);
            Assert.Equal(new[] { 0 }, Open(graph));

            graph.Connect(0, 1);
            Assert.Equal(new[] { 0, 1, 2 }, Open(graph));

            graph.Connect(new List<int> { 2, 3 });
            Assert.True(graph.IsOpened(3));
        }
    }
}
