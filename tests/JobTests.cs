/*
 * Plays the game from start to finish through a scripted Player, which runs commands such as
 * place, tap, drag, click, toggle, send and frames, then checks the rays, receivers, saved state
 * and which objects are on screen. A new Player given an earlier player's SaveFolder starts the
 * game again on that save, and that is how the tests check persistence across restarts.
 * WithBox2Open writes a save file before the game starts. SolveMirror, SolveObstacle and
 * SolvePainter are the move sequences used to finish the first three levels of Box1. Tests that
 * depend on the language set LANG, which Application.systemLanguage reads, and leave it at
 * en_US.UTF-8.
 */
using System;
using System.IO;
using System.Linq;
using RayTrace.GUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static RayTrace.Tests.Player;

namespace RayTrace.Tests
{
    /// <summary>One test for each job of the game, played through the example's scenes.</summary>
    public class JobTests
    {
        /// <summary>
        /// The numbers in place are slot, x and z: place 1 1 0 and place 1 2 0 below put mirrors at
        /// x 1 and x 2, and tap x z taps that tile.
        /// </summary>
        static readonly string[] SolveMirror = { "place 1 0 0", "tap 0 0", "frames 60" };
        static readonly string[] SolveObstacle = { "place 1 0 0", "frames 60" };
        static readonly string[] SolvePainter = { "place 1 0 0", "tap 0 0", "frames 60" };

        static Mirror[] Mirrors => UnityEngine.Object.FindObjectsOfType<Mirror>();
        /// <summary>
        /// In the first level this slot holds two mirrors, since its count falls to 1 after one
        /// placement and to 0 after two.
        /// </summary>
        static UiMirrorData Inventory => Level.Instance.MirrorsManager.Effectors[0];
        /// <summary>
        /// A null Find result turns into false through the implicit bool conversion of a Unity
        /// object.
        /// </summary>
        static bool OnScreen(string name) => GameObject.Find(name);

        /// <summary>A new player whose save has Box2 open, and any boxes given, written as the game writes it.</summary>
        static Player WithBox2Open(params string[] alsoOpen)
        {
            // A new folder for each call keeps the saves of different tests apart.
            var folder = Path.Combine(Path.GetTempPath(), "raytrace-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var data = new PlayerState.Data();
            // Box1 comes first, as in the save of a new game (see the first test), and any extra
            // boxes follow in the order given.
            data.BoxesUnlocked.AddRange(new[] { "Box1", "Box2" }.Concat(alsoOpen));
            // The file is written with the same JsonUtility and under the same name,
            // PlayerState.LocalPath, that the game uses, so the game loads it as its own save.
            File.WriteAllText(Path.Combine(folder, PlayerState.LocalPath), JsonUtility.ToJson(data));
            return new Player(folder);
        }

        [Fact]
        public void Start_saves_the_first_box_open_and_shows_the_intro_title()
        {
            // The language is fixed here because the intro title below depends on
            // Application.systemLanguage, which reads LANG.
            Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
            var p = new Player();
            // Starting the game is enough to write the save, and before any level is played only
            // Box1 is open in it.
            var saved = JsonUtility.FromJson<PlayerState.Data>(File.ReadAllText(Path.Combine(p.SaveFolder, PlayerState.LocalPath)));
            Assert.Equal(new[] { "Box1" }, saved.BoxesUnlocked);
            Assert.Contains("scenes: Main, Intro", p.Show());
            Assert.Equal("开始", GameObject.Find("Title").GetComponent<Text>().text);

            // A second core, in the main scene loaded again, starts no second intro.
            var core = Core;
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(0, UnityEngine.SceneManagement.LoadSceneMode.Additive);
            // Three frames give the queued additive load time to be built before the checks.
            p.Do("frames 3");
            Assert.Same(core, Core);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<SceneCallback>());
        }

        [Fact]
        public void Continue_plays_the_tutorial_first_and_later_the_saved_level()
        {
            var p = new Player();
            // With a fresh save, the first Play opens the tutorial and not a level.
            p.Do("click Play", "frames 3");
            Assert.True(Level.Instance.IsTutorial);
            // Skip loads Box1/Level01, and SolveMirror finishes it, so the saved last level moves
            // on to Level02.
            p.Do("click Skip", "frames 5");
            p.Do(SolveMirror);

            // A new Player on the same folder counts as a restart, so Play goes straight to the
            // saved level.
            new Player(p.SaveFolder).Do("click Play", "frames 3");
            Assert.Equal("Box1/Level02", LevelId);

            // A saved level that no longer exists gives way to the first level.
            GameCore.PlayerPrefsHelper.LastLevelId = "Box1/Level09";
            new Player(p.SaveFolder).Do("click Play", "frames 3");
            Assert.Equal("Box1/Level01", LevelId);
        }

        [Fact]
        public void Skip_tutorial_marks_it_passed_and_loads_the_first_level()
        {
            // InFirstLevel takes a new player past the tutorial, and the checks show that the
            // tutorial ends up passed and Level01 loaded.
            new Player().InFirstLevel();
            Assert.True(Core.PlayerState.Get(s => s.TutorialPassed));
            Assert.Equal("Box1/Level01", LevelId);
            Assert.False(Level.Instance.IsTutorial);
        }

        [Fact]
        public void A_ray_reflected_by_a_placed_mirror_lights_the_receiver_and_ends_the_level()
        {
            var p = new Player().InFirstLevel();
            // One mirror at (0, 0), tapped once, turns the reflection onto the red receiver within
            // the 60 frames.
            p.Do(SolveMirror);
            Assert.True(Lit("Receiver Red"));
            Assert.True(Level.Instance.RayManager.LevelEnded);
            Assert.True(Core.GuiManager.LevelEndMenu.activeSelf);
            // PlayerState.Path is the save file, and the finished level's id is already in it.
            Assert.Contains("Box1/Level01", File.ReadAllText(PlayerState.Path));
        }

        [Fact]
        public void A_tap_on_a_placed_mirror_turns_it_and_its_reflection()
        {
            var p = new Player().InFirstLevel();
            // Before any tap, the mirror at the origin sends the ray on along +z.
            p.Do("place 1 0 0", "frames 60");
            Assert.Contains(Rays, r => r.Start == Vector3.zero && r.Ray.direction == Vector3.forward);
            // One tap turns the mirror's forward to -x and the reflected ray to -z.
            p.Do("tap 0 0", "frames 30");
            Assert.True(Mirrors.Single().transform.forward == new Vector3(-1, 0, 0));
            Assert.Contains(Rays, r => r.Start == Vector3.zero && r.Ray.direction == new Vector3(0, 0, -1));
        }

        [Fact]
        public void Dragging_from_the_inventory_places_only_on_free_tiles_while_some_are_left()
        {
            var p = new Player().InFirstLevel();
            p.Do("place 1 0 0", "frames 1");
            Assert.Equal(1, Inventory.Count);
            // A second placement on the occupied tile is refused, leaving one mirror placed and
            // one still in stock.
            p.Do("place 1 0 0", "frames 1");
            Assert.Single(Mirrors);
            Assert.Equal(1, Inventory.Count);
            // The tile at x 1 takes the last mirror, and the placement at x 2 finds the stock
            // empty, so only x 0 and x 1 hold mirrors.
            p.Do("place 1 1 0", "place 1 2 0", "frames 1");
            Assert.Equal(new[] { 0f, 1f }, Mirrors.Select(m => m.transform.position.x).OrderBy(x => x));
            Assert.Equal(0, Inventory.Count);

            // Choose(5) is Box2/Level02, where slot 1 holds a Deintersector. Once that is used up,
            // the Mirror slot is the one shown as selected.
            p = WithBox2Open().InFirstLevel().Choose(5).Do("place 1 0 0");
            Assert.Contains("inventory: 1. Deintersector x0, 2. Mirror x1 (selected)", p.Show());
        }

        [Fact]
        public void A_placed_mirror_dragged_to_a_free_tile_moves_and_dragged_off_the_floor_goes_back()
        {
            var p = new Player().InFirstLevel();
            // A drag goes from the first x z to the second, and a free tile takes the mirror.
            p.Do("place 1 0 0", "drag 0 0 1 0", "frames 1");
            Assert.True(Mirrors.Single().transform.position == new Vector3(1, 0, 0));
            // z 5 is off the floor, so the mirror goes back to the inventory, which then holds
            // both mirrors again.
            p.Do("drag 1 0 1 5", "frames 1");
            Assert.Empty(Mirrors);
            Assert.Equal(2, Inventory.Count);
        }

        [Fact]
        public void An_obstacle_lets_only_its_colour_through()
        {
            var p = new Player().InFirstLevel().Choose(2);
            p.Do("frames 40");
            // Choose(2) is Box1/Level02. Green ends beyond x -2 and red stops before x -3, so only
            // green gets past the walls.
            Assert.True(Rays.Single(r => r.Color == RayColor.Green).End.x > -2);
            Assert.True(Rays.Single(r => r.Color == RayColor.Red).End.x < -3);
            // Each wall's Dict holds one effect. Sorted by z, the first wall shows the pass effect
            // and the second shows the block effect.
            var walls = UnityEngine.Object.FindObjectsOfType<ColorWallFx>().OrderBy(w => w.transform.position.z).ToArray();
            Assert.Equal("WallPass(Clone)", walls[0].Dict.Values.Single().name);
            Assert.Equal("WallBlock(Clone)", walls[1].Dict.Values.Single().name);

            // A placed mirror refreshes the green ray while it crosses its wall; cut short before
            // the wall, it loses the effect.
            p.Do("place 1 0 0");
            Level.Instance.RayManager.Refresh(new Vector3(-4, 0, 0), false);
            Assert.Empty(walls[0].Dict);

            // A receiver just before the wall, reached in the same growth step, stops the green ray
            // although the wall lets it pass.
            p = new Player().InFirstLevel().Choose(2);
            // The clone is made from the level's own green receiver, so it has the same colour and
            // setup.
            UnityEngine.Object.Instantiate(Named<Receiver>("Receiver Green").gameObject, new Vector3(-3.005f, 0, 0), Quaternion.identity);
            p.Do("frames 40");
            // With the receiver in the way, green stops before x -3, short of the x -2 it passed
            // without it.
            Assert.True(Rays.Single(r => r.Color == RayColor.Green).End.x < -3);
        }

        [Fact]
        public void A_painter_sends_the_ray_on_in_its_colour()
        {
            // Choose(3) is Box1/Level03, and the painter at (-3, 0, 0) starts a blue ray along +x
            // from its own position.
            var p = new Player().InFirstLevel().Choose(3);
            p.Do("frames 30");
            var painted = Rays.Single(r => r.Color == RayColor.Blue);
            Assert.True(painted.Start == new Vector3(-3, 0, 0) && painted.Ray.direction == Vector3.right);
        }

        [Fact]
        public void A_director_turns_rays_its_way_and_mixes_them()
        {
            // Choose(4) is Box2/Level01, which is why this save needs Box2 open.
            var p = WithBox2Open().InFirstLevel().Choose(4);
            p.Do("frames 40");
            // The red ray leaving the origin along +z is the director's output.
            Assert.Contains(Rays, r => r.Color == RayColor.Red && r.Start == Vector3.zero && r.Ray.direction == Vector3.forward);

            // An element put in the red ray's way takes the director's last ray, and its output.
            var lastOut = false;
            // The flag records that the director has let go of its last incoming ray.
            Named<Director>("Director").OnLastRayOut.AddListener(() => lastOut = true);
            Level.Instance.RayManager.Refresh(new Vector3(-2, 0, 0), false);
            p.Do("frames 1");
            Assert.True(lastOut && !Named<Director>("Director").ChildRay);

            // After a mirror is placed at (0, -3), a yellow ray leaves the origin and lights the
            // yellow receiver.
            p.Do("frames 40", "place 1 0 -3", "frames 80");
            Assert.Contains(Rays, r => r.Color == RayColor.Yellow && r.Start == Vector3.zero);
            Assert.True(Lit("Receiver Yellow"));
        }

        [Fact]
        public void A_ray_of_another_colour_does_not_light_a_receiver()
        {
            var p = WithBox2Open().InFirstLevel().Choose(4);
            p.Do("frames 60");
            // Red runs up to the yellow receiver at z 4 and ends between 3.5 and 4 without
            // lighting it.
            Assert.Contains(Rays, r => r.Color == RayColor.Red && r.Start == Vector3.zero && r.End.z > 3.5f && r.End.z < 4);
            Assert.False(Lit("Receiver Yellow"));
            // Show gives the reason the receiver stays dark.
            Assert.Contains("receiver Yellow at (0, 4): wrong colour", p.Show());
            Assert.False(Level.Instance.RayManager.LevelEnded);
        }

        [Fact]
        public void Crossing_rays_merge_into_the_mixed_colour()
        {
            // Choose(5) is Box2/Level02.
            var p = WithBox2Open().InFirstLevel().Choose(5);
            p.Do("frames 40");
            // The rays that meet at the origin end there, and a single magenta ray goes on along
            // the diagonal between +x and +z.
            var merged = Rays.Single(r => r.Color == RayColor.Magenta);
            Assert.True(merged.Start == Vector3.zero && merged.Ray.direction == new Vector3(1, 0, 1).normalized);
            Assert.All(Rays.Where(r => r != merged), r => Assert.True(r.End == Vector3.zero));
        }

        [Fact]
        public void A_deintersector_lets_crossing_rays_pass_each_other()
        {
            var p = WithBox2Open().InFirstLevel().Choose(5);
            // The deintersector at the origin keeps red and blue apart, so no magenta ray forms
            // and both receivers light up.
            p.Do("frames 40", "place 1 0 0", "frames 60");
            Assert.DoesNotContain(Rays, r => r.Color == RayColor.Magenta);
            Assert.True(Lit("Receiver Red") && Lit("Receiver Blue"));
            Assert.True(Level.Instance.RayManager.LevelEnded);
        }

        [Fact]
        public void A_timer_starts_counting_when_its_ray_leaves()
        {
            var p = new Player().InFirstLevel();
            p.Do("frames 60");
            var timer = Named<Timer>("Timer Red");
            Assert.True(timer.Ray);
            // The mirror at the origin turns the ray away from the timer, and 50 frames later the
            // countdown shows 9.0.
            p.Do("place 1 0 0", "frames 50");
            Assert.False(timer.Ray);
            Assert.Equal("9.0", timer.GetComponentInChildren<Text>().text);

            // The ray back at the timer stops the countdown.
            var ranOut = false;
            timer.OnTimeRanOut.AddListener(() => ranOut = true);
            // Dragging the mirror off the floor sends it back to the inventory, so the ray reaches
            // the timer again. At the stub clock's 0.02 s a frame, 600 frames are 12 seconds, more
            // than the 9 shown, so ranOut staying false shows that the countdown stopped.
            p.Do("drag 0 0 0 5", "frames 600");
            Assert.True(timer.Ray);
            Assert.False(ranOut);
        }

        [Fact]
        public void Next_restart_and_the_levels_menu_load_their_levels()
        {
            var p = new Player().InFirstLevel();
            p.Do(SolveMirror);
            p.Do("click Next", "frames 40");
            Assert.Equal("Box1/Level02", LevelId);
            var before = Level.Instance;
            // Restart rebuilds the level: the id stays the same, Level is a new instance, and the
            // green ray, regrowing for only 5 frames, is shorter than 1.
            p.Do("frames 20", "click Restart", "frames 5");
            Assert.Equal("Box1/Level02", LevelId);
            Assert.NotSame(before, Level.Instance);
            Assert.True(Rays.Single(r => r.Color == RayColor.Green).Length < 1);
            // Choose(3) loads Box1/Level03 from here as well.
            p.Choose(3);
            Assert.Equal("Box1/Level03", LevelId);

            // Next after the very last level stays on it.
            p = WithBox2Open().InFirstLevel().Choose(5).Do("place 1 0 0", "frames 60", "click Next", "frames 40");
            Assert.Equal("Box2/Level02", LevelId);
            Assert.Contains("scenes: Main, Crossing", p.Show());
        }

        [Fact]
        public void The_next_box_stays_locked_until_enough_levels_are_done()
        {
            var p = new Player().InFirstLevel().Do("click Levels");
            // Clicking a button that is not interactable makes Player.Do throw, with the button's
            // name in the message, so the fourth slot is still locked.
            Assert.Contains("Slot4 is not interactable", Assert.Throws<InvalidOperationException>(() => p.Do("click Slot4")).Message);
            // Only Level03 is finished here, which is not enough to open Box2.
            p.Do("click Slot3", "frames 5").Do(SolvePainter);
            p.Do("click Next", "frames 40");
            Assert.True(OnScreen("NextBoxLocked"));
            Assert.Contains("scenes: Main, Painter", p.Show());
            Assert.DoesNotContain("Box2", Core.PlayerState.Get(s => s.BoxesUnlocked));
            // Box2's level data points at the second group even while the box is locked.
            Assert.Same(StaticLevelData.Instance.LevelGroups[1], StaticLevelData.LevelData("Box2/Level01").CurrentBox);

            p = new Player().InFirstLevel();
            // Box2 opens only after Level01, Level02 and Level03 are all finished. After the first
            // two, the unlock screen is still absent.
            p.Do(SolveMirror).Do("click Next", "frames 40").Do(SolveObstacle).Do("click Next", "frames 40");
            Assert.False(OnScreen("BoxUnlocked"));
            p.Do(SolvePainter);
            Assert.True(OnScreen("BoxUnlocked") && OnScreen("Box2") && !OnScreen("Box1"));
            Assert.Contains("Box2", Core.PlayerState.Get(s => s.BoxesUnlocked));
            // Ok closes the unlock screen, and the fourth level in order is now Box2/Level01.
            p.Do("click Ok").Choose(4);
            Assert.Equal("Box2/Level01", LevelId);

            // With every box open, a pass unlocks none again.
            WithBox2Open("Box3").InFirstLevel().Do(SolveMirror);
            Assert.Equal(new[] { "Box1", "Box2", "Box3" }, Core.PlayerState.Get(s => s.BoxesUnlocked));
            Assert.False(OnScreen("BoxUnlocked"));
        }

        [Fact]
        public void The_rating_prompt_shows_on_the_pass_after_enough_levels_are_done_and_closes()
        {
            var p = new Player().InFirstLevel();
            // Finishing the first three levels of Box1 opens Box2 and shows the unlock screen.
            p.Do(SolveMirror).Do("click Next", "frames 40").Do(SolveObstacle).Do("click Next", "frames 40").Do(SolvePainter);
            // After Ok, Next goes to Box2/Level01, which a mirror at (0, -3) solves. That fourth
            // pass brings no prompt yet.
            p.Do("click Ok", "click Next", "frames 40", "place 1 0 -3", "frames 80");
            Assert.False(OnScreen("RateUs(Clone)"));
            // The fifth pass, Box2/Level02 solved from slot 1 at the origin, is the one that shows
            // the prompt.
            p.Do("click Next", "frames 40", "place 1 0 0", "frames 60");
            Assert.True(OnScreen("RateUs(Clone)"));
            p.Do("click Close");
            Assert.False(OnScreen("RateUs(Clone)"));
        }

        [Fact]
        public void Hints_show_step_by_step_and_a_watched_video_gives_the_hint_back()
        {
            var p = new Player().InFirstLevel();
            // Hint shows the first step with a button to the next one. HintNext swaps in the
            // second step, marks the hint as used and offers the video.
            p.Do("click Hint");
            Assert.True(OnScreen("Hint1") && !OnScreen("Hint2") && OnScreen("HintNext"));
            p.Do("click HintNext");
            Assert.True(OnScreen("Hint2") && !OnScreen("Hint1"));
            Assert.True(GameCore.PlayerPrefsHelper.HintUsed);
            Assert.True(OnScreen("Watch video"));
            // Past the last hint, a further step shows nothing and says so again.
            var hint = Named<LevelHint>("LevelHint");
            Assert.False(hint.EnableNext());
            Assert.False(hint.EnableNext());

            p.Do("click Watch video");
            Assert.Contains(RaytraceLogger.Instance.LogOnly, m => m.Text.EndsWith("showVideo(1)"));
            // send delivers OnRewardVideoFinished to the HintTimer object, which makes the hint
            // unused again.
            p.Do("send HintTimer OnRewardVideoFinished");
            Assert.False(GameCore.PlayerPrefsHelper.HintUsed);
            Assert.False(OnScreen("Watch video"));
        }

        [Fact]
        public void Sound_switched_off_stays_off_after_a_restart()
        {
            var p = new Player().InFirstLevel();
            // Switching Sound off sets the global AudioListener.volume to 0.
            p.Do("toggle Sound off");
            Assert.Equal(0f, AudioListener.volume);

            // After a restart on the same save, both the volume and the toggle read off.
            new Player(p.SaveFolder).Do("click Play", "frames 3");
            Assert.Equal(0f, AudioListener.volume);
            Assert.False(Named<Toggle>("Sound").isOn);
        }

        [Fact]
        public void Pause_freezes_the_rays_and_blurs_the_level()
        {
            var p = new Player().InFirstLevel();
            // The first level starts with a single ray that is still growing.
            var ray = Rays.Single();
            p.Do("toggle Pause on", "frames 20");
            var length = ray.Length;
            Assert.True(Core.GuiManager.BlurEffect.enabled);
            p.Do("frames 20");
            // The ray keeps its length through the paused frames.
            Assert.Equal(length, ray.Length);

            p.Do("toggle Pause off", "frames 20");
            Assert.False(Core.GuiManager.BlurEffect.enabled);
            // Once resumed, the same ray object grows again.
            Assert.True(ray.Length > length);
        }

        [Fact]
        public void The_intro_is_in_russian_when_the_language_is_russian()
        {
            // A LANG that starts with ru makes Application.systemLanguage Russian, and the finally
            // block sets English back for the other tests.
            Environment.SetEnvironmentVariable("LANG", "ru_RU.UTF-8");
            try
            {
                new Player();
                Assert.Equal("Р Е Й Т Р Е Й С", GameObject.Find("Title").GetComponent<Text>().text);
                // The logo is changed through overrideSprite, so the check reads that property and
                // not sprite.
                Assert.Equal("LogoRu", GameObject.Find("Logo").GetComponent<Image>().overrideSprite.name);
            }
            finally
            {
                Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
            }
        }

        [Fact]
        public void The_game_logger_keeps_every_message_and_exception()
        {
            new Player().Do("click Play", "frames 3");
            // The loader's message goes through Debug.Log and shows up among the logger's LogOnly
            // entries.
            Assert.Contains(RaytraceLogger.Instance.LogOnly, m => m.Text == "LevelLoader_LoadCurrent=========");
            // Debug.LogException passes only through Debug.logger.logHandler, so the exception
            // reaching the game's logger shows that the logger has taken over that handler.
            Debug.LogException(new InvalidOperationException("boom"));
            Assert.Equal("boom", RaytraceLogger.Instance.Exceptions.Last().Message);
        }
    }
}
