// Replaces the maker's library: Option, pairs and function helpers.
using System.Collections.Generic;
using System.Linq;

namespace com.beltelor.LORVARELLib.Functional {
  public delegate R Fn<R>();
  public delegate R Fn<A, R>(A a);

  public struct Option<A> {
    readonly A v;
    readonly bool defined;
    public Option(A v) { this.v = v; defined = true; }
    public bool isEmpty { get { return !defined; } }
    public Option<B> map<B>(Fn<A, B> f) { return defined ? F.some(f(v)) : F.none<B>(); }
    public A getOrElse(A a) { return defined ? v : a; }
    public A getOrElse(Fn<A> f) { return defined ? v : f(); }
    public override string ToString() { return defined ? "Some(" + v + ")" : "None"; }
  }

  public class Pair<A, B> {
    public readonly A _1;
    public readonly B _2;
    public Pair(A a, B b) { _1 = a; _2 = b; }
  }

  public static class F {
    public static Option<A> some<A>(A a) { return new Option<A>(a); }
    public static Option<A> none<A>() { return new Option<A>(); }
    public static Pair<A, B> t<A, B>(A a, B b) { return new Pair<A, B>(a, b); }
    public static Dictionary<K, V> dict<K, V>(params Pair<K, V>[] ps) { return ps.ToDictionary(p => p._1, p => p._2); }
    public static A[] arrayFill<A>(int n, Fn<int, A> f) { return Enumerable.Range(0, n).Select(f.Invoke).ToArray(); }
  }
}
