// Replaces the maker's library: dotted-path configuration over JSON, with variable overrides.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Configuration {
  public interface IConfig {
    IConfig getSubConfig(string key);
    Option<IConfig> optSubConfig(string key);
    string getString(string key);
    Option<string> optString(string key);
    bool getBool(string key);
    int getInt(string key);
    float getFloat(string key);
    Option<float> optFloat(string key);
    IList<string> getStringList(string key);
  }

  public class Config : IConfig {
    readonly JsonNode root;
    protected readonly string path;

    public Config(JsonNode root, string path = "") { this.root = root; this.path = path; }
    protected Config(Config c) : this(c.root, c.path) {}

    public static Future<Config> apply(string url) {
      return ASync.www(() => new WWW(url)).map(w => new Config(JsonNode.Parse(w.text)));
    }

    protected JsonNode at(string fullKey) {
      var n = root;
      foreach (var k in fullKey.Split('.')) n = (n as JsonObject)?[k];
      return n;
    }

    protected virtual JsonNode find(string key) { return at(path + key); }
    protected virtual IConfig child(string key) { return new Config(root, path + key + "."); }

    Option<T> opt<T>(string key) {
      var n = find(key);
      T v = default(T);
      return n is T t ? F.some(t) : n is JsonValue jv && jv.TryGetValue(out v) ? F.some(v) : F.none<T>();
    }

    T get<T>(string key) {
      return opt<T>(key).getOrElse(() => {
        throw new Exception("Config: no " + typeof(T).Name + " at '" + path + key + "'");
      });
    }

    public Option<IConfig> optSubConfig(string key) { return opt<JsonObject>(key).map(_ => child(key)); }
    public IConfig getSubConfig(string key) { get<JsonObject>(key); return child(key); }
    public string getString(string key) { return get<string>(key); }
    public Option<string> optString(string key) { return opt<string>(key); }
    public bool getBool(string key) { return get<bool>(key); }
    public int getInt(string key) { return get<int>(key); }
    public float getFloat(string key) { return get<float>(key); }
    public Option<float> optFloat(string key) { return opt<float>(key); }
    public IList<string> getStringList(string key) {
      return get<JsonArray>(key).Select(n => n.GetValue<string>()).ToList();
    }
  }

  public class VariableConfig : Config {
    readonly Dictionary<string, string> variables;
    readonly List<IList<string>> overrides;

    public VariableConfig(
      IConfig config, Dictionary<string, string> variables, List<IList<string>> overrides
    ) : base((Config) config) {
      this.variables = variables; this.overrides = overrides;
    }

    protected override JsonNode find(string key) {
      return Enumerable.Reverse(overrides)
        .Select(o => string.Join(".", o.Select(v => variables[v])) + ".").Append("")
        .Select(p => at(p + path + key)).FirstOrDefault(n => n != null);
    }

    protected override IConfig child(string key) {
      return new VariableConfig(base.child(key), variables, overrides);
    }
  }
}
