using System.Linq;
using UnityEngine;
using ValviNia.Analytics.Tracker;
using ValviNia.Game;
using ValviNia.Game.Combinations;
using ValviNia.Game.Field;
using ValviNia.Game.Items.Model;
using ValviNia.Rooms;
using Xunit;
using Zenject;

namespace Match3.Tests
{
    // A level as the player plays it: menu, PlayButton, room "Game"; a new player gets the
    // tutorial's fixed SEED board.
    public class BoardTests
    {
        static DiContainer Container => Object.FindObjectOfType<GameInstaller>().GetComponent<SceneContext>().Container;
        static Field Field => Container.Resolve<Field>();

        static void Play(string button)
        {
            Game.Start();
            // Sent events stay in the tracker's storage: nothing answers at this address.
            var configuration = EventTracker.Instance.Configuration;
            configuration.SingleUrl = configuration.PacketUrl = "http://localhost:1/";
            Host.Tap(button);
            Host.Wait(3);
        }

        // The path of the view of the tile at (i, j): Items/TileView(Clone)[k].
        static string Tile(int i, int j)
        {
            var view = Container.Resolve<Field.View>()[Field[i, j].Item].transform;
            return "Items/" + view.name + "[" + view.parent.Cast<Transform>().Where(t => t.name == view.name).ToList().IndexOf(view) + "]";
        }

        static ItemColor Color(int i, int j) => ((IColorable)Field[i, j].Item).Color;

        static string Text(string path) => ((TMPro.TMP_Text)Host.Find(path).GetComponent<TMPro.TextMeshProUGUI>()).text;

        static bool Sent(string id) => Enumerable.Range(0, CachedPlayerPrefs.GetInt("lastEventIndex") + 1)
            .Any(i => CachedPlayerPrefs.GetString("event_" + i).Contains("\"event_id\":\"" + id + "\""));

        [Fact]
        public void EachModeStartsOnAFullBoardWithNoReadyMatch()
        {
            foreach (var (button, counter) in new[] { ("PlayClassic", "35"), ("PlayTimeTrial", "01:00") })
            {
                Play(button);

                Assert.Equal("Game", RoomManager.Current);
                Assert.All(Field.GetAllCells(), cell => Assert.True(cell.Item != null && cell.Bottom != null));
                Assert.Equal(56, Host.Screen("Items").Split('\n').Count(l => l.Contains("TileView(Clone)[")));
                Assert.False(Field.HasCombinations());
                Assert.Equal(counter, Text("MovesTime/Amount"));
                Assert.True(Sent("2.1") && Sent("2.2"));
            }
        }

        [Fact]
        public void ScoringSwapCostsAMoveAndAFailedOneSwapsBack()
        {
            Play("PlayClassic");
            Assert.Equal(ItemColor.Purple, Color(0, 0));

            // (0,0) and (1,0) make no run: they swap back, no move is spent.
            Host.Drag(Tile(0, 0), Tile(1, 0));
            Host.Wait(2);
            Assert.Equal(ItemColor.Purple, Color(0, 0));
            Assert.Equal("35", Text("MovesTime/Amount"));

            var move = Container.Resolve<MovesFinder>().Find();
            Host.Tap(Tile(move[0].I, move[0].J));
            Host.Tap(Tile(move[1].I, move[1].J));
            Host.Wait(0.4f);
            Assert.Contains("ScoresText", Host.Screen("GameField"));
            Host.Wait(3);

            Assert.Equal("34", Text("MovesTime/Amount"));
            Assert.Equal("60", Text("Scores/AmountText"));
            Assert.All(Field.GetAllCells(), cell => Assert.NotNull(cell.Item));
            Assert.False(Field.HasCombinations());
        }
    }
}
