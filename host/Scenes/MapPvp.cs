// The Map's two-player part: the multiplayer room (sign-in, the chosen hero and the start of a match), the button that
// opens it, and the handler that counts the user's wins and defeats.
using TDCore;
using UnityEngine;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        static partial void MapPvp(Transform canvas)
        {
            // Kept across scenes, so it hears every battle from the first one.
            Go("FirebaseUserBattleStatsHandler").Add<FirebaseUserBattleStatsHandler>();

            var room = Go("MultiplayerRoom", canvas, true).transform;
            var content = Go("RoomContent", room, true).transform;
            var hero = Go("Hero", content, true);
            var uiHero = hero.Add<UIHero>(h => h.title = Label("HeroName", hero.transform));
            content.gameObject.Add<UIMuiltiplayerStart>(s => s.uiHero = uiHero);
            Label("Label", Button("StartMatchButton", content).gameObject.Add<UIButtonLevelStart>(s =>
                s.currencyNotEnoughMessage = new UIMessageBox.Content { title = "EnergyNotEnough", body = "EnergyNotEnough_desc" }).transform, "Fight");
            var error = Go("RoomError", room, true);
            var multiplayerRoom = room.gameObject.Add<UIMultiplayerRoom>(r =>
            {
                r.loadingStub = Label("RoomLoading", room, "Loading...").gameObject;
                r.mainContent = content.gameObject;
                r.errorMessage = error;
                r.errorMessageText = Label("ErrorText", error.transform);
            });
            Label("Label", Button("CloseMultiplayerRoomButton", room).gameObject.Add<UIButtonCloseMultiplayerRoom>().transform, "Close");
            Label("Label", Button("MultiplayerButton", canvas, () => multiplayerRoom.OnToggle(true)).transform, "PvP");
        }
    }
}
