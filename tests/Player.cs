using System;
using System.IO;
using System.Linq;
using RayTrace.Example;
using UnityEngine;

namespace RayTrace.Tests
{
    /// <summary>
    /// Drives the example's game as a player typing commands, with its save in a folder of its own.
    /// </summary>
    public class Player
    {
        public readonly string SaveFolder;

        public Player(string saveFolder = null)
        {
            SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "raytrace-test-" + Guid.NewGuid().ToString("N"));
            Game.Start(SaveFolder);
        }

        /// <summary>Runs the commands; one that cannot be done fails the test.</summary>
        public Player Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                var output = Game.Run(command);
                if (output.StartsWith("cannot") || output.StartsWith("unknown")) throw new InvalidOperationException(command + ": " + output);
            }
            return this;
        }

        public string Show() => Game.Run("show");

        /// <summary>Past the intro and the skipped tutorial, in the first level, rays running.</summary>
        public Player InFirstLevel()
        {
            return Do("click Play", "frames 3", "click Skip", "frames 5");
        }

        /// <summary>Chooses a level from the levels menu, from inside a level.</summary>
        public Player Choose(int slot)
        {
            return Do("click Levels", "click Slot" + slot, "frames 5");
        }

        public static GameCore Core => GameCore.Instance;
        public static string LevelId => Core.LevelLoader.CurrentLevel.PathId;

        public static RaySegment[] Rays => Level.Instance.RayManager.AllSegments.Distinct().ToArray();

        public static T Named<T>(string name) where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>().Single(c => c.name == name);

        public static bool Lit(string receiver) => Named<Receiver>(receiver).Rays.Any();
    }
}
