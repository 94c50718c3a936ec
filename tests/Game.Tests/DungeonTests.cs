using System;
using System.Reflection;
using EverCrawl;
using Xunit;

namespace Game.Tests
{
    public class DungeonTests
    {
        static string loopStage(Dungeon dungeon)
        {
            return (string)typeof(Dungeon).GetField("loopStage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dungeon);
        }

        [Fact]
        public void PlayerKilledByAnEventDoesNotPickUpWhatLiesOnTheTile()
        {
            using (var s = new Session())
            {
                s.utils.rand = new Random(1);
                s.startRun();
                Player player = s.game.dungeon.getPlayer();
                Tile ahead = player.getCurrentTile().getNextTile("N");
                var coin = new Coin(ahead, 5, s.game);
                ahead.addEntity(coin);
                ahead.addEntity(new Bomby(ahead, s.game, 99));
                s.tick();

                s.moveUp();
                Assert.True(s.until(() => player.isDead() && loopStage(s.game.dungeon) == "WAITING"));
                s.tick(30);

                Assert.Equal("WAITING", loopStage(s.game.dungeon));
                Assert.Contains(coin, ahead.getEntities());
                Assert.Equal(0, player.getGold());
            }
        }
    }
}
