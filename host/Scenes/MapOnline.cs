// The Map's online part: the sign-in managers, the Firebase user's profile and the leaderboard.
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        static partial void MapOnline(Transform canvas)
        {
            // The game's server ranks users by the project's formula.
            Firebase.Database.StandInServer.RatingFormula = Formulas.UserRating;

            // The sign-in and user managers are separate root objects, outside the canvas.
            Go("InternetReachabilityChecker").Add<InternetReachabilityChecker>();
            Go("SocialAuthManager").Add<SocialAuthManager>();
            Go("FirebaseAuthManager").Add<FirebaseAuthManager>();
            Go("FirebaseUsersManager").Add<FirebaseUsersManager>();

            var online = Go("Online", canvas, true).transform;

            // The signed-in user's name, rating and stats.
            var profile = Go("Profile", online, true);
            var profileContent = Go("ProfileContent", profile.transform, true).transform;
            // The loading label is a sibling of ProfileContent under Profile, so it stays separate
            // from the content assigned as mainContent.
            profile.Add<UICurrentFirebaseUser>(u =>
            {
                u.mainContent = profileContent.gameObject;
                u.loadingIcon = Label("ProfileLoading", profile.transform, "Loading...").gameObject;
                u.username = Label("UserName", profileContent);
                u.rating = Label("UserRating", profileContent);
                u.wins = Label("Wins", profileContent);
                u.defeats = Label("Defeats", profileContent);
                u.draws = Label("Draws", profileContent);
                u.winrate = Label("WinRate", profileContent);
                // Each pattern has a single {0} slot for its value; the win rate's slot is
                // followed by a percent sign.
                u.ratingPattern = "Rating: {0}";
                u.winsPattern = "Wins: {0}";
                u.defeatsPattern = "Defeats: {0}";
                u.drawsPattern = "Draws: {0}";
                u.winratePattern = "Win rate: {0}%";
            });

            // The leaderboard waits for this user's place in it, then shows the top or the near users.
            var board = Go("Leaderboard", online, true);
            var boardContent = Go("LeaderboardContent", board.transform, true).transform;
            // The table sits inside LeaderboardContent, so it is part of the content that this
            // wait component is given as mainContent.
            board.Add<UIWaitForCurrentLeaderboardItem>(w =>
            {
                w.mainContent = boardContent.gameObject;
                w.loadingIcon = Label("LeaderboardLoading", board.transform, "Loading...").gameObject;
            });
            var table = Go("LeaderboardTable", boardContent, true);
            var items = Go("Items", table.transform, true).transform;
            table.Add<UILeaderboardTable>(t =>
            {
                t.mainContent = items.gameObject;
                t.loadingIcon = Label("TableLoading", table.transform, "Loading...").gameObject;
                t.itemsPivot = items;
                t.itemPrefab = LeaderboardItemPrefab;
                // Both buttons are bound to ToggleTables on the same table component that is being
                // configured.
                t.topUsersButton = Button("TopUsersButton", table.transform, t.ToggleTables).gameObject;
                Label("Label", t.topUsersButton.transform, "TOP");
                t.nearUsersButton = Button("NearUsersButton", table.transform, t.ToggleTables).gameObject;
                Label("Label", t.nearUsersButton.transform, "Near me");
            });
        }

        static UILeaderboardItem s_LeaderboardItem;
        /// <summary>
        /// The item prefab is built on the first read and kept in the static field, so the table
        /// always receives the same prefab.
        /// </summary>
        static UILeaderboardItem LeaderboardItemPrefab => s_LeaderboardItem ?? (s_LeaderboardItem =
            Prefab("LeaderboardItem", go =>
            {
                var border = Go("Border", go.transform, true);
                border.Add<Image>();
                var medal = Go("Medal", go.transform, true).Add<Image>();
                go.Add<UILeaderboardItem>(i =>
                {
                    i.background = go.Add<Image>();
                    i.border = border;
                    i.medalLabel = medal;
                    i.number = Label("Number", go.transform);
                    i.username = Label("Name", go.transform);
                    i.userRating = Label("Rating", go.transform);
                    // Even rows get a white of alpha 0.1 and odd rows 0.2; the current user's row
                    // gets (1, 0.8, 0.2) at alpha 0.5.
                    i.evenColor = new Color(1f, 1f, 1f, 0.1f);
                    i.oddColor = new Color(1f, 1f, 1f, 0.2f);
                    i.currentUserColor = new Color(1f, 0.8f, 0.2f, 0.5f);
                    // currentUserFont is a new Font made with no arguments.
                    i.currentUserFont = new Font();
                });
            }, true).GetComponent<UILeaderboardItem>());
    }
}
