// Replaces the maker's library: extension methods on values, lists and dictionaries.
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class Exts {
    public static B mapVal<A, B>(this A a, Fn<A, B> f) { return f(a); }

    public static Option<A> get<A>(this IList<A> list, int i) {
      return i >= 0 && i < list.Count ? F.some(list[i]) : F.none<A>();
    }

    public static string asString<K, V>(this IDictionary<K, V> d) {
      return "{" + string.Join(", ", d.Select(p => p.Key + " -> " + p.Value)) + "}";
    }
  }
}
