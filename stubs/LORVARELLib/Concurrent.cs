// Replaces the maker's library: single-threaded futures completed from coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  public class Future<A> {
    internal A v;
    internal Exception err;
    bool done;
    Action listeners = delegate {};

    public Option<A> value { get { return done && err == null ? F.some(v) : F.none<A>(); } }

    internal void complete(A v, Exception err) {
      if (done) return;
      this.v = v; this.err = err; done = true;
      listeners();
    }

    internal void onComplete(Action a) { if (done) a(); else listeners += a; }

    public void onSuccess(Action<A> a) { onComplete(() => { if (err == null) a(v); }); }
    public void onFailure(Action<Exception> a) { onComplete(() => { if (err != null) a(err); }); }

    public Future<B> flatMap<B>(Fn<A, Future<B>> f) {
      var r = new Future<B>();
      onComplete(() => {
        if (err != null) { r.complete(default(B), err); return; }
        Future<B> fb;
        try { fb = f(v); } catch (Exception e) { r.complete(default(B), e); return; }
        fb.onComplete(() => r.complete(fb.v, fb.err));
      });
      return r;
    }

    public Future<B> map<B>(Fn<A, B> f) {
      return flatMap(a => { var r = new Future<B>(); r.complete(f(a), null); return r; });
    }

    public Future<A> recover(Fn<Exception, Option<A>> f) {
      var r = new Future<A>();
      onComplete(() => {
        var o = err == null ? F.some(v) : f(err);
        r.complete(o.getOrElse(v), o.isEmpty ? err : null);
      });
      return r;
    }
  }

  public class FutureImpl<A> : Future<A> {
    public void completeSuccess(A a) { complete(a, null); }
    public void completeError(Exception e) { complete(default(A), e); }
  }

  public static class Future {
    public static Future<A> firstOf<A>(params Future<A>[] fs) {
      var r = new Future<A>();
      foreach (var f in fs) f.onComplete(() => r.complete(f.v, f.err));
      return r;
    }

    public static Future<A> firstOfSuccessful<A>(IEnumerable<Future<A>> fs) {
      var r = new Future<A>();
      var list = fs.ToList();
      var left = list.Count;
      foreach (var f in list) f.onComplete(() => {
        if (f.err == null || --left == 0) r.complete(f.v, f.err);
      });
      return r;
    }
  }

  public static class ASync {
    class Runner : MonoBehaviour {}
    static Runner runner;

    static void start(object wait, Action a) {
      if (!runner) {
        var go = new GameObject("ASync");
        UnityEngine.Object.DontDestroyOnLoad(go);
        runner = go.AddComponent<Runner>();
      }
      runner.StartCoroutine(after(wait, a));
    }

    static IEnumerator after(object wait, Action a) { yield return wait; a(); }

    public static Future<WWW> www(Fn<WWW> create) {
      var f = new Future<WWW>();
      var w = create();
      start(w, () => f.complete(w, w.error == null ? null : new Exception(w.error)));
      return f;
    }

    public static void WithDelay(float seconds, Action a) { start(new WaitForSeconds(seconds), a); }
  }
}
