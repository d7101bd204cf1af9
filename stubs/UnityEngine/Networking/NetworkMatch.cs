// Stand-in for Unity's UNET matchmaker client (UnityEngine.Networking.Match: NetworkMatch, MatchInfo, MatchInfoSnapshot; UnityEngine.Networking.Types: NetworkID, NodeID): the service's matches are kept in memory in this process and each request is answered on a later frame (failing while the internet is unreachable).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }
    public enum NodeID : ushort { Invalid = 0 }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        public string address { get; internal set; }
        public int port { get; internal set; }
        public int domain { get; internal set; }
        public NetworkID networkId { get; internal set; } = NetworkID.Invalid;
        public NodeID nodeId { get; internal set; } = NodeID.Invalid;
        public bool usingRelay { get; internal set; }
        public override string ToString() => string.Format("{0} @ {1}:{2} [{3},{4}]", networkId, address, port, nodeId, usingRelay);
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId { get; internal set; }
        public NodeID hostNodeId { get; internal set; }
        public string name { get; internal set; }
        public int averageEloScore { get; internal set; }
        public int maxSize { get; internal set; }
        public int currentSize { get; internal set; }
        public bool isPrivate { get; internal set; }
        public Dictionary<string, long> matchAttributes { get; internal set; }
    }

    public class NetworkMatch : MonoBehaviour
    {
        public delegate void BasicResponseDelegate(bool success, string extendedInfo);
        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

        // The stand-in opponent, which joins a hosted match: how long (real time) it takes to find it.
        internal const float opponentDelay = 0.5f;
        internal const string opponentName = "Rival";

        class Entry
        {
            public NetworkID id; public string name, password; public uint size; public bool advertise, listed = true;
            public int domain, elo; public NodeID host; public readonly List<NodeID> nodes = new List<NodeID>();
            public readonly Dictionary<string, long> attributes = new Dictionary<string, long>();
        }
        static readonly List<Entry> s_Matches = new List<Entry>();
        static ulong s_NextId = 1;
        static ushort s_NextNode = 1;

        static Entry Find(NetworkID id) => s_Matches.FirstOrDefault(m => m.id == id);
        static MatchInfo Info(Entry m, NodeID node) => new MatchInfo { address = "relay.unet.local", port = 9999, domain = m.domain, networkId = m.id, nodeId = node, usingRelay = true };

        Coroutine Request<T>(Func<Tuple<string, T>> work, DataResponseDelegate<T> callback) => StartCoroutine(Respond(work, callback));

        Coroutine Request(Func<string> work, BasicResponseDelegate callback)
            => Request<object>(() => Tuple.Create(work(), (object)null), (ok, info, _) => callback?.Invoke(ok, info));

        static IEnumerator Respond<T>(Func<Tuple<string, T>> work, DataResponseDelegate<T> callback)
        {
            yield return null;
            var r = Application.internetReachability == NetworkReachability.NotReachable ? Tuple.Create("Cannot reach the matchmaking service", default(T)) : work();
            callback?.Invoke(r.Item1 == null, r.Item1 ?? "", r.Item2);
        }

        static Tuple<string, T> Ok<T>(T data) => Tuple.Create((string)null, data);
        static Tuple<string, T> Fail<T>(string error) => Tuple.Create(error, default(T));

        public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            return Request(() =>
            {
                if (matchSize < 2) return Fail<MatchInfo>("Match size must be at least 2");
                var m = new Entry { id = (NetworkID)s_NextId++, name = matchName ?? "", password = matchPassword ?? "", size = matchSize, advertise = matchAdvertise, domain = requestDomain, elo = eloScoreForMatch, host = (NodeID)s_NextNode++ };
                m.nodes.Add(m.host);
                s_Matches.Add(m);
                return Ok(Info(m, m.host));
            }, callback);
        }

        public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            return Request(() => Ok(s_Matches
                .Where(m => m.domain == requestDomain && m.advertise && m.listed && (string.IsNullOrEmpty(matchNameFilter) || m.name.Contains(matchNameFilter)) && !(filterOutPrivateMatchesFromResults && m.password != ""))
                .OrderBy(m => Math.Abs((long)m.elo - eloScoreTarget)).Skip(Math.Max(0, startPageNumber) * resultPageSize).Take(resultPageSize)
                .Select(m => new MatchInfoSnapshot { networkId = m.id, hostNodeId = m.host, name = m.name, averageEloScore = m.elo, maxSize = (int)m.size, currentSize = m.nodes.Count, isPrivate = m.password != "", matchAttributes = new Dictionary<string, long>(m.attributes) })
                .ToList()), callback);
        }

        public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreTarget, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            return Request(() =>
            {
                var m = Find(netId);
                if (m == null) return Fail<MatchInfo>("Match not found");
                if (m.password != (matchPassword ?? "")) return Fail<MatchInfo>("Wrong password");
                if (m.nodes.Count >= m.size) return Fail<MatchInfo>("Match is full");
                var node = (NodeID)s_NextNode++;
                m.nodes.Add(node);
                return Ok(Info(m, node));
            }, callback);
        }


        public Coroutine DropConnection(NetworkID netId, NodeID dropNodeId, int requestDomain, BasicResponseDelegate callback)
        {
            return Request(() => Drop(netId, dropNodeId) ? null : "Match or node not found", callback);
        }

        public Coroutine SetMatchAttributes(NetworkID networkId, bool isListed, int requestDomain, BasicResponseDelegate callback)
        {
            return Request(() =>
            {
                var m = Find(networkId);
                if (m == null) return "Match not found";
                m.listed = isListed;
                return null;
            }, callback);
        }

        // A node leaves; the match ends when its host leaves.
        internal static bool Drop(NetworkID netId, NodeID node)
        {
            var m = Find(netId);
            if (m == null || !m.nodes.Remove(node)) return false;
            if (node == m.host || m.nodes.Count == 0) s_Matches.Remove(m);
            return true;
        }

        // The stand-in opponent joins a listed, public match with room, if the internet is there.
        internal static bool JoinOpponent(NetworkID netId)
        {
            var m = Find(netId);
            if (m == null || !m.advertise || !m.listed || m.password != "" || m.nodes.Count >= m.size || Application.internetReachability == NetworkReachability.NotReachable) return false;
            m.nodes.Add((NodeID)s_NextNode++);
            return true;
        }
    }
}
