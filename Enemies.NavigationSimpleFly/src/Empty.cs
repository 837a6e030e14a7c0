/*
 * Each call builds a new empty list or dictionary, so callers may fill the result freely.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;

namespace Enemies.NavigationSimpleFly
{
  internal static class Empty
  {
    public static List<T> ListOf<T>() => Enumerable.Empty<T>().ToList();
    public static Dictionary<T, TK> DictionaryOf<T, TK>() => new Dictionary<T, TK>();
  }
}
