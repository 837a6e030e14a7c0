using System;

namespace Enemies.Runtime
{
    /// <summary>
    /// Holds the AStar graph id that goes with an enum field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public class AStarIdAttribute : Attribute
    {
        public int ID { get; }

        public AStarIdAttribute(int id)
        {
            ID = id;
        }
    }
}
