/*
 * Checks how the door graph tracks areas. The open state spreads from area zero along connections.
 * A merge keeps the lower of the two ids and rewires the other's links onto it. New areas take ids
 * above any still in use.
 */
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

            // Neither 1 nor 2 is open yet, so this link opens nothing until 0 connects to 1 and
            // the opening runs on to 2.
            graph.Connect(1, 2);
            Assert.Equal(new[] { 0 }, Open(graph));

            graph.Connect(0, 1);
            Assert.Equal(new[] { 0, 1, 2 }, Open(graph));

            graph.Connect(new List<int> { 2, 3 });
            Assert.True(graph.IsOpened(3));
        }

        [Fact]
        public void TryMerge_RepointsLinksSoALaterConnectStillOpensThroughTheMergedArea()
        {
            var graph = DoorGraph.Create(AgentType.HumanoidNormal, Vector3.zero);
            graph.SetSize(5);
            graph.Connect(1, 2);
            graph.Connect(3, 4);

            // Area 3 folds into 2 and its link to 4 moves onto 2, so connecting 0 and 4 opens 4,
            // then 2, then 1.
            Assert.True(graph.TryMerge(3, 2));
            Assert.Equal(new[] { 0, 1, 2, 4 }, graph.Areas.Select(a => a.Id));

            graph.Connect(0, 4);
            Assert.Equal(new[] { 0, 1, 2, 4 }, Open(graph));
        }

        [Fact]
        public void TryMerge_RefusesSameOrUnknownIdsAndCarriesTheOpenStateDown()
        {
            var graph = DoorGraph.Create(AgentType.HumanoidNormal, Vector3.zero);
            graph.SetSize(3);
            // A merge with itself or with an id that does not exist returns false and changes
            // nothing checked here.
            Assert.False(graph.TryMerge(1, 1));
            Assert.False(graph.TryMerge(1, 7));

            graph.OpenArea(2);
            // Area 2 was open, so area 1, which survives the merge, becomes open.
            Assert.True(graph.TryMerge(2, 1));
            Assert.True(graph.IsOpened(1));
            Assert.False(graph.IsOpened(2));
        }

        [Fact]
        public void AddArea_AfterAMergeGivesAnIdAboveEveryIdInUse()
        {
            var graph = DoorGraph.Create(AgentType.HumanoidNormal, Vector3.zero);
            graph.SetSize(3);
            graph.TryMerge(0, 1);
            // The merge leaves ids 0 and 2; growing back to three areas adds id 3, one above the
            // largest, instead of reusing 1.
            graph.SetSize(3);
            Assert.Equal(new[] { 0, 2, 3 }, graph.Areas.Select(a => a.Id));
        }

        [Fact]
        public void GetOrCreateDoorArea_ReturnsTheAcceptedAreaElseAddsAColouredOne()
        {
            var graph = DoorGraph.Create(AgentType.HumanoidNormal, new Vector3(1, 0, 0));
            // The graph was created at (1, 0, 0), so area 0's sample passes the first predicate.
            // The second predicate accepts no area, so a closed, coloured area 1 is added at (9,
            // 0, 0), and the third call finds it.
            Assert.Equal(0, graph.GetOrCreateDoorArea(Vector3.zero, sample => sample.x == 1).Id);

            var created = graph.GetOrCreateDoorArea(new Vector3(9, 0, 0), sample => sample.x == 9);
            Assert.Equal(1, created.Id);
            Assert.NotEqual(default, created.Color);
            Assert.False(created.IsOpen);
            Assert.Equal(1, graph.GetOrCreateDoorArea(Vector3.zero, sample => sample.x == 9).Id);
        }

        [Fact]
        public void Connect_IgnoresUnknownAndEqualIds()
        {
            var graph = DoorGraph.Create(AgentType.HumanoidNormal, Vector3.zero);
            graph.SetSize(2);
            graph.Connect(0, 5);
            graph.Connect(1, 1);
            graph.Connect(new List<int> { 1 });
            Assert.Equal(new[] { 0 }, Open(graph));
            Assert.False(graph.IsOpened(5));
        }
    }
}
