/*
 * Drives the game without a screen from the command line. Main reads options into environment
 * variables and picks a start by name. It then applies the persisted-data path and random seed
 * from those variables, poses as a portrait Android phone, lets the start build, and feeds
 * standard-input commands to Run until end of input or a quit. Every command advances the engine
 * through Frames, which steps it by a fixed 1/60 s and then calls the start's Frame. Time is
 * therefore counted in frames, not wall time, except while paused.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Does Unity's part for the game assembly: picks a start (a class implementing <see cref="IStart"/>),
    /// applies the settings, and runs the commands read from standard input, one a line.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// One frame in seconds; wait turns its seconds into a count of these.
        /// </summary>
        const float FrameTime = 1f / 60f;
        const string Usage =
            "usage: host [--prefs DIR] [--seed N] [--ads complete|cancel|fail] START < commands\n" +
            "  settings also from UNITY_PERSISTENT_DATA_PATH, UNITY_RANDOM_SEED, ADS_STANDIN_RESULT\n" +
            "  commands: wait SECONDS | show | press NAME | click PATH | tap X Y | key K | pause | resume | quit";

        public static int Main(string[] args)
        {
            string startName = null;
            // Options are copied into the same environment variables the usage names, so a flag
            // and a preset environment reach the same reads further down; any other word becomes
            // the start name, the last such word winning.
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    // Each option consumes the following argument; when the option is the last
                    // argument, its value is null.
                    case "--prefs": Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", value); i++; break;
                    case "--seed": Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", value); i++; break;
                    case "--ads": Environment.SetEnvironmentVariable("ADS_STANDIN_RESULT", value); i++; break;
                    case "-h": case "--help": Console.WriteLine(Usage); return 0;
                    default: startName = args[i]; break;
                }
            }

            var starts = Starts();
            // With no start given, the usage and the known start names are printed and the exit
            // code is 1.
            if (startName == null)
            {
                Console.WriteLine(Usage);
                Console.WriteLine("starts: " + string.Join(", ", starts.Keys));
                return 1;
            }
            if (!starts.TryGetValue(startName, out IStart start))
            {
                Console.Error.WriteLine("unknown start '" + startName + "' (starts: " + string.Join(", ", starts.Keys) + ")");
                return 1;
            }

            string prefs = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            // Only a non-empty path is applied, and it is resolved against the current directory
            // once, here.
            if (!string.IsNullOrEmpty(prefs)) Application.persistentDataPath = Path.GetFullPath(prefs);
            // A seed that does not parse as an integer leaves Unity's random state as it was.
            if (int.TryParse(Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED"), out int seed)) UnityEngine.Random.InitState(seed);
            // Platform and screen size are set before the start builds, so anything it reads of
            // them already sees the phone.
            PlayPhone();
            start.Build();
            Run(start, Console.In);
            // Run also ends at end of input, so the engine is quit here unless a quit command
            // already did it.
            if (!Engine.HasQuit) Engine.Quit();
            return 0;
        }

        /// <summary>The starts, by name.</summary>
        static Dictionary<string, IStart> Starts()
        {
            // Start names match without regard to case; a later start with the same name would
            // replace an earlier one.
            var starts = new Dictionary<string, IStart>(StringComparer.OrdinalIgnoreCase);
            foreach (var start in new IStart[] { new Idle.IdleStart(), new Arcade.ArcadeStart(), new Incremental.IncrementalStart(), new LibraryStart() })
                starts[start.Name] = start;
            return starts;
        }

        /// <summary>The game is built for Android phones: the host plays one, portrait.</summary>
        public static void PlayPhone()
        {
            Application.platform = RuntimePlatform.Android;
            Screen.width = 1080;
            Screen.height = 1920;
        }

        /// <summary>Runs frames of 1/60 s, each followed by the start's own frame work.</summary>
        public static void Frames(IStart start, int count)
        {
            // Stops early once the engine has quit, so a quit during a long wait cuts the wait
            // short.
            for (int i = 0; i < count && !Engine.HasQuit; i++)
            {
                Engine.Step(FrameTime);
                start.Frame();
            }
        }

        /// <summary>A touch (and the mouse) down at a screen point for a frame, then up for a frame.</summary>
        public static void Tap(IStart start, Vector2 point)
        {
            // Touch and mouse get the same point and state, so code reading either sees one press;
            // the press begins and ends on separate frames.
            Input.SetTouches(new Touch { fingerId = 0, position = point, phase = TouchPhase.Began });
            Input.SetMouse(point, true);
            Frames(start, 1);
            Input.SetTouches(new Touch { fingerId = 0, position = point, phase = TouchPhase.Ended });
            Input.SetMouse(point, false);
            Frames(start, 1);
        }

        /// <summary>A key held for a frame, then released for a frame.</summary>
        public static void Key(IStart start, KeyCode key)
        {
            Input.PressKey(key);
            Frames(start, 1);
            Input.ReleaseKey(key);
            Frames(start, 1);
        }

        static void Run(IStart start, TextReader input)
        {
            string line;
            bool paused = false;
            while (!Engine.HasQuit && (line = input.ReadLine()) != null)
            {
                // Splitting on null separators splits on any whitespace; blank lines and lines
                // starting with # are neither echoed nor run.
                var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#")) continue;
                // The remainder after the command word keeps its inner spacing, so names with
                // spaces pass whole: "press  Play Button" gives "Play Button".
                string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
                Console.WriteLine("> " + line.Trim());
                try
                {
                    switch (words[0].ToLowerInvariant())
                    {
                        // Seconds become frames rounded to the nearest, at least one: wait 0.5
                        // runs 30 frames, and wait 0.001 still runs 1.
                        case "wait":
                            // Parsed with the invariant culture, so "0.5" reads the same on every
                            // machine; a bad number throws and is reported below.
                            float seconds = float.Parse(rest, CultureInfo.InvariantCulture);
                            // In the background the application runs no frames; the clock still moves on.
                            if (paused) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(seconds));
                            else Frames(start, Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)));
                            break;
                        case "show":
                            Console.Write(HostScreen.Show(start));
                            break;
                        case "press":
                            HostScreen.Press(rest);
                            Frames(start, 1);
                            break;
                        case "click":
                            HostScreen.Click(rest);
                            Frames(start, 1);
                            break;
                        case "tap":
                            // The coordinates are the second and third words; missing or malformed
                            // ones throw and are reported as a failed command.
                            Tap(start, new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
                            break;
                        case "key":
                            // Key names match KeyCode members without regard to case.
                            Key(start, (KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                            break;
                        case "pause":
                            // While this flag is set, later waits sleep in real time instead of
                            // stepping frames.
                            paused = true;
                            Engine.Pause(true);
                            break;
                        case "resume":
                            paused = false;
                            Engine.Pause(false);
                            // One frame runs straight after unpausing, as press and click also do
                            // after their action.
                            Frames(start, 1);
                            break;
                        case "quit":
                            Engine.Quit();
                            break;
                        default:
                            Console.WriteLine("unknown command: " + words[0]);
                            break;
                    }
                }
                catch (Exception ex) when (!(ex is OutOfMemoryException))
                {
                    // Exceptions thrown through reflection arrive wrapped in
                    // TargetInvocationException, so the inner one is printed when present;
                    // anything but running out of memory is reported and the loop goes on to the
                    // next line.
                    Console.WriteLine("command failed: " + (ex is TargetInvocationException t && t.InnerException != null ? t.InnerException : ex));
                }
            }
        }
    }
}
