/*
 * Runs whole game sessions through Session to check two dungeon rules. A player killed on the tile
 * they step onto leaves its coin lying there. Chests yield to only one hit, and a flower at the
 * board's edge does no harm. Dungeon state that has no getter is read by reflection.
 */
using System;
using System.Reflection;
using EverCrawl;
using Xunit;

namespace Game.Tests
{
    public class DungeonTests
    {
        /// <summary>
        /// Reads the private loopStage field of Dungeon by name; if that field is renamed, GetField
        /// returns null and the GetValue call throws.
        /// </summary>
        static string loopStage(Dungeon dungeon)
        {
            return (string)typeof(Dungeon).GetField("loopStage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dungeon);
        }

        [Fact]
        public void PlayerKilledByAnEventDoesNotPickUpWhatLiesOnTheTile()
        {
            using (var s = new Session())
            {
                // Seeds the shared random generator before startRun, so a run that draws on it
                // comes out the same each time.
                s.utils.rand = new Random(1);
                s.startRun();
                Player player = s.game.dungeon.getPlayer();
                Tile ahead = player.getCurrentTile().getNextTile("N");
                var coin = new Coin(ahead, 5, s.game);
                ahead.addEntity(coin);
                // The coin and a Bomby share the tile north of the player, so the single move up
                // lands on both at once.
                ahead.addEntity(new Bomby(ahead, s.game, 99));
                s.tick();

                s.moveUp();
                // Death alone is not enough: the test also waits for the loop to reach WAITING,
                // then ticks 30 more frames to show it stays there with the coin unpicked and gold
                // still 0.
                Assert.True(s.until(() => player.isDead() && loopStage(s.game.dungeon) == "WAITING"));
                s.tick(30);

                Assert.Equal("WAITING", loopStage(s.game.dungeon));
                Assert.Contains(coin, ahead.getEntities());
                Assert.Equal(0, player.getGold());
            }
        }

        [Fact]
        public void ChestsOpenOnlyOnceAndAFlowerFacingTheBoardsEdgeIsHarmless()
        {
            using (var s = new Session())
            {
                s.startRun();
                Player player = s.game.dungeon.getPlayer();
                Tile ahead = player.getCurrentTile().getNextTile("N");
                var locked = new LockedChest(ahead, s.game);
                var chest = new Chest(ahead.getNextTile("W"), s.game);
                ahead.addEntity(locked);
                ahead.getNextTile("W").addEntity(chest);
                Tile edge = ahead.getNextTile("E").getNextTile("E");
                // The null neighbour proves this tile lies on the board's east edge, where the
                // flower is placed.
                Assert.Null(edge.getNextTile("E"));
                edge.addEntity(new Flower(edge, s.game, null, 2));
                s.tick(2);

                Assert.True(locked.damage(1, false, player));
                Assert.True(chest.damage(1, false, player));
                // Each chest accepts its first hit; once both reach state 3, a further hit is
                // refused and the state stays 3.
                Assert.True(s.until(() => locked.getState() == 3 && chest.getState() == 3));
                Assert.False(locked.damage(1, false, player));
                Assert.False(chest.damage(1, false, player));
                Assert.Equal(3, locked.getState());
                Assert.Equal(3, chest.getState());
            }
        }
    }
}
