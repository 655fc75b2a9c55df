/*
 * Unit tests that exercise the game's rule classes directly, without loading a scene. They cover
 * colour mixing and splitting through the shared recipe settings, counters that fire listeners at
 * thresholds, a level timer, saving progress to bytes and merging it, window stacking, and grid
 * tile lookup. Each test builds its own objects. Static game state, such as the persistent data
 * path and the list of open windows, is set or cleared by the test before use.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RayTrace.GUI;
using UnityEngine;
using Xunit;

namespace RayTrace.Tests
{
    /// <summary>The game's rules that need no scene.</summary>
    public class RulesTests
    {
        static RaySettings Recipes => ResourceManager.RayRecipes;

        [Fact]
        public void Mixed_colours_ignore_order_and_repeats_a_lone_colour_passes_and_an_unknown_mix_is_white()
        {
            // Repeating Red does not change the result of mixing Blue with Red.
            Assert.Equal(RayColor.Magenta, Recipes.ResultColor(new[] { RayColor.Blue, RayColor.Red, RayColor.Red }));
            Assert.Equal(RayColor.White, Recipes.ResultColor(new[] { RayColor.Blue, RayColor.Green, RayColor.Red }));
            // A single colour comes back unchanged, even when it is given twice.
            Assert.Equal(RayColor.Green, Recipes.ResultColor(new[] { RayColor.Green, RayColor.Green }));
            Assert.Equal(RayColor.White, Recipes.ResultColor(new[] { RayColor.Yellow, RayColor.Blue }));
        }

        [Fact]
        public void A_split_reflects_all_on_its_own_colour_or_white_follows_a_recipe_or_fails()
        {
            // TrySolveSplit reports the absorbed and reflected parts. Cyan with White absorbs
            // nothing and reflects Cyan, while White with Yellow absorbs Blue and reflects Yellow.
            Assert.True(Recipes.TrySolveSplit(RayColor.Cyan, RayColor.White, out var absorbed, out var reflected));
            Assert.Equal((RayColor.None, RayColor.Cyan), (absorbed, reflected));
            Assert.True(Recipes.TrySolveSplit(RayColor.White, RayColor.Yellow, out absorbed, out reflected));
            Assert.Equal((RayColor.Blue, RayColor.Yellow), (absorbed, reflected));
            // A split that cannot be solved returns false and still sets both outputs to None.
            Assert.False(Recipes.TrySolveSplit(RayColor.Red, RayColor.Blue, out absorbed, out reflected));
            Assert.Equal((RayColor.None, RayColor.None), (absorbed, reflected));
        }

        [Fact]
        public void Counted_events_fire_at_their_thresholds()
        {
            var repeated = new RepeatedEvent { RepeatEvery = 3 };
            var fired = 0;
            repeated.OnCountReached.AddListener(() => fired++);
            // Seven increments with RepeatEvery 3 pass counts 3 and 6, so the listener runs twice.
            for (var i = 0; i < 7; i++) repeated.Inc();
            Assert.Equal(2, fired);
            // With RepeatEvery 0, a single Inc leaves IsTrigger false.
            var off = new RepeatedEvent { RepeatEvery = 0 };
            off.Inc();
            Assert.False(off.IsTrigger);

            var counted = new CountedEvent { TargetCounts = new[] { 3, 10 } };
            counted.Inc();
            counted.Inc();
            Assert.False(counted.IsTrigger);
            counted.Inc();
            // At count 3, IsTrigger holds, CheckTrigger(10) is true and TargetCountPassed is still
            // false. At count 4, IsTrigger clears and TargetCountPassed becomes true.
            Assert.True(counted.IsTrigger && counted.CheckTrigger(10) && !counted.TargetCountPassed);
            counted.Inc();
            Assert.True(!counted.IsTrigger && counted.TargetCountPassed);
        }

        [Fact]
        public void The_ad_timer_counts_levels_only_past_its_start_level()
        {
            // A Player is constructed before the timer is reset, and the object is not kept.
            new Player();
            var fired = 0;
            var timer = new RepeatWithTimer { MaxLevels = 2, MinMinutes = -1, StartFromLevel = 0 };
            timer.OnCountReached.AddListener(() => fired++);
            timer.Reset();
            // With StartFromLevel 0, none of four increments fires the listener.
            for (var i = 0; i < 4; i++) timer.Inc();
            Assert.Equal(0, fired);

            // After lowering StartFromLevel to -1 and resetting, the second Inc reaches MaxLevels
            // 2 and fires once. The third Inc does not fire again.
            timer.StartFromLevel = -1;
            timer.Reset();
            timer.Inc();
            Assert.Equal(0, fired);
            timer.Inc();
            Assert.Equal(1, fired);
            timer.Inc();
            Assert.Equal(1, fired);
        }

        [Fact]
        public void Saved_progress_survives_bytes_and_merges_as_a_union()
        {
            // The save path points at a new temp folder, so files from earlier runs cannot affect
            // the test.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "raytrace-test-" + Guid.NewGuid().ToString("N"));
            var state = new PlayerState();
            state.Set(d =>
            {
                d.LevelsDone.Add("Box1/Level02");
                d.HintTimeStamp = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
                d.TotalTimePlayed = TimeSpan.FromSeconds(120);
            });
            // A round trip through ToBytes and FromBytes must reproduce HintTimeStamp exactly.
            var copy = PlayerState.Data.FromBytes(state.ToBytes());
            Assert.Equal(state.Get(d => d.HintTimeStamp), copy.HintTimeStamp);

            var other = new PlayerState.Data { TutorialPassed = true, TotalTimePlayed = TimeSpan.FromSeconds(300) };
            other.LevelsDone.Add("Box1/Level01");
            other.LevelsDone.Add("Box1/Level02");
            other.BoxesUnlocked.Add("Box2");
            other.PendingAchievements.Add("Box2 open");
            // After the merge, LevelsDone holds Box1/Level02 only once and TutorialPassed becomes
            // true. TotalTimePlayed reads 300 s, not 120 s or their sum. HintTimeStamp keeps
            // state's own value even though other left it at its default, and the pending
            // achievement carries over.
            state.MergeWith(other.ToBytes());
            Assert.Equal(new[] { "Box1/Level01", "Box1/Level02" }, state.Get(d => d.LevelsDone));
            Assert.Equal(new[] { "Box1", "Box2" }, state.Get(d => d.BoxesUnlocked));
            Assert.True(state.Get(d => d.TutorialPassed));
            Assert.Equal(300, state.Get(d => d.TotalTimePlayed.TotalSeconds), 0);
            Assert.Equal(copy.HintTimeStamp, state.Get(d => d.HintTimeStamp));
            Assert.Equal(new[] { "Box2 open" }, state.Get(d => d.PendingAchievements));
        }

        /// <summary>
        /// Each call creates a new GameObject with a WindowBase component added.
        /// </summary>
        static WindowBase Window(string name) => new GameObject(name).AddComponent<WindowBase>();

        [Fact]
        public void Windows_stack_hide_others_or_close_others()
        {
            StandIn.Reset();
            // Windows opened by other tests stay in the game's static list of open windows.
            ((System.Collections.IList) typeof(WindowBase).GetField("_allOpened", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            var first = Window("first");
            var stacked = Window("stacked");
            first.Show();
            stacked.Show();
            // Closing first, the window that stacked was shown over, also leaves stacked inactive.
            first.Close();
            Assert.False(stacked.Active);

            var open = Window("open");
            var hiding = Window("hiding");
            open.Show();
            // HideOthers deactivates open while hiding is shown, and closing hiding makes open
            // active again.
            hiding.Show(WindowBase.ShowOptions.HideOthers);
            Assert.False(open.Active);
            hiding.Close();
            Assert.True(open.Active);

            var closing = Window("closing");
            // CloseOthers deactivates open, and unlike HideOthers it stays inactive.
            closing.Show(WindowBase.ShowOptions.CloseOthers);
            Assert.False(open.Active);
            Assert.True(closing.Active);

            // A closed window is no longer the one that the next stacks on.
            var closed = Window("closed");
            closed.Show();
            closed.Close();
            var next = Window("next");
            next.Show();
            // A second Close on an already closed window must leave next active.
            closed.Close();
            Assert.True(next.Active);
        }

        [Fact]
        public void Grid_finds_tiles_by_rounded_x_and_z_at_any_height()
        {
            var grid = new Grid();
            // The grid holds 32 by 32 tiles. Corners -16 and 15 exist and 16 does not.
            Assert.Equal(32 * 32, grid.Tiles.Count);
            // Lookups round x and z and ignore y, so (2.4, 7, -3.6) finds the tile at (2, 0, -4).
            Assert.Equal(new Vector3(2, 0, -4), grid.Tiles[new Vector3(2.4f, 7, -3.6f)].Pos);
            // The point (-15.6, -3, 14.7) rounds to (-16, 15) and returns the same tile object.
            Assert.Same(grid.Tiles[new Vector3(-16, 0, 15)], grid.Tiles[new Vector3(-15.6f, -3, 14.7f)]);
            Assert.False(grid.Tiles.ContainsKey(new Vector3(16, 0, 0)));
        }
    }
}
