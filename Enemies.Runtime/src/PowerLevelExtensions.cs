/*
 * Gathers power-level terms from a GameObject's descendants and tidies asset names for display.
 * The search walks the hierarchy depth-first with an explicit stack. It starts from the children
 * rather than the object itself, and it stops descending below any transform that carries at least
 * one term. The string helpers cut naming prefixes and suffixes down to a short label.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Enemies.Runtime
{
    public static class PowerLevelExtensions
    {
        public static IEnumerable<IPowerLevelTerm> GetTermsInChildren(this GameObject gameObject)
        {
            var powerTerms = new List<IPowerLevelTerm>();
            var stack = new Stack<Transform>();
            
    		// Only the children are pushed, so terms on the root object itself are never
    		// collected.
    		PushChildren(stack, gameObject.transform);
            
            while (stack.TryPop(out var transform))
            {
                // A transform with terms is collected and its subtree is skipped, so terms nested
                // under a term-bearing transform are never returned; a transform without terms has
                // its own children pushed instead.
                if (powerTerms.TryAddTerms(transform)) continue;
                
                PushChildren(stack, transform);
            }

            return powerTerms;
        }

        private static bool TryAddTerms(this List<IPowerLevelTerm> result, Transform transform)
        {
            var terms = transform.GetComponents<IPowerLevelTerm>();
            return result.TryAdd(terms);
        }

        private static bool TryAdd(this List<IPowerLevelTerm> result, IPowerLevelTerm[] terms)
        {
            // An empty array counts as no terms, so the caller keeps searching deeper.
            if (terms == null || terms.Length <= 0)
                return false;

            result.AddRange(terms);
            return true;
        }

        private static void PushChildren(this Stack<Transform> stack, Transform transform)
        {
            foreach (Transform child in transform)
            {
                stack.Push(child);
            }
        }
        
        /// <summary>
        /// Strips the "WeaponData_" prefix and a trailing test suffix, e.g.
        /// "WeaponData_Rifle_TEST" gives "Rifle".
        /// </summary>
        public static string NiceWeaponName(this string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            if (name.StartsWith("WeaponData_"))
            {
                name = name.Substring("WeaponData_".Length);
            }

            // The longer suffix must be tested first: with only the _TEST check,
            // "Rifle_NO_DAMAGE_TEST" would become "Rifle_NO_DAMAGE" instead of "Rifle".
            if (name.Contains("_NO_DAMAGE_TEST"))
            {
                name = name.Substring(0, name.IndexOf("_NO_DAMAGE_TEST"));
            }
            else if (name.Contains("_TEST"))
            {
                name = name.Substring(0, name.IndexOf("_TEST"));
            }
            
            return name;
        }

        public static string NiceName(this string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            
            // SurvivorFeatures_Damage_TEST
            var parts = name.Split('_');
            
            if (parts.Length == 0)
                return name;

            // Keeps the text after the last underscore, e.g. "Foo_Bar" gives "Bar"; a name without
            // underscores comes back whole, and one ending in an underscore gives an empty string.
            return parts[parts.Length - 1];
        }
    }
}
