// Stand-in of Unity.Entities, not the package itself: entities and their components, systems and
// groups in a world whose system tree is built from UpdateInGroup and UpdateAfter, and jobs over
// entities, run at once on the updating world.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Jobs;

namespace Unity.Entities
{
    /// <summary>
    /// Equality and hashing here use Index only. A Unity.Entities Entity also carries a Version,
    /// and its equality compares both.
    /// </summary>
    public struct Entity : IEquatable<Entity>
    {
        public int Index;

        public bool Equals(Entity other) => Index == other.Index;
        public override bool Equals(object other) => other is Entity e && Equals(e);
        public override int GetHashCode() => Index;
        public static bool operator ==(Entity a, Entity b) => a.Index == b.Index;
        public static bool operator !=(Entity a, Entity b) => a.Index != b.Index;
        public override string ToString() => $"Entity({Index})";
    }

    public interface IComponentData
    {
    }

    public interface IEnableableComponent
    {
    }

    public interface ISystem
    {
        void OnCreate(ref SystemState state) { }
        void OnUpdate(ref SystemState state) { }
    }

    public interface IJobEntity
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public class UpdateInGroupAttribute : Attribute
    {
        public UpdateInGroupAttribute(Type groupType) => GroupType = groupType;
        public Type GroupType { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public class UpdateAfterAttribute : Attribute
    {
        public UpdateAfterAttribute(Type systemType) => SystemType = systemType;
        public Type SystemType { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class RequireMatchingQueriesForUpdateAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Struct)]
    public class WithAllAttribute : Attribute
    {
        public WithAllAttribute(params Type[] types) => Types = types;
        public Type[] Types { get; }
    }

    [AttributeUsage(AttributeTargets.Struct)]
    public class WithNoneAttribute : Attribute
    {
        public WithNoneAttribute(params Type[] types) => Types = types;
        public Type[] Types { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class EntityIndexInQueryAttribute : Attribute
    {
    }

    public struct TimeData
    {
        public float DeltaTime;
    }

    public struct WorldUnmanaged
    {
        internal World World;
        public TimeData Time => new TimeData { DeltaTime = World.DeltaTime };
    }

    public struct SystemState
    {
        internal World World;
        public JobHandle Dependency;
        public WorldUnmanaged WorldUnmanaged => new WorldUnmanaged { World = World };
        public EntityManager EntityManager => World.EntityManager;

        public ComponentLookup<T> GetComponentLookup<T>(bool isReadOnly = false) where T : struct, IComponentData =>
            new ComponentLookup<T> { Manager = World.EntityManager };
    }

    public struct ComponentLookup<T> where T : struct, IComponentData
    {
        internal EntityManager Manager;

        public void Update(ref SystemState state) => Manager = state.EntityManager;
        public bool HasComponent(Entity entity) => Manager.HasComponent<T>(entity);
        public T this[Entity entity] => Manager.GetComponentData<T>(entity);
        public void SetComponentEnabled(Entity entity, bool value) => Manager.SetComponentEnabled<T>(entity, value);
    }

    /// <summary>
    /// Updates its children in order.
    /// </summary>
    public abstract class ComponentSystemGroup
    {
        internal readonly List<SystemSlot> Children = new List<SystemSlot>();

        protected virtual void OnUpdate()
        {
            foreach (var child in Children) child.Update();
        }

        internal void Update() => OnUpdate();
    }

    public class FixedStepSimulationSystemGroup : ComponentSystemGroup
    {
    }

    internal sealed class SystemSlot
    {
        public Type Type;
        public ComponentSystemGroup Group;
        public ISystem System;
        public SystemState State;

        public void Update()
        {
            if (Group != null) Group.Update();
            else System.OnUpdate(ref State);
        }

        public IEnumerable<Type> Tree() => new[] { Type }.Concat(Group?.Children.SelectMany(c => c.Tree()) ?? Enumerable.Empty<Type>());
    }

    public class EntityManager
    {
        private readonly List<Entity> _entities = new List<Entity>();
        private readonly Dictionary<(Entity, Type), object> _components = new Dictionary<(Entity, Type), object>();
        private readonly HashSet<(Entity, Type)> _disabled = new HashSet<(Entity, Type)>();

        public Entity CreateEntity()
        {
            var entity = new Entity { Index = _entities.Count };
            _entities.Add(entity);
            return entity;
        }

        public void AddComponentData<T>(Entity entity, T data) where T : struct, IComponentData => _components[(entity, typeof(T))] = data;
        public bool HasComponent<T>(Entity entity) => _components.ContainsKey((entity, typeof(T)));
        public T GetComponentData<T>(Entity entity) where T : struct, IComponentData => (T)_components[(entity, typeof(T))];

        public bool IsComponentEnabled<T>(Entity entity) => HasComponent<T>(entity) && !_disabled.Contains((entity, typeof(T)));

        public void SetComponentEnabled<T>(Entity entity, bool value)
        {
            if (value) _disabled.Remove((entity, typeof(T)));
            else _disabled.Add((entity, typeof(T)));
        }

        public Entity CreateSingleton<T>(T data) where T : struct, IComponentData
        {
            var entity = CreateEntity();
            AddComponentData(entity, data);
            return entity;
        }

        internal T GetSingleton<T>() => (T)_components.Single(c => c.Key.Item2 == typeof(T)).Value;

        internal void SetSingleton<T>(T data) => _components[_components.Keys.Single(k => k.Item2 == typeof(T))] = data;

        // An enableable component counts only while enabled.
        private bool Has(Entity entity, Type type) =>
            _components.ContainsKey((entity, type)) && !_disabled.Contains((entity, type));

        /// <summary>
        /// Runs the job's Execute over every entity that has the components of its parameters and
        /// of WithAll, and none of WithNone, writing ref parameters back.
        /// </summary>
        internal void Run(object job)
        {
            var type = job.GetType();
            var execute = type.GetMethod("Execute", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var parameters = execute.GetParameters();
            var all = parameters.Where(p => p.ParameterType.IsByRef).Select(p => p.ParameterType.GetElementType())
                .Concat(type.GetCustomAttributes<WithAllAttribute>().SelectMany(a => a.Types)).ToList();
            var none = type.GetCustomAttributes<WithNoneAttribute>().SelectMany(a => a.Types).ToList();
            int indexInQuery = 0;
            foreach (var entity in _entities.Where(e => all.All(t => Has(e, t)) && !none.Any(t => Has(e, t))).ToList())
            {
                var args = parameters.Select(p =>
                    p.ParameterType == typeof(Entity) ? entity :
                    p.IsDefined(typeof(EntityIndexInQueryAttribute)) ? indexInQuery :
                    _components[(entity, p.ParameterType.GetElementType())]).ToArray();
                execute.Invoke(job, args);
                for (int i = 0; i < parameters.Length; i++)
                    if (parameters[i].ParameterType.IsByRef && !parameters[i].IsIn)
                        _components[(entity, parameters[i].ParameterType.GetElementType())] = args[i];
                indexInQuery++;
            }
        }
    }

    public static class SystemAPI
    {
        public static T GetSingleton<T>() where T : struct, IComponentData => World.Updating.EntityManager.GetSingleton<T>();
        public static void SetSingleton<T>(T data) where T : struct, IComponentData => World.Updating.EntityManager.SetSingleton(data);
    }

    /// <summary>
    /// What the package's source generator writes for each job: scheduling runs it at once.
    /// </summary>
    public static class JobEntityExtensions
    {
        public static JobHandle ScheduleParallel<T>(this T job) where T : struct, IJobEntity => job.ScheduleParallel(default);

        public static JobHandle ScheduleParallel<T>(this T job, JobHandle dependsOn) where T : struct, IJobEntity
        {
            World.Updating.EntityManager.Run(job);
            return dependsOn;
        }

        public static JobHandle Schedule<T>(this T job, JobHandle dependsOn) where T : struct, IJobEntity => job.ScheduleParallel(dependsOn);
    }

    public class World
    {
        internal static World Updating;
        private readonly SystemSlot _root;

        public EntityManager EntityManager { get; } = new EntityManager();

        /// <summary>The fixed step that each update advances by.</summary>
        public float DeltaTime { get; } = 1f / 60f;

        /// <summary>Stand-in only: the groups and systems in the order that an update runs them.</summary>
        public IReadOnlyList<Type> UpdateOrder => _root.Tree().ToList();

        internal World(IEnumerable<Type> systemTypes)
        {
            var slots = systemTypes.ToDictionary(t => t, t => new SystemSlot
            {
                Type = t,
                Group = typeof(ComponentSystemGroup).IsAssignableFrom(t) ? (ComponentSystemGroup)Activator.CreateInstance(t) : null,
                System = typeof(ComponentSystemGroup).IsAssignableFrom(t) ? null : (ISystem)Activator.CreateInstance(t),
                State = new SystemState { World = this },
            });
            // Here the fixed step group is the root that Update runs. In Unity's default world it
            // sits inside SimulationSystemGroup, beside the initialization and presentation
            // groups.
            _root = slots[typeof(FixedStepSimulationSystemGroup)];
            foreach (var group in slots.Values.Where(s => s.Group != null))
            {
                // A system without UpdateInGroup falls into the fixed step group here. Unity puts
                // it in SimulationSystemGroup.
                var children = slots.Values.Where(s => s != _root && (s.Type.GetCustomAttribute<UpdateInGroupAttribute>()?.GroupType ?? typeof(FixedStepSimulationSystemGroup)) == group.Type);
                group.Group.Children.AddRange(SortByUpdateAfter(children.OrderBy(s => s.Type.FullName).ToList()));
            }
            var previous = Updating;
            Updating = this;
            foreach (var slot in slots.Values.Where(s => s.System != null)) slot.System.OnCreate(ref slot.State);
            Updating = previous;
        }

        // Each system after those it names in UpdateAfter, otherwise in name order.
        private static IEnumerable<SystemSlot> SortByUpdateAfter(List<SystemSlot> slots)
        {
            var done = new List<SystemSlot>();
            while (done.Count < slots.Count)
            {
                var next = slots.First(s => !done.Contains(s) && s.Type.GetCustomAttributes<UpdateAfterAttribute>()
                    .All(a => done.Any(d => d.Type == a.SystemType) || slots.All(o => o.Type != a.SystemType)));
                done.Add(next);
            }
            return done;
        }

        /// <summary>Runs the system tree once, by one fixed step.</summary>
        public void Update()
        {
            var previous = Updating;
            Updating = this;
            try
            {
                _root.Update();
            }
            finally
            {
                Updating = previous;
            }
        }
    }

    /// <summary>
    /// Makes the default world, with every group and system of the loaded assemblies and of those
    /// they reference.
    /// </summary>
    public static class DefaultWorldInitialization
    {
        public static World Initialize(string defaultWorldName)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetReferencedAssemblies().Select(TryLoad).Append(a))
                .Where(a => a != null).Distinct();
            var types = assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract &&
                (typeof(ComponentSystemGroup).IsAssignableFrom(t) || t.IsValueType && typeof(ISystem).IsAssignableFrom(t)));
            return new World(types.Distinct());
        }

        private static Assembly TryLoad(AssemblyName name)
        {
            try
            {
                return Assembly.Load(name);
            }
            catch (System.IO.IOException)
            {
                return null;
            }
        }
    }
}
