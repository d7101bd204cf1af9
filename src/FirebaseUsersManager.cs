/*
 * Mirrors the signed-in player's database record and leaderboard entry, plus two leaderboard
 * slices, into in-memory objects. Every change raises a UnityEventCustom. Nothing is watched until
 * FirebaseAuthManager reports Authorized with a user. At that point the user node, the user's
 * leaderboard node and a top-N by rank query are subscribed. Each leaderboard-item update then
 * rebuilds the near-users query around the player's rank. A missing user record is written with
 * zero stats, and a missing leaderboard entry becomes a local placeholder ranked one past the
 * stored maximum rank. SetCurrentUserMetadata writes stats and immediately re-ranks the local
 * lists by the recomputed rating.
 */
using UnityEngine;
using System.Collections.Generic;
using Firebase.Database;
using System;
using System.Threading.Tasks;
using System.Linq;

public class FirebaseUsersManager : Singleton<FirebaseUsersManager>
{
    /// <summary>
    /// Serialized by JsonUtility when metadata is written, so these public field names are the keys
    /// that the snapshot constructor of FirebaseUser reads back.
    /// </summary>
    [Serializable]
    public struct FirebaseUserMetadata
    {
        public int wins;
        public int defeats;
        public int draws;

        public string username;

        public override string ToString()
        {
            return $"wins: {wins}, defeats: {defeats}, draws: {draws}, username: {username}";
        }
    }

    [Serializable]
    public class FirebaseUser
    {
        public FirebaseUserMetadata metadata = new FirebaseUserMetadata();

        public string uid { get; private set; }

        public FirebaseUser(string uid, string username)
        {
            this.uid = uid;
            metadata.username = username;
        }

        /// <summary>
        /// A null snapshot leaves uid and all stats at their defaults. A missing key or unparsable
        /// number throws inside the try and is only logged. Fields assigned before the failure stay
        /// set, and uid is assigned first so it survives.
        /// </summary>
        public FirebaseUser(string uid, Dictionary<string, object> snapshot)
        {
            if (snapshot == null)
                return;
            try
            {
                this.uid = uid;
                var meta_data = snapshot["metadata"] as Dictionary<string, object>;
                if (meta_data != null)
                {
                    // Values go through ToString before int.Parse, so whatever numeric type the
                    // snapshot holds is accepted, as long as its text is an int.
                    metadata.wins = int.Parse(meta_data["wins"].ToString());
                    metadata.defeats = int.Parse(meta_data["defeats"].ToString());
                    metadata.draws = int.Parse(meta_data["draws"].ToString());
                    metadata.username = meta_data["username"].ToString();
                }
            }
            catch (Exception e)
            {
                Debug.Log("Can't parse firebase user: " + e);
            }
        }

        /// <summary>
        /// Draws are left out, for example 3 wins, 1 defeat and 5 draws give 3 / 4 = 0.75. With no
        /// wins or defeats the result is 0 instead of a division by zero.
        /// </summary>
        public float WinRate
        {
            get
            {
                var num_of_matches = metadata.wins + metadata.defeats;
                return num_of_matches == 0 ? 0 : (float)metadata.wins / (float)num_of_matches;
            }
        }
    }

    [Serializable]
    public class LeaderboardItem : IComparable<LeaderboardItem>
    {
        public int rating;
        public string username;
        public string uid;
        public int rank;
        /// <summary>
        /// isFake marks an item made locally for a player who has no leaderboard entry in the
        /// database. Such an item is added to nearUsers by hand.
        /// </summary>
        public bool isFake;

        public LeaderboardItem(string uid, string username, int rank, bool isFake = false)
        {
            this.uid = uid;
            this.username = username;
            this.rank = rank;
            this.rating = 0;
            this.isFake = isFake;
        }

        /// <summary>
        /// Rating and rank are clamped to at least 0, so a stored rating of -5 becomes 0. A parse
        /// failure leaves the later fields at their defaults.
        /// </summary>
        public LeaderboardItem(string uid, Dictionary<string, object> snapshot)
        {
            if (snapshot == null)
                return;
            try
            {
                this.uid = uid;
                username = snapshot["name"].ToString();
                rating = Mathf.Max(0, int.Parse(snapshot["rating"].ToString()));
                rank = Mathf.Max(0, int.Parse(snapshot["rank"].ToString()));
            }
            catch (Exception e)
            {
                Debug.Log("Can't parse firebase leaderboard item: " + e);
            }
        }

        /// <summary>
        /// The comparison is reversed so that List.Sort orders by descending rating, with 1200
        /// before 900. Equal ratings compare as 0, and List.Sort keeps no particular order among
        /// them.
        /// </summary>
        public int CompareTo(LeaderboardItem other)
        {
            return other.rating.CompareTo(rating);
        }
    }

    private FirebaseUsersManager.FirebaseUser current;
    private FirebaseUsersManager.LeaderboardItem currentLeaderboardItem;
    /// <summary>
    /// These references are kept so that OnDestroy can detach the exact handlers that were attached
    /// to them.
    /// </summary>
    private DatabaseReference currentUserRef;
    private DatabaseReference currentLeaderboardItemRef;
    private Query topUsersRef;
    private Query nearUsersReference;

    public List<FirebaseUsersManager.LeaderboardItem> topUsers = new List<FirebaseUsersManager.LeaderboardItem>();
    public List<FirebaseUsersManager.LeaderboardItem> nearUsers = new List<FirebaseUsersManager.LeaderboardItem>();
    public UnityEventCustom OnCurrentUserChanged = new UnityEventCustom();
    public UnityEventCustom OnCurrentLeaderboardItemChanged = new UnityEventCustom();
    public UnityEventCustom OnLeaderboardTopUsersChanged = new UnityEventCustom();
    public UnityEventCustom OnLeaderboardNearUsersChanged = new UnityEventCustom();

    /// <summary>
    /// The near-users queries use half of this value. With 10, the query ending at the player's
    /// rank takes the last 5 entries, and the follow-up query starting at that rank takes the first
    /// 6. The extra one covers the player's own entry, which is removed by the uid check.
    /// </summary>
    public int leaderBoardPageSize = 10;

    /// <summary>
    /// Returns the player's own rating when a leaderboard item exists. Without one but with top
    /// users loaded, it returns a random int from 0 up to but excluding the top rating, and 0 when
    /// that rating is 0. It returns 0 when there is no instance or no top users.
    /// </summary>
    public static int CurrentRating
    {
        get
        {
            if (Singleton<FirebaseUsersManager>.Instance)
            {
                if (Singleton<FirebaseUsersManager>.Instance.CurrentLeaderboardItem != null)
                    return Singleton<FirebaseUsersManager>.Instance.CurrentLeaderboardItem.rating;
                else if (Singleton<FirebaseUsersManager>.Instance.topUsers != null && Singleton<FirebaseUsersManager>.Instance.topUsers.Count > 0)
                    return UnityEngine.Random.Range(0, Singleton<FirebaseUsersManager>.Instance.topUsers[0].rating);
            }
            return 0;
        }
    }
    public FirebaseUsersManager.FirebaseUser Current
    {
        get
        {
            return current;
        }
        set
        {
            current = value;
            // The event fires on every assignment, including one with the same object or null.
            OnCurrentUserChanged.Invoke();
        }
    }

    public FirebaseUsersManager.LeaderboardItem CurrentLeaderboardItem
    {
        get
        {
            return currentLeaderboardItem;
        }
        set
        {
            currentLeaderboardItem = value;
            OnCurrentLeaderboardItemChanged.Invoke();
        }
    }

    /// <summary>
    /// The subscription happens only if FirebaseAuthManager already exists at Start. It is not
    /// retried later.
    /// </summary>
    void Start()
    {
        if (FirebaseAuthManager.Instance != null)
        {
            FirebaseAuthManager.Instance.OnStateChanged.AddListener(OnFirebaseAuthStateChanged);
        }
    }

    void OnDestroy()
    {
        if (FirebaseAuthManager.Instance != null)
        {
            FirebaseAuthManager.Instance.OnStateChanged.RemoveListener(OnFirebaseAuthStateChanged);
        }
        if (currentUserRef != null)
        {
            currentUserRef.ValueChanged -= OnCurrentUserRefChanged;
        }
        if (currentLeaderboardItemRef != null)
        {
            currentLeaderboardItemRef.ValueChanged -= OnCurrentLeaderboardItemRefChanged;
        }
        if (topUsersRef != null)
        {
            topUsersRef.ValueChanged -= HandleLeaderboardTopUsersChanged;
        }
        if (nearUsersReference != null)
        {
            nearUsersReference.ValueChanged -= HandleLeaderboardNearUsersChanged;
        }
    }

    /// <summary>
    /// Nothing is subscribed until Firebase auth is Authorized and a user exists. Both node URLs
    /// are built from the Firebase UserId, and the top list is the first leaderboardPageSize
    /// entries ordered by rank.
    /// </summary>
    private void OnFirebaseAuthStateChanged(AuthState state)
    {
        if (state != AuthState.Authorized || FirebaseAuthManager.Instance.user == null)
            return;
        FirebaseAuthManager localAuth = FirebaseAuthManager.Instance;
        currentUserRef = FirebaseDatabase.DefaultInstance.GetReferenceFromUrl(FirebaseConstants.GetUserReferenceURL(localAuth.user.UserId));
        currentLeaderboardItemRef = FirebaseDatabase.DefaultInstance.GetReferenceFromUrl(FirebaseConstants.GetLeaderboardItemReferenceURL(localAuth.user.UserId));
        currentUserRef.ValueChanged += OnCurrentUserRefChanged;
        currentLeaderboardItemRef.ValueChanged += OnCurrentLeaderboardItemRefChanged;

        topUsersRef = GetLeaderboardRef().OrderByChild("rank").LimitToFirst(leaderBoardPageSize);
        topUsersRef.ValueChanged += HandleLeaderboardTopUsersChanged;
    }

    /// <summary>
    /// A database error is logged and leaves the current item unchanged. An absent entry takes the
    /// asynchronous max-rank path below instead of being parsed.
    /// </summary>
    private void OnCurrentLeaderboardItemRefChanged(object sender, ValueChangedEventArgs e)
    {
        if (e.DatabaseError != null)
        {
            Debug.LogError(e.DatabaseError.Message);
            return;
        }
        if (e.Snapshot == null || e.Snapshot.Value == null)
        {
            DatabaseReference leaderboardMaxRankRef = GetLeaderboardMaxRankRef();
            leaderboardMaxRankRef.GetValueAsync().ContinueWith((Task<DataSnapshot> task) =>
            {
                if (task.IsFaulted)
                    return;
                DataSnapshot snapshot = task.Result;
                // The placeholder's rank is the stored maximum rank plus one, so with a maximum of
                // 120 it becomes 121. Its name comes from the Firebase display name.
                CurrentLeaderboardItem = new LeaderboardItem(FirebaseAuthManager.Instance.user.UserId, FirebaseAuthManager.Instance.user.DisplayName, int.Parse(snapshot.Value.ToString()) + 1, true);
                // The previous near query is detached before a new one is built, so only one
                // near-users handler stays active whenever the player's entry changes.
                if (nearUsersReference != null)
                    nearUsersReference.ValueChanged -= HandleLeaderboardNearUsersChanged;
                // EndAt(rank) with LimitToLast keeps the highest-ranked half page at or before the
                // player's rank. For rank 40 with a page size of 10 and consecutive ranks, that is
                // ranks 36 to 40.
                nearUsersReference = GetLeaderboardRef().OrderByChild("rank").EndAt(CurrentLeaderboardItem.rank).LimitToLast(leaderBoardPageSize / 2);
                nearUsersReference.ValueChanged += HandleLeaderboardNearUsersChanged;
            });
            return;
        }

        // The snapshot key becomes the item's uid, which is what UpdateLocalLeaderboardItems
        // matches on.
        CurrentLeaderboardItem = new LeaderboardItem(e.Snapshot.Key, e.Snapshot.Value as Dictionary<string, object>);

        if (nearUsersReference != null)
            nearUsersReference.ValueChanged -= HandleLeaderboardNearUsersChanged;
        nearUsersReference = GetLeaderboardRef().OrderByChild("rank").EndAt(CurrentLeaderboardItem.rank).LimitToLast(leaderBoardPageSize / 2);
        nearUsersReference.ValueChanged += HandleLeaderboardNearUsersChanged;
    }

    private void OnCurrentUserRefChanged(object sender, ValueChangedEventArgs e)
    {
        if (e.DatabaseError != null)
        {
            Debug.LogError(e.DatabaseError.Message);
            return;
        }

        // With no stored record, a default one is created and assigned at once, so Current does
        // not wait for the database write to finish.
        if (e.Snapshot == null || e.Snapshot.Value == null)
        {
            Current = CreateFirebaseUser(FirebaseAuthManager.Instance.user);
        }
        else
        {
            Current = new FirebaseUser(e.Snapshot.Key, e.Snapshot.Value as Dictionary<string, object>);
        }
    }

    /// <summary>
    /// Each of these helpers builds a fresh reference from a URL on every call rather than caching
    /// it.
    /// </summary>
    DatabaseReference GetUsersRef()
    {
        return FirebaseDatabase.DefaultInstance.GetReferenceFromUrl(FirebaseConstants.GetUsersReferenceURL());
    }

    DatabaseReference GetLeaderboardRef()
    {
        return FirebaseDatabase.DefaultInstance.GetReferenceFromUrl(FirebaseConstants.GetLeaderboardReferenceURL());
    }

    DatabaseReference GetLeaderboardMaxRankRef()
    {
        // This node holds the highest rank in use, and the placeholder rank is derived from it.
        return FirebaseDatabase.DefaultInstance.GetReferenceFromUrl("https://game-database.example//leaderboardMaxRank");
    }

    /// <summary>
    /// The new record starts with zero wins, defeats and draws. JsonUtility writes only
    /// serializable fields, so the stored JSON contains metadata but not the uid property. The
    /// object is returned before the asynchronous write finishes, and the result is only logged.
    /// </summary>
    public FirebaseUser CreateFirebaseUser(Firebase.Auth.FirebaseUser user)
    {
        Debug.Log("creating user...");
        FirebaseUser newUser = new FirebaseUser(user.UserId, user.DisplayName);
        GetUsersRef().Child(newUser.uid.ToString()).SetRawJsonValueAsync(JsonUtility.ToJson(newUser)).ContinueWith(task =>
        {
            if (task.IsFaulted)
            {
                Debug.Log("creating user: " + newUser.uid + " - fail");
            }
            else if (task.IsCompleted)
            {
                Debug.Log("creating user: " + newUser.uid + " - success");
            }
        });
        return newUser;
    }

    /// <summary>
    /// Does nothing until both the user object and its database reference exist.
    /// </summary>
    public void SetCurrentUserMetadata(FirebaseUsersManager.FirebaseUserMetadata meta)
    {
        if (current == null || currentUserRef == null)
            return;
        // When a leaderboard item exists, its rating is recomputed and both cached lists are
        // re-ranked locally, each with its change event. This happens before the database write is
        // issued, and this method does not write the leaderboard node.
        if (currentLeaderboardItem != null)
        {
            currentLeaderboardItem.rating = Formulas.UserRating(meta.wins, meta.defeats, meta.draws);
            OnCurrentLeaderboardItemChanged.Invoke();
            UpdateLocalLeaderboardItems(topUsers, Current.uid, currentLeaderboardItem.rating);
            OnLeaderboardTopUsersChanged.Invoke();
            UpdateLocalLeaderboardItems(nearUsers, Current.uid, currentLeaderboardItem.rating);
            OnLeaderboardNearUsersChanged.Invoke();
        }

        // The whole metadata child is replaced with the serialized struct, so every stat must be
        // present in meta.
        currentUserRef.Child("metadata").SetRawJsonValueAsync(JsonUtility.ToJson(meta)).ContinueWith(task =>
        {
            if (task.IsFaulted)
            {
                Debug.LogFormat("set meta {0} for user {1} - fail", meta.ToString(), current.uid);
            }
            else if (task.IsCompleted)
            {
                Debug.LogFormat("set meta {0} for user {1} - success", meta.ToString(), current.uid);
            }
        });
    }

    /// <summary>
    /// A fresh list replaces topUsers on each update, and a database error keeps the previous list.
    /// </summary>
    private void HandleLeaderboardTopUsersChanged(object sender, ValueChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            return;
        }
        topUsers = ParseLeaderboardItems(args.Snapshot);
        if (OnLeaderboardTopUsersChanged != null)
            OnLeaderboardTopUsersChanged.Invoke();
    }

    /// <summary>
    /// nearUsers first holds the entries up to the player's rank. A one-time fetch from that rank
    /// onward then appends entries after it, and the change event fires only after that fetch, even
    /// when the fetch failed.
    /// </summary>
    private void HandleLeaderboardNearUsersChanged(object sender, ValueChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            return;
        }

        nearUsers = ParseLeaderboardItems(args.Snapshot);

        GetLeaderboardRef().OrderByChild("rank").StartAt(CurrentLeaderboardItem.rank).LimitToFirst(leaderBoardPageSize / 2 + 1).GetValueAsync().ContinueWith(task =>
        {
            if (task.IsCompleted && !task.IsFaulted)
            {
                foreach (var child in task.Result.Children)
                {
                    // The player's own entry can appear in both queries, so entries are skipped by
                    // uid to avoid duplicates.
                    if (nearUsers.Count(u => u.uid == child.Key) > 0)
                        continue;
                    LeaderboardItem item = new LeaderboardItem(child.Key, child.Value as Dictionary<string, object>);
                    nearUsers.Add(item);
                }
                // A placeholder item is not in the database, so neither query returns it and it is
                // appended by hand.
                if (currentLeaderboardItem.isFake)
                {
                    nearUsers.Add(CurrentLeaderboardItem);
                }
            }
            if (OnLeaderboardNearUsersChanged != null)
                OnLeaderboardNearUsersChanged.Invoke();
        });
    }

    /// <summary>
    /// Sets the matching uid's rating, sorts by descending rating, then renumbers ranks
    /// consecutively from the smallest rank in the list. For ranks 5, 6 and 7 with ratings 900, 800
    /// and 700, raising the rank-7 item to 950 gives the order 950, 900, 800 with ranks 5, 6 and 7.
    /// An empty list returns early, which also keeps Min from throwing.
    /// </summary>
    void UpdateLocalLeaderboardItems(List<FirebaseUsersManager.LeaderboardItem> items, string uid, int newRating)
    {
        if (items.Count == 0)
            return;

        var targetItem = items.FirstOrDefault(i => i.uid == uid);
        if (targetItem != null)
        {
            targetItem.rating = newRating;
        }

        items.Sort();
        int firstRank = items.Select(i => i.rank).Min();
        for (int i = 0; i < items.Count; i++)
        {
            items[i].rank = firstRank + i;
        }
    }

    /// <summary>
    /// Items keep the snapshot's child order, so a rank-ordered query yields a rank-ordered list.
    /// Each child key becomes the uid.
    /// </summary>
    private List<FirebaseUsersManager.LeaderboardItem> ParseLeaderboardItems(DataSnapshot snapshot)
    {
        List<FirebaseUsersManager.LeaderboardItem> items = new List<FirebaseUsersManager.LeaderboardItem>();
        foreach (DataSnapshot child in snapshot.Children)
        {
            FirebaseUsersManager.LeaderboardItem item = new FirebaseUsersManager.LeaderboardItem(child.Key, child.Value as Dictionary<string, object>);
            items.Add(item);
        }
        return items;
    }
}
