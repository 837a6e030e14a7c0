using System.Collections.Generic;
using Enemies.NavigationSimpleFly;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The flying navigation's scene, as a scene file would hold it: ground, a wall with a door
    /// between west and east (its leaf goes when the choke point opens), node prefabs, a graph over a point source, and a choke point at the
    /// door. The tests build it too.
    /// </summary>
    public class FlyScene
    {
        public const int NodeLayer = 8, GroundLayer = 9, FlyerLayer = 10;
        public static readonly Vector3 West = new Vector3(-10, 2, -4), East = new Vector3(10, 2, -4);

        public SimpleFlyAgentType AgentType;
        public SimpleFlyGraph Graph;
        public SimpleFlyGraphReference Reference;
        public ChokePoint Choke;

        public static FlyScene Build()
        {
            Engine.NameLayer(NodeLayer, "SimpleFlyNode");
            Engine.NameLayer(GroundLayer, "Ground");
            Engine.NameLayer(FlyerLayer, "Flyer");
            Physics.IgnoreLayerCollision(FlyerLayer, NodeLayer);
            Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40), GroundLayer);
            Box("Wall", new Vector3(0, 6, -3), new Vector3(1, 12, 18), 0);
            Box("Wall beside the door", new Vector3(0, 6, 10.5f), new Vector3(1, 12, 3), 0);
            var doorLeaf = Box("Door leaf", new Vector3(0, 6, 7.5f), new Vector3(1, 12, 3), 0);

            var scene = new FlyScene { AgentType = ScriptableObject.CreateInstance<SimpleFlyAgentType>() };
            Engine.Set(scene.AgentType, "_layer", FlyerLayer);
            Engine.RunCommand(scene.AgentType, "Get Obstacle Layer Mask From Project Settings");
            Engine.Set(scene.AgentType, "_groundLayer", (LayerMask)LayerMask.GetMask("Ground"));
            Engine.Set(scene.AgentType, "_obstacleLayerMaskInclOtherNodes", (LayerMask)(scene.AgentType.ObstacleLayerMask | LayerMask.GetMask("SimpleFlyNode")));

            var points = new GameObject("Points");
            points.transform.position = new Vector3(0, 4, 0);
            Engine.Set(points.AddComponent<BoxPointSource>(), "_size", new Vector3(36, 8, 36));

            scene.Graph = new GameObject("Graph").AddComponent<SimpleFlyGraph>();
            Engine.Set(scene.Graph, "_agentType", scene.AgentType);
            Engine.Set(scene.Graph, "_nodePrefab", NodePrefab("Node", 1));
            Engine.Set(scene.Graph, "_minNodeDistance", 5f);
            Engine.Set(scene.Graph, "_maxNumberOfNodes", 40);
            Engine.Set(scene.Graph, "_pointSourceReference", points);
            scene.Graph.DoDrawGizmos = true;

            var door = new GameObject("Door");
            door.transform.position = new Vector3(0, 1.5f, 7.5f);
            scene.Choke = door.AddComponent<ChokePoint>();
            door.AddComponent<TrackEditorPositionChange>().OnPositionChanged.AddListener(scene.Choke.OnPositionChanged);
            Engine.Set(door.GetComponent<TrackEditorPositionChange>(), "_mode", 1);
            Engine.Set(scene.Choke, "_middlePoint", Child(door, "Middle", Vector3.zero));
            Engine.Set(scene.Choke, "_points", new List<Transform> { Child(door, "West", new Vector3(-3, 0, 0)), Child(door, "East", new Vector3(3, 0, 0)) });
            var chokePrefab = NodePrefab("ChokeNode", 0);
            Engine.Set(chokePrefab, "_isLockedConnections", true);
            Engine.Set(scene.Choke, "_prefab", chokePrefab);
            scene.Choke.OnOpen.AddListener(() => Object.Destroy(doorLeaf));

            scene.Reference = new GameObject("GraphReference").AddComponent<SimpleFlyGraphReference>();
            Engine.Set(scene.Reference, "_agentType", scene.AgentType);
            Engine.RunCommand(scene.Reference, "Refresh Graph");
            // The door is saved shut: the inspector's flag reaches the new choke nodes.
            Engine.Set(scene.Choke, "_isShut", true);
            return scene;
        }

        /// <summary>
        /// A flying agent at West on the flyer layer: a character controller with the agent's
        /// steering, and a grope whose front sensor and two side sensors turn it away from
        /// obstacles.
        /// </summary>
        public SimpleFlyAgent AddFlyer()
        {
            var flyer = new GameObject("Flyer") { layer = FlyerLayer };
            flyer.transform.position = West;
            Sensor(flyer, "Front", new Vector3(0, 0, 1), Vector3.right);
            Sensor(flyer, "Left", new Vector3(-0.7f, 0, 0.7f), Vector3.right);
            Sensor(flyer, "Right", new Vector3(0.7f, 0, 0.7f), Vector3.left);
            var controller = flyer.AddComponent<CharacterController>();
            var grope = flyer.AddComponent<SimpleFlyGrope>();
            var agent = flyer.AddComponent<SimpleFlyAgent>();
            Engine.Set(agent, "_agentType", AgentType);
            Engine.Set(agent, "_steering._characterController", controller);
            Engine.Set(agent, "_steering._agentType", AgentType);
            Engine.Set(agent, "_steering._grope", grope);
            return agent;
        }

        private static void Sensor(GameObject flyer, string name, Vector3 offset, Vector3 avoidDirection) =>
            Engine.Set(Child(flyer, name, offset).gameObject.AddComponent<SimpleFlyGropeSensor>(), "_avoidDirection", avoidDirection);

        public static GameObject Box(string name, Vector3 center, Vector3 size, int layer)
        {
            var box = new GameObject(name) { layer = layer };
            box.transform.position = center;
            box.AddComponent<BoxCollider>().size = size;
            return box;
        }

        private static Transform Child(GameObject parent, string name, Vector3 offset)
        {
            var child = new GameObject(name).transform;
            child.position = parent.transform.position + offset;
            child.parent = parent.transform;
            return child;
        }

        /// <summary>
        /// A node prefab: a trigger on the node layer whose tracker, in the given mode (0 locks the
        /// position, 1 raises the event), tells the node that it moved.
        /// </summary>
        private static SimpleFlyNode NodePrefab(string name, int trackerMode)
        {
            var prefab = Engine.Prefab(name);
            prefab.layer = NodeLayer;
            prefab.AddComponent<SphereCollider>().isTrigger = true;
            var node = prefab.AddComponent<SimpleFlyNode>();
            var tracker = prefab.AddComponent<TrackEditorPositionChange>();
            Engine.Set(tracker, "_mode", trackerMode);
            tracker.OnPositionChanged.AddListener(node.OnPositionChanged);
            return node;
        }
    }
}
