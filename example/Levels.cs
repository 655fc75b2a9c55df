using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static RayTrace.Example.Scenes;

namespace RayTrace.Example
{
    /// <summary>
    /// The layouts of the tutorial and of the levels of StaticLevelData.json. x grows to the
    /// right, z upwards; a ray leaves an emitter at a yaw of 0 (+z), 90 (+x), 180 (-z) or 270 (-x).
    /// </summary>
    public static class Levels
    {
        public class Spec
        {
            public int BuildIndex;
            public string Name;
            public bool Tutorial;
            public (int x, int z)[] Floor;
            public (EffectorTypeEnum type, int count)[] Inventory;
            public string[] Hints = new string[0];
            public Action<Transform> Build;
        }

        static (int, int)[] Area(int x0, int x1, int z0, int z1) =>
            Enumerable.Range(x0, x1 - x0 + 1).SelectMany(x => Enumerable.Range(z0, z1 - z0 + 1).Select(z => (x, z))).ToArray();

        static readonly (EffectorTypeEnum, int)[] OneMirror = { (EffectorTypeEnum.Mirror, 1) };

        public static readonly Spec[] All =
        {
            new Spec
            {
                BuildIndex = 2, Name = "Tutorial", Tutorial = true, Floor = Area(-1, 1, -1, 1), Inventory = OneMirror,
                Build = p =>
                {
                    Emitter(p, RayColor.Red, -4, 0, 90);
                    Receiver(p, RayColor.Red, 0, 3);
                }
            },
            new Spec
            {
                BuildIndex = 3, Name = "Mirror", Floor = Area(-2, 2, -1, 1), Inventory = new[] { (EffectorTypeEnum.Mirror, 2) },
                Hints = new[] { "Place a mirror at 0 0", "Tap it once to turn it" },
                Build = p =>
                {
                    Emitter(p, RayColor.Red, -5, 0, 90);
                    Timer(p, RayColor.Red, 4, 0, 10);
                    Receiver(p, RayColor.Red, 0, -3);
                }
            },
            new Spec
            {
                BuildIndex = 4, Name = "Obstacle", Floor = Area(-1, 1, -1, 1), Inventory = OneMirror,
                Hints = new[] { "Green passes the green walls", "Place a mirror at 0 0" },
                Build = p =>
                {
                    Emitter(p, RayColor.Green, -5, 0, 90);
                    Wall(p, RayColor.Green, -3, 0);
                    Emitter(p, RayColor.Red, -5, 2, 90);
                    Wall(p, RayColor.Green, -3, 2);
                    Receiver(p, RayColor.Green, 0, 3);
                }
            },
            new Spec
            {
                BuildIndex = 5, Name = "Painter", Floor = Area(-1, 1, -1, 1), Inventory = OneMirror,
                Hints = new[] { "The painter turns red to blue", "Place a mirror at 0 0 and tap it" },
                Build = p =>
                {
                    Emitter(p, RayColor.Red, -5, 0, 90);
                    Painter(p, RayColor.Blue, -3, 0);
                    Receiver(p, RayColor.Blue, 0, -3);
                }
            },
            new Spec
            {
                BuildIndex = 6, Name = "Director", Floor = Area(-1, 1, -4, -2), Inventory = OneMirror,
                Hints = new[] { "Red and green make yellow", "Place a mirror at 0 -3" },
                Build = p =>
                {
                    Emitter(p, RayColor.Red, -5, 0, 90);
                    Director(p, 0, 0, 0);
                    Receiver(p, RayColor.Yellow, 0, 4);
                    Emitter(p, RayColor.Green, -5, -3, 90);
                }
            },
            new Spec
            {
                BuildIndex = 7, Name = "Crossing", Floor = Area(-1, 1, -1, 1), Inventory = new[] { (EffectorTypeEnum.Deintersector, 1), (EffectorTypeEnum.Mirror, 1) },
                Hints = new[] { "Crossing rays merge", "Place the deintersector at 0 0" },
                Build = p =>
                {
                    Emitter(p, RayColor.Red, -4, 0, 90);
                    Emitter(p, RayColor.Blue, 0, -4, 0);
                    Receiver(p, RayColor.Red, 4, 0);
                    Receiver(p, RayColor.Blue, 0, 4);
                }
            }
        };

        /// <summary>A block that sends a ray of its colour; its own obstacle does not stop it.</summary>
        static void Emitter(Transform p, RayColor color, float x, float z, float yaw)
        {
            var block = Block("Emitter " + color, p, x, z, typeof(Obstacle));
            var starter = Go("Starter", block.transform);
            starter.transform.localRotation = Quaternion.Euler(new Vector3(0, yaw, 0));
            starter.AddComponent<RayStarter>().Color = color;
        }

        static void Receiver(Transform p, RayColor color, float x, float z)
        {
            var block = Block("Receiver " + color, p, x, z, typeof(Receiver));
            var receiver = block.GetComponent<Receiver>();
            receiver.RayColor = color;
            Set(receiver, "_renderer", block.AddComponent<Renderer>());
            var view = Go("View", block.transform);
            Go("Particles", Go("ReceiveFXWhite", view.transform).transform).AddComponent<ParticleSystem>();
            Go("WrongColorFX", view.transform).SetActive(false);
        }

        static void Wall(Transform p, RayColor passes, float x, float z)
        {
            var block = Block("Wall " + passes, p, x, z, typeof(Obstacle));
            var obstacle = block.GetComponent<Obstacle>();
            obstacle.IgnoreColor = passes;
            var fx = block.AddComponent<ColorWallFx>();
            fx.Obstacle = obstacle;
            fx.PrefabFxTrue = Resources.Load<GameObject>("Fx/WallPass");
            fx.PrefabFxFalse = Resources.Load<GameObject>("Fx/WallBlock");
            obstacle.OnRayIn.AddListener(fx.TryAdd);
        }

        static void Painter(Transform p, RayColor color, float x, float z)
        {
            var block = Block("Painter " + color, p, x, z, typeof(Painter));
            block.GetComponent<Painter>().OutColor = color;
            var tag = Go("Fx " + color, block.transform).AddComponent<ColorTag>();
            Set(tag, "_color", color);
            tag.gameObject.SetActive(false);
            Set(block.GetComponent<Painter>(), "_fx", new[] { tag });
        }

        static void Director(Transform p, float x, float z, float yaw)
        {
            var block = Block("Director", p, x, z, typeof(Director));
            block.transform.rotation = Quaternion.Euler(new Vector3(0, yaw, 0));
        }

        static void Timer(Transform p, RayColor color, float x, float z, int seconds)
        {
            var block = Block("Timer " + color, p, x, z, typeof(Timer));
            var timer = block.GetComponent<Timer>();
            timer.RayColor = color;
            timer.DelaySeconds = seconds;
            var text = Label("Time", block.transform, seconds.ToString());
            timer.SetTimerText.AddListener(s => text.text = s);
        }
    }
}
