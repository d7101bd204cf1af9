// Stand-in for the Firebase Realtime Database SDK (Firebase.Database) and the game's server: one JSON tree, queries, ValueChanged events delivered on the main thread once per frame, and the cloud function that keeps leaderboard/ and leaderboardMaxRank.
// The tree outlives the run, as a real server's data does: it is kept in firebase-database.json in the save folder (persistentDataPath), and read from there at the first use (a test may place the server's existing data there).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();
        public DatabaseReference RootReference => new DatabaseReference(new string[0]);
        public DatabaseReference GetReference(string path) => RootReference.Child(path);
        // The host part of the URL is ignored: there is one database.
        public DatabaseReference GetReferenceFromUrl(string url)
        {
            int s = url.IndexOf("://", StringComparison.Ordinal), p = url.IndexOf('/', s < 0 ? 0 : s + 3);
            return GetReference(p < 0 ? "" : url.Substring(p));
        }
    }

    public class DatabaseError
    {
        public int Code { get; }
        public string Message { get; }
        internal DatabaseError(int code, string message) { Code = code; Message = message; }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public DataSnapshot Snapshot { get; }
        public DatabaseError DatabaseError { get; }
        public ValueChangedEventArgs(DataSnapshot snapshot, DatabaseError error) { Snapshot = snapshot; DatabaseError = error; }
    }

    public class Query
    {
        internal readonly string[] path;
        string[] orderChild;
        JToken start, end;
        int first, last;
        internal Query(string[] path) { this.path = path; }

        Query With(Action<Query> f)
        {
            var q = new Query(path) { orderChild = orderChild, start = start, end = end, first = first, last = last };
            f(q);
            return q;
        }
        public Query OrderByChild(string child) => With(q => q.orderChild = DatabaseStore.Split(child));
        public Query LimitToFirst(int n) => With(q => q.first = n);
        public Query LimitToLast(int n) => With(q => q.last = n);
        public Query StartAt(double value) => With(q => q.start = value);
        public Query StartAt(string value) => With(q => q.start = value);
        public Query EndAt(double value) => With(q => q.end = value);
        public Query EndAt(string value) => With(q => q.end = value);

        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add => DatabaseStore.Listen(this, value);
            remove => DatabaseStore.Unlisten(this, value);
        }

        public FirebaseTask<DataSnapshot> GetValueAsync() => StandInNet.Run(DatabaseStore.NetworkError, TakeSnapshot);

        internal DataSnapshot TakeSnapshot()
        {
            var data = DatabaseStore.Get(path)?.DeepClone();
            var reference = new DatabaseReference(path);
            string key = path.Length == 0 ? null : path[path.Length - 1];
            if (orderChild == null && start == null && end == null && first <= 0 && last <= 0)
                return new DataSnapshot(key, data, reference, false);
            int Bound(JProperty p, JToken b) => orderChild == null ? DatabaseStore.CompareKeys(p.Name, (string)b) : DatabaseStore.CompareValues(Sort(p), b);
            var kids = ((data as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                .OrderBy(p => p, Comparer<JProperty>.Create((a, b) =>
                {
                    int c = orderChild == null ? 0 : DatabaseStore.CompareValues(Sort(a), Sort(b));
                    return c != 0 ? c : DatabaseStore.CompareKeys(a.Name, b.Name);
                }))
                .Where(p => (start == null || Bound(p, start) >= 0) && (end == null || Bound(p, end) <= 0));
            if (first > 0) kids = kids.Take(first);
            if (last > 0) kids = kids.TakeLast(last);
            var result = new JObject(kids.ToList());
            return new DataSnapshot(key, result.Count == 0 ? null : result, reference, true);
        }

        JToken Sort(JProperty p) => DatabaseStore.At(p.Value, orderChild);
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(string[] path) : base(path) { }
        public string Key => path.Length == 0 ? null : path[path.Length - 1];
        public DatabaseReference Child(string pathString) => new DatabaseReference(path.Concat(DatabaseStore.Split(pathString)).ToArray());

        /// <summary>
        /// Offline, a write fails at once with the network error and changes nothing. The SDK
        /// instead applies it locally and completes the task only once the server has it.
        /// </summary>
        FirebaseTask Write(Action a) => StandInNet.Run(DatabaseStore.NetworkError, a);
        public FirebaseTask SetRawJsonValueAsync(string json) => Write(() => DatabaseStore.Set(path, JToken.Parse(json)));
    }

    public class DataSnapshot
    {
        readonly JToken data;
        readonly bool ordered;
        internal DataSnapshot(string key, JToken data, DatabaseReference reference, bool ordered)
        {
            Key = key; this.data = data; Reference = reference; this.ordered = ordered;
        }
        public string Key { get; }
        public DatabaseReference Reference { get; }
        public bool Exists => data != null;
        public object Value => ToValue(data);
        public DataSnapshot Child(string path)
        {
            var segments = DatabaseStore.Split(path);
            return new DataSnapshot(segments.Length == 0 ? Key : segments[segments.Length - 1], DatabaseStore.At(data, segments), Reference.Child(path), false);
        }
        public IEnumerable<DataSnapshot> Children
        {
            get
            {
                var props = (data as JObject)?.Properties() ?? Enumerable.Empty<JProperty>();
                if (!ordered) props = props.OrderBy(p => p.Name, Comparer<string>.Create(DatabaseStore.CompareKeys));
                return props.Select(p => new DataSnapshot(p.Name, p.Value, Reference.Child(p.Name), false)).ToList();
            }
        }
        public string GetRawJsonValue() => data?.ToString(Formatting.None);

        // Objects as Dictionary<string, object>, whole numbers as long, others as double, string, bool.
        static object ToValue(JToken t)
        {
            if (t is JObject o) return o.Properties().ToDictionary(p => p.Name, p => ToValue(p.Value));
            if (!(t is JValue v)) return null;
            if (v.Type == JTokenType.Integer) return Convert.ToInt64(v.Value);
            if (v.Type == JTokenType.Float)
            {
                double d = Convert.ToDouble(v.Value);
                return d == Math.Floor(d) && Math.Abs(d) < 9e15 ? (object)(long)d : d;
            }
            return v.Value;
        }
    }

    // The game's server (its cloud function): whenever users/ changes, leaderboard/<uid> = {name, rating, rank} for each
    // user with metadata, ranked 0..N-1 by rating descending (ties by uid; the UI shows rank + 1 and medals for ranks 0-2),
    // and leaderboardMaxRank = N - 1.
    public static class StandInServer
    {
        // (wins, defeats, draws) -> rating. The host sets it to the project's Formulas.UserRating (rating 0 if unset).
        public static Func<int, int, int, int> RatingFormula;

        static int Rate(int w, int d, int dr) => RatingFormula?.Invoke(w, d, dr) ?? 0;

        internal static void Recompute(JObject root)
        {
            var rows = ((root["users"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                .Select(p => (uid: p.Name, meta: (p.Value as JObject)?["metadata"] as JObject))
                .Where(r => r.meta != null)
                .Select(r =>
                {
                    int I(string k) { var t = r.meta[k]; try { return t == null ? 0 : (int)t; } catch { return 0; } }
                    return (r.uid, name: r.meta["username"]?.ToString() ?? "", rating: Rate(I("wins"), I("defeats"), I("draws")));
                })
                .OrderByDescending(r => r.rating).ThenBy(r => r.uid, StringComparer.Ordinal).ToList();
            var board = new JObject();
            for (int i = 0; i < rows.Count; i++)
                board[rows[i].uid] = new JObject { ["name"] = rows[i].name, ["rating"] = rows[i].rating, ["rank"] = i };
            if (rows.Count == 0) { root.Remove("leaderboard"); root.Remove("leaderboardMaxRank"); return; }
            root["leaderboard"] = board;
            root["leaderboardMaxRank"] = rows.Count - 1;
        }
    }

    internal static class DatabaseStore
    {
        internal const int NetworkError = -24;
        static string SaveFile => Path.Combine(Application.persistentDataPath, "firebase-database.json");
        static readonly JObject root = Load();

        static JObject Load()
        {
            var data = new JObject();
            if (File.Exists(SaveFile) && Normalize(JToken.Parse(File.ReadAllText(SaveFile))) is JObject o) data = o;
            StandInServer.Recompute(data);
            return data;
        }

        sealed class Listener { public Query query; public EventHandler<ValueChangedEventArgs> handler; public string last; public bool queued, removed; }
        static readonly List<Listener> listeners = new List<Listener>();
        static readonly Queue<Listener> pending = new Queue<Listener>();
        // Events are delivered once per frame before Update (the core's hook), as the SDK dispatches its callbacks on Unity's main thread.
        static DatabaseStore() { Engine.BeforeUpdate += Pump; }

        internal static string[] Split(string path) => (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

        internal static JToken At(JToken t, string[] path)
        {
            foreach (var k in path) { t = (t as JObject)?[k]; if (t == null) return null; }
            return t;
        }
        internal static JToken Get(string[] path) => At(root, path);

        // Firebase stores no nulls and no empty objects; arrays become objects keyed "0", "1", ...
        static JToken Normalize(JToken t)
        {
            if (t == null || t.Type == JTokenType.Null || t.Type == JTokenType.Undefined) return null;
            if (t is JArray a) t = new JObject(a.Select((x, i) => new JProperty(i.ToString(), x)));
            if (!(t is JObject o)) return t.DeepClone();
            var n = new JObject();
            foreach (var p in o.Properties()) { var c = Normalize(p.Value); if (c != null) n[p.Name] = c; }
            return n.Count == 0 ? null : n;
        }

        internal static void Set(string[] path, JToken value)
        {
            value = Normalize(value);
            if (path.Length == 0)
            {
                root.RemoveAll();
                if (value is JObject o) foreach (var p in o.Properties().ToList()) root[p.Name] = p.Value;
            }
            else if (value == null)
            {
                var chain = new List<JObject> { root };
                for (int i = 0; i < path.Length - 1; i++) { if (!(chain[i][path[i]] is JObject n)) { chain = null; break; } chain.Add(n); }
                if (chain != null)
                {
                    chain[chain.Count - 1].Remove(path[path.Length - 1]);
                    for (int i = chain.Count - 1; i > 0 && chain[i].Count == 0; i--) chain[i - 1].Remove(path[i - 1]);
                }
            }
            else
            {
                JObject o = root;
                for (int i = 0; i < path.Length - 1; i++) { if (!(o[path[i]] is JObject n)) o[path[i]] = n = new JObject(); o = n; }
                o[path[path.Length - 1]] = value;
            }
            if (path.Length == 0 || path[0] == "users") StandInServer.Recompute(root);
            File.WriteAllText(SaveFile, root.ToString());
            foreach (var l in listeners) Enqueue(l);
        }

        static void Enqueue(Listener l) { if (!l.queued) { l.queued = true; pending.Enqueue(l); } }

        internal static void Listen(Query q, EventHandler<ValueChangedEventArgs> h)
        {
            if (h == null) return;
            var l = new Listener { query = q, handler = h };
            listeners.Add(l);
            Enqueue(l);
        }

        internal static void Unlisten(Query q, EventHandler<ValueChangedEventArgs> h)
        {
            var l = listeners.LastOrDefault(x => x.query == q && x.handler == h);
            if (l != null) { l.removed = true; listeners.Remove(l); }
        }

        // Delivers the pending ValueChanged events (the first one after subscribing, then one whenever the listened data
        // changed), while online; called each frame. Events wait while offline.
        internal static void Pump()
        {
            for (int n = 0; pending.Count > 0 && n < 100000 && StandInNet.Online; n++)
            {
                var l = pending.Dequeue();
                l.queued = false;
                if (l.removed) continue;
                var snapshot = l.query.TakeSnapshot();
                var json = snapshot.GetRawJsonValue() ?? "null";
                if (json == l.last) continue;
                l.last = json;
                try { l.handler(l.query, new ValueChangedEventArgs(snapshot, null)); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // Firebase order: missing/null, false, true, numbers, strings, objects.
        static int Rank(JToken t) => t == null || t.Type == JTokenType.Null ? 0 : t.Type == JTokenType.Boolean ? ((bool)t ? 2 : 1)
            : t.Type == JTokenType.Integer || t.Type == JTokenType.Float ? 3 : t.Type == JTokenType.String ? 4 : 5;
        internal static int CompareValues(JToken a, JToken b)
        {
            int ra = Rank(a), rb = Rank(b);
            if (ra != rb) return ra.CompareTo(rb);
            return ra == 3 ? ((double)a).CompareTo((double)b) : ra == 4 ? string.CompareOrdinal((string)a, (string)b) : 0;
        }
        // Keys that are 32-bit integers come first, in numeric order; then the others as strings.
        internal static int CompareKeys(string a, string b)
        {
            bool ia = int.TryParse(a, out int x), ib = int.TryParse(b, out int y);
            return ia && ib ? x.CompareTo(y) : ia ? -1 : ib ? 1 : string.CompareOrdinal(a, b);
        }
    }
}
