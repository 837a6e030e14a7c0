/*
 * Tags an enum field with an integer Unity navigation id, readable through ID; at most one per
 * field.
 */
using System;

namespace Enemies.Runtime
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public class UnityNavIdAttribute : Attribute
    {
        public int ID { get; }

        public UnityNavIdAttribute(int id)
        {
            ID = id;
        }
    }
}
