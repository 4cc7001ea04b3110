/*
 * Each test plays one job of a running level in virtual time: it starts a level, drives it with
 * taps, drags or bodies moved by Game.Place, and checks the level's apartments, ramp, lives,
 * points or described screen. The helpers build on each other: Start freezes the first hero and
 * waits out the turbine, Hero waits for the hero in play, and Catch throws an item out of a window
 * and sets it falling onto the ramp. State kept in LM.I and WetterManager carries from one game to
 * the next, so tests compare counts taken before and after an action rather than absolute values.
 */
using System;
using System.Linq;
using CocosSharp;
using Xunit;

namespace FireFire.Tests
{
    // The player's jobs in a running level, through MainActivity, the game's code and the stand-ins.
    public class GameplayTests
    {
        /// <summary>
        /// The global total keeps points from earlier play, so tests read it before an action and
        /// assert on the difference.
        /// </summary>
        static int Points { get { return LM.I.GlobalStatistics.Points; } }

        // A level whose hero waits in the air (inactive body, until a test places it: no fall resets the ramp or
        // lights a fire at random) and whose opening turbine has gone by.
        static Game Start()
        {
            var g = Game.StartLevel();
            // With its body inactive, the hero takes no part in the physics until Game.Place calls
            // SetActive(true) on it.
            g.Level.Protagonisten[0].Body.SetActive(false);
            // Waits up to 10 s of game time until no ItemTurbine node is left anywhere in the
            // scene.
            Assert.True(g.RunUntil(() => !g.Nodes<ItemTurbine>().Any(), 10));
            return g;
        }

        // The hero in play (after a fall the next one comes a second later).
        static CCProtagonist Hero(Game g)
        {
            // Up to 3 s, because after a fall the list stays empty for about a second.
            Assert.True(g.RunUntil(() => g.Level.Protagonisten.Count > 0, 3));
            return g.Level.Protagonisten[0];
        }

        // Drops the hero onto the street, away from the ramp.
        static void DropOnStreet(Game g, CCProtagonist hero)
        {
            // Place turns the pixel point into metres through PTM_RATIO and reaches the speed of 5
            // m/s downward with an impulse of (target − current speed) × mass.
            g.Place(hero, new CCPoint(100, 400), 0, -5);
        }

        // Throws the item out of a window, then lets it fall onto the ramp.
        static T Catch<T>(Game g, T item) where T : CCPhysicsSprite
        {
            // The throw puts the item into the level; Place then waits up to a second for its body
            // to exist before it moves it.
            g.Level.GetWohnung(0, 0).ThrowOutOfWindow(item);
            // 100 pixels straight above the ramp, falling at 2 m/s, so the ramp is the first thing
            // the item meets.
            g.Place(item, new CCPoint(g.Level.Rampe.PositionX, g.Level.Rampe.PositionY + 100), 0, -2);
            return item;
        }

        [Fact]
        public void ATappedWindowOpensAndClosesAndABlockedOneStaysShut()
        {
            var g = Start();
            // Only windows neither open nor broken are taken, and the test needs at least two of
            // them.
            var shut = g.Level.Wohnungen.Select(w => w.Fenster).Where(f => !f.IsOpened && !f.IsBroken).ToList();
            var at = shut[0].BoundingBoxTransformedToWorld.Center;
            // Each Tap is a touch down, a frame, a touch up and a frame, so the window's state is
            // checked two frames later.
            g.Tap(at);
            Assert.True(shut[0].IsOpened);
            g.Tap(at);
            Assert.False(shut[0].IsOpened);
            // A blocked window ignores the tap, so this one stays shut.
            shut[1].IsBlocked = true;
            g.Tap(shut[1].BoundingBoxTransformedToWorld.Center);
            Assert.False(shut[1].IsOpened);
        }

        [Fact]
        public void TheRampFollowsADrag()
        {
            var g = Start();
            var ramp = g.Level.Rampe;
            float x = ramp.PositionX, y = ramp.PositionY;
            // The touch starts 20 pixels above the ramp's position; the drag then moves it 250
            // pixels right but only 40 up.
            g.View.TouchBegan(x, y + 20);
            g.View.TouchMoved(x + 100, y + 60);
            g.Run(Game.Frame);
            g.View.TouchMoved(x + 250, y + 40);
            g.View.TouchEnded(x + 250, y + 40);
            g.Run(Game.Frame);
            Assert.Equal(x + 250, ramp.PositionX, 1);
            // The height stays where it was: the ramp follows only the horizontal part of the
            // drag.
            Assert.Equal(y, ramp.PositionY, 1);
            // The body's position, in metres times PTM_RATIO, must match the sprite, so the
            // physics moves with the drawing.
            Assert.Equal(x + 250, ramp.Body.Position.x * Phys.PTM_RATIO, 1);
        }

        [Fact]
        public void TheRampShrinksStepByStepToTheSmallestWithItsShadowBelowItsMiddle()
        {
            var g = Start();
            var ramp = g.Level.Rampe;
            float width = ramp.ContentSize.Width;
            ramp.MakeShorter();
            g.Run(2);
            float shorter = ramp.ContentSize.Width;
            Assert.True(shorter < width);
            ramp.MakeSmallest();
            // After 0.15 s the width lies strictly between the end width and the shorter one,
            // which shows the change is animated rather than set at once.
            g.Run(0.15f);
            Assert.InRange(ramp.ContentSize.Width, 71, shorter - 1);
            Assert.True(g.RunUntil(() => ramp.ContentSize.Width == 70, 2));
            var shadow = ramp.Children.OfType<CCSprite>().Single(s => s.SpriteFrame?.TextureFilename == "RampeSchatten.png");
            // 35 is half of the 70-pixel end width, measured in the ramp's own coordinates.
            Assert.Equal(35, shadow.PositionX, 1);
        }

        [Fact]
        public void TheHeroBouncesOnTheRamp()
        {
            var g = Start();
            var ramp = g.Level.Rampe;
            var hero = Hero(g);
            // 150 pixels above the ramp, falling at 8 m/s.
            g.Place(hero, new CCPoint(ramp.PositionX, ramp.PositionY + 150), 0, -8);
            // Rising faster than 5 m/s within 2 s counts as a bounce.
            Assert.True(g.RunUntil(() => hero.Body.LinearVelocity.y > 5, 2));
            Assert.True(hero.PositionY > ramp.PositionY);
            // Three lives left means the bounce cost none.
            Assert.Equal(3, LM.I.LiveCount);
        }

        [Fact]
        public void AHeroHittingABurningOpenWindowLowersTheFireForPoints()
        {
            var g = Start();
            var w = g.Level.GetWohnung(4, 0);
            w.Burn(2);
            w.Fenster.Open();
            int points = Points;
            // The apartment body's position is in metres, so it is scaled back to pixels; the hero
            // starts 80 pixels above it, falling at 5 m/s.
            g.Place(Hero(g), new CCPoint(w.Body.Position.x * Phys.PTM_RATIO, w.Body.Position.y * Phys.PTM_RATIO + 80), 0, -5);
            Assert.True(g.RunUntil(() => w.BurnStufe < 2, 2));
            // One hit lowers the fire one stage, from 2 to 1, rather than putting it out.
            Assert.Equal(1, w.BurnStufe);
            Assert.True(Points >= points + 10);
        }

        [Fact]
        public void FireGrowsByItselfAndASparkSetsAnOpenNeighbourOnFire()
        {
            var g = Start();
            var grows = g.Level.GetWohnung(4, 0);
            var durations = new System.Collections.Generic.List<TimeSpan>();
            // Collects the burn duration of every fire-state change; Single below requires that
            // Burn(1) raises exactly one event.
            grows.FireStateChanged += e => durations.Add(e.BurnDuration);
            grows.Burn(1);
            Assert.InRange(durations.Single(), TimeSpan.Zero, TimeSpan.FromSeconds(1)); // the fire is timed from its start
            var period = (float)grows.EncreasePeriod.TotalSeconds;
            // Half a second before the growth period ends the stage must still be 1; within 3 more
            // seconds it reaches 2.
            g.Run(period - 0.5f);
            Assert.Equal(1, grows.BurnStufe);
            Assert.True(g.RunUntil(() => grows.BurnStufe == 2, 3));

            var source = g.Level.GetWohnung(0, 1);
            source.Burn(2);
            // The apartment below the source and the one to its right; both are made flammable by
            // sparks and opened.
            var targets = new[] { source.Unten, source.Unten.Rechtes };
            foreach (var t in targets)
            {
                t.Settings.IsInflamebleByFunken = true;
                t.Fenster.Open();
            }
            bool caught = false;
            // Sparks hit at random, so up to 60 rounds each get half a second of game time, at
            // most 30 s, for a target to catch fire.
            for (int i = 0; i < 60 && !caught; i++)
            {
                source.GenerateFunken();
                caught = g.RunUntil(() => targets.Any(t => t.IsBurning), 0.5f);
            }
            Assert.True(caught);
        }

        [Fact]
        public void AHeroOnTheStreetCostsALifeAndTheLastLifeEndsTheGame()
        {
            // StartLevel rather than Start, so the hero is not frozen and every lost hero is
            // followed by the next.
            var g = Game.StartLevel();
            while (LM.I.LiveCount > 0)
            {
                var hero = Hero(g);
                int lives = LM.I.LiveCount;
                DropOnStreet(g, hero);
                Assert.True(g.RunUntil(() => LM.I.LiveCount == lives - 1, 2));
                // The screen shows one heart fewer than the lives left: from 3 lives a fall leaves
                // 2 and one heart; from 1, Math.Max keeps the count at 0.
                Assert.Equal(Math.Max(0, lives - 2), g.Screen.Split('\n').Count(l => l.Contains("LifeHeart.png")));
            }
            Assert.True(g.RunUntil(() => g.Screen.Contains("\"Game Over\""), 4));

            // once everything burns the game is over: a hero lost then costs no life, and none follows
            g = Start();
            // Every apartment burns at stage 1.
            foreach (var w in g.Level.Wohnungen)
                w.Burn(1);
            DropOnStreet(g, Hero(g));
            Assert.True(g.RunUntil(() => g.Level.Protagonisten.Count == 0, 2));
            // 1.5 s is longer than the second a new hero takes to come, so an empty list
            // afterwards means none comes.
            g.Run(1.5f);
            // The new game starts with 3 lives, and losing its hero took none of them.
            Assert.Equal(3, LM.I.LiveCount);
            Assert.Empty(g.Level.Protagonisten);
        }

        [Fact]
        public void PuttingOutAllFiresLeadsThroughWellDoneToLevel2()
        {
            var g = Start();
            // Waits until at least two apartments burn, then takes the fire out of each with the
            // largest burn amount.
            Assert.True(g.RunUntil(() => g.Level.GetWohnungen(WSelector.Burning).Count >= 2, 10));
            foreach (var w in g.Level.GetWohnungen(WSelector.Burning))
                w.AntiBurn(CCWohnung.MaxBurn);
            Assert.True(g.RunUntil(() => g.Screen.Contains("\"Well Done!\""), 12));
            // Once the first child of the scene is a ZwischenLayer, the screen between levels is
            // showing.
            Assert.True(g.RunUntil(() => g.Scene.Children.FirstOrDefault() is ZwischenLayer, 6));
            Assert.True(g.RunUntil(() => g.Screen.Contains("\"Level 2\""), 1));
            // The points line must show the same total as the global statistics.
            Assert.Contains("\"Points: " + LM.I.GlobalStatistics.Points + "\"", g.Screen);
            Assert.DoesNotContain("Fires put out", g.Screen);
            // Without a label Choose taps the first burning hole, the only one on this screen.
            g.Choose();
            // Level 2 is a MissionGeneric; the test waits until its ramp exists before reading the
            // level count.
            Assert.True(g.RunUntil(() => g.Level is MissionGeneric && g.Level.Rampe != null, 10));
            Assert.Equal(2, LM.I.LevelCount);
            Assert.True(g.RunUntil(() => g.Level.GetWohnungen(WSelector.Burning).Count > 0, 10));
        }

        [Theory]
        [InlineData("ItemNewWindow")]
        [InlineData("ItemBrokenWindow")]
        [InlineData("ItemExplodedWindow")]
        [InlineData("ItemSuperExplodedWindow")]
        [InlineData("ItemOpenCloseWindow")]
        [InlineData("ItemFireDeleter")]
        [InlineData("ItemLongRampe")]
        [InlineData("ItemShortRampe")]
        [InlineData("ItemExtremeShortRampe")]
        [InlineData("ItemEisenRampe")]
        [InlineData("ItemReaktivRampe")]
        public void ACaughtActionItemDoesItsAction(string name)
        {
            var g = Start();
            var l = g.Level;
            var ramp = l.Rampe;
            // At least two fires, so ItemFireDeleter has one to remove and the count can drop by
            // exactly one.
            Assert.True(g.RunUntil(() => l.GetWohnungen(WSelector.Burning).Count >= 2, 10));
            if (name == "ItemNewWindow")
                l.GetWohnung(4, 0).Fenster.Break();
            l.GetWohnung(0, 0).Fenster.Open(); // the window the items come out of
            // A few frames let the window open before the baselines are read.
            g.Run(0.2f);
            int broken = l.GetBrokenWohnungen().Count, exploded = l.GetWohnungen(WSelector.Exploded).Count;
            int burning = l.GetWohnungen(WSelector.Burning).Count;
            float width = ramp.ContentSize.Width;
            // The open state of each unbroken window; ItemOpenCloseWindow passes only when every
            // one of them has flipped.
            var open = l.Wohnungen.Where(w => !w.Fenster.IsBroken).ToDictionary(w => w, w => w.Fenster.IsOpened);
            var item = Catch(g, ItemGenerator.GenerateItem(name));
            // The condition is chosen by the item's name; the default branch covers the three
            // exploded-window items, each expecting exactly one more exploded apartment.
            Func<bool> done = name switch
            {
                "ItemNewWindow" => () => broken - l.GetBrokenWohnungen().Count == 1,
                "ItemBrokenWindow" => () => l.GetBrokenWohnungen().Count - broken == 1,
                "ItemOpenCloseWindow" => () => open.All(o => o.Key.Fenster.IsOpened != o.Value),
                "ItemFireDeleter" => () => burning - l.GetWohnungen(WSelector.Burning).Count == 1,
                "ItemLongRampe" => () => ramp.ContentSize.Width > width,
                "ItemShortRampe" => () => ramp.ContentSize.Width < width,
                "ItemExtremeShortRampe" => () => ramp.ContentSize.Width == 70,
                "ItemEisenRampe" => () => ramp.Mode == RampeMode.Eisen,
                "ItemReaktivRampe" => () => ramp.Mode == RampeMode.Reaktiv,
                _ => () => l.GetWohnungen(WSelector.Exploded).Count - exploded == 1,
            };
            Assert.True(g.RunUntil(done, 3));
            // A caught item leaves the scene, so its parent is null.
            Assert.Null(item.Parent);
            if (name == "ItemEisenRampe")
            {
                // With the iron ramp a long-ramp item is still in the scene after a second and the
                // width is unchanged, so the ramp does not take it.
                var next = Catch(g, new ItemLongRampe());
                g.Run(1);
                Assert.NotNull(next.Parent);
                Assert.Equal(width, ramp.ContentSize.Width);
            }
        }

        [Fact]
        public void ADestroyableItemBreaksForPoints()
        {
            var g = Start();
            int points = Points;
            var bottle = Catch(g, new ItemBottle());
            // Within 2 s the bottle must be gone from the scene, with at least 35 more points.
            Assert.True(g.RunUntil(() => bottle.Parent == null, 2));
            Assert.True(Points >= points + 35);
            Assert.NotEmpty(g.Nodes<CCBottleSchrott>());
            // Each explosion's start and end colours are equal.
            Assert.All(g.Nodes<CCParticleExplosion>(), p => Assert.Equal(p.StartColor, p.EndColor));

            g.Run(2);
            var melon = new ItemMelon();
            g.Level.GetWohnung(2, 1).ThrowOutOfWindow(melon);
            // The melon hangs at (300, 1300) with no speed; the hero is placed 80 pixels below it,
            // rising at 30 m/s, to hit it from below.
            g.Place(melon, new CCPoint(300, 1300), 0, 0);
            points = Points;
            g.Place(g.Level.Protagonisten[0], new CCPoint(300, 1220), 0, 30);
            Assert.True(g.RunUntil(() => melon.Parent == null, 1));
            // At least 150 points for the broken melon.
            Assert.True(Points >= points + 150);
            Assert.NotEmpty(g.Nodes<CCMelonSchrott>());
            Assert.NotEmpty(g.Nodes<CCParticleExplosion>());
            Assert.All(g.Nodes<CCParticleExplosion>(), p => Assert.Equal(p.StartColor, p.EndColor));

            // a stove that hits the street hard after more than one ramp contact breaks, and its pieces spin off
            var herd = Catch(g, new ItemHerd());
            // After its first catch the stove has one ramp contact; placing it above the ramp
            // again makes the second.
            Assert.True(g.RunUntil(() => herd.RampenContacts == 1, 2));
            g.Place(herd, new CCPoint(g.Level.Rampe.PositionX, g.Level.Rampe.PositionY + 100), 0, -2);
            Assert.True(g.RunUntil(() => herd.RampenContacts == 2, 2));
            // Then it is thrown at the street at 15 m/s.
            g.Place(herd, new CCPoint(100, 400), 0, -15);
            Assert.True(g.RunUntil(() => herd.Parent == null, 2));
            // The pieces are found by their type name; an angular speed above 5, in radians per
            // second as Box2D counts them, shows they spin.
            Assert.True(g.RunUntil(() => g.Nodes<CCPhysicsSprite>().Any(n => n.GetType().Name == "HerdSchrott" && Math.Abs(n.Body.AngularVelocity) > 5), 1));
        }

        [Fact]
        public void ARainCloudStartsTheStorm()
        {
            var g = Start();
            var cloud = Catch(g, new ItemRainCloud());
            Assert.True(g.RunUntil(() => cloud.Parent == null, 2));
            var wetter = g.Level.Layer.Wetter;
            // Catching the cloud starts the storm at once, but the rain itself comes later, within
            // 30 s.
            Assert.True(wetter.IsGewitterStarted);
            Assert.NotEmpty(g.Nodes<CCWolke>());
            Assert.False(WetterManager.IsRainingNow);
            Assert.True(g.RunUntil(() => WetterManager.IsRainingNow, 30));
            // The described screen lists the rain particle system once it rains.
            Assert.Contains("CCParticleRain", g.Screen);

            // stopped with its clouds, both layers of them fade out
            Assert.Contains(g.Level.Layer.Movables2.Children, c => c is CCWolke);
            wetter.StopRaining(true);
            Assert.True(g.RunUntil(() => !g.Level.Layer.Movables2.Children.Any(c => c is CCWolke), 3));
            g.Run(18); // the dark sky fades out
            Assert.False(WetterManager.IsRainingNow);

            // the next storm rains again
            wetter.StartRaining();
            Assert.True(g.RunUntil(() => WetterManager.IsRainingNow, 30));
            g.Run(3);
            // After 3 s the rain particle line of the screen must say that it is emitting.
            Assert.Contains("emitting", g.Screen.Split('\n').Single(l => l.StartsWith("CCParticleRain")));
        }

        [Fact]
        public void AStormStoppedBeforeItsRainBeginsStaysDry()
        {
            var g = Start();
            var cloud = Catch(g, new ItemRainCloud());
            Assert.True(g.RunUntil(() => cloud.Parent == null, 2));
            // Stopping after 20 s and running 10 more passes the time the rain would have begun.
            g.Run(20); // the rain would begin after 25 s
            g.Level.Layer.Wetter.StopRaining();
            g.Run(10);
            Assert.False(WetterManager.IsRainingNow);
        }

        [Fact]
        public void ATappedGhostGivesPoints()
        {
            var g = Start();
            DropOnStreet(g, Hero(g));
            // A hero lost on the street leaves a ghost, which is tapped at the centre of its box.
            Assert.True(g.RunUntil(() => g.Nodes<CCProtagonistGeist>().Any(), 3));
            int points = Points;
            g.Tap(g.Nodes<CCProtagonistGeist>().Single().BoundingBoxTransformedToWorld.Center);
            // The tap is worth at least 25 points.
            Assert.True(Points >= points + 25);
        }
    }
}
