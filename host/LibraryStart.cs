/*
 * Runs a scripted tour of framework services once and prints each result to the console. Build
 * loads a scene whose initialiser acquires the services. It then exercises notifications, the
 * execution queue, timers, files, REST, command sessions, the cache, audio, interpolation, bit
 * fields, time, social scores and shutdown in that order, and quits. Every asynchronous step waits
 * in Until, which steps the engine and sleeps briefly between frames so timer callbacks and work
 * from other threads can arrive. Two LocalServer instances serve the network steps and are
 * disposed as their using blocks end.
 */
using System;
using System.Text;
using System.Threading;
using DallaVo;
using DallaVo.AudioManagement;
using DallaVo.Cache;
using DallaVo.Io.Path;
using DallaVo.Maths;
using DallaVo.Networking;
using DallaVo.Social;
using DallaVo.Timing;
using DallaVo.Timing.Timer;
using UnityEngine;
using UnityEngine.Audio;

namespace Host
{
    /// <summary>
    /// The library example: calls a few framework services of src/DallaVo in sequence, against a
    /// local HTTP server it starts, and prints their results; then quits.
    /// </summary>
    public class LibraryStart : IStart
    {
        public string Name { get { return "library"; } }

        static void Print(string service, object result) { Console.WriteLine(service + ": " + result); }

        /// <summary>Runs frames (with real time passing, for the timers and threads) until done() holds.</summary>
        static void Until(Func<bool> done, string what)
        {
            // Runs at most 600 frames of 1/60 s, about 10 s of engine time, with 5 ms of real
            // sleep each. A step that never completes prints "no result", and the tour carries on
            // to the next line.
            for (int i = 0; i < 600 && !done(); i++)
            {
                Engine.Step(1f / 60f);
                Thread.Sleep(5);
            }
            if (!done()) Print(what, "no result");
        }

        /// <summary>
        /// done counts down: with count 10, the first ten calls leave count at 9 down to 0 and each
        /// lets a frame run, and the eleventh drops it to -1 and stops the loop. The final check
        /// after the loop finds it still true, so exactly ten frames are stepped.
        /// </summary>
        static void Frames(int count) { Until(() => --count < 0, "frames"); }

        /// <summary>
        /// Registers what the services load (the master mixer with its groups and volume parameters, a clip
        /// "Beep", a text asset under "LibraryText") and loads the scene of the example's initialiser.
        /// </summary>
        public static LibraryInitialiser Load()
        {
            // The mixer gets a Master group with Sfx and Music children and the three volume
            // parameters exposed at 0, which the audio step later reads with GetFloat.
            var mixer = new AudioMixer(AudioManager.MasterMixerName);
            mixer.AddGroup("Master");
            mixer.AddGroup("Master/MasterSfx");
            mixer.AddGroup("Master/MasterMusic");
            foreach (var parameter in new[] { AudioManager.MasterVolumeParameterKey, AudioManager.MasterSfxVolumeParameterKey, AudioManager.MasterMusicVolumeParameterKey })
                mixer.ExposeParameter(parameter, 0f);
            Engine.RegisterResource(AudioManager.MasterMixerName, mixer);
            // One channel, 4410 samples at 44100 Hz, so the clip lasts a tenth of a second and the
            // handle's completion arrives within a few frames.
            Engine.RegisterResource("Beep", AudioClip.Create("Beep", 4410, 1, 44100, false));
            // Registered under the LibraryText folder name that ExtractAssets is given later; the
            // extracted copy is read from Extracted/readme.
            Engine.RegisterResource("LibraryText/readme", new TextAsset("extracted text") { name = "readme" });
            LibraryInitialiser library = null;
            // The builder stores the new initialiser in the local that Until then polls.
            Engine.RegisterScene("Library", () => library = new GameObject("Library").AddComponent<LibraryInitialiser>());
            UnityEngine.SceneManagement.SceneManager.LoadScene("Library");
            // Build uses the services straight away, so Load returns only after the scene manager
            // exists and is no longer busy.
            Until(() => library != null && library.SceneManager != null && !library.SceneManager.Busy, "scene");
            return library;
        }

        public void Build()
        {
            var library = Load();
            // The same mixer object Load registered, read back by name for the audio step's
            // GetFloat calls.
            var mixer = Resources.Load<AudioMixer>(AudioManager.MasterMixerName);

            // Notifications: a listener hears what is triggered.
            var listener = new NoteListener();
            string heard = null;
            library.NotificationManager.Listen<NoteNotification>(listener, note => heard = note.text);
            library.NotificationManager.Trigger(new NoteNotification { text = "hello" });
            // Printed right after Trigger, so the value shows whether the listener ran before
            // Trigger returned.
            Print("notification heard", heard);

            // Execution queue: work queued from a worker thread runs on the main thread.
            int mainThread = Thread.CurrentThread.ManagedThreadId, ranOn = 0;
            // The action is queued from a pool thread and records the thread it ran on; comparing
            // that id with mainThread shows where queued work executes.
            ThreadPool.QueueUserWorkItem(_ => library.ExecutionManager.EnqueueExecution(() => ranOn = Thread.CurrentThread.ManagedThreadId));
            Until(() => ranOn != 0, "execution queue");
            Print("queued action ran on the main thread", ranOn == mainThread);

            // Timers: a repeating timer fires three times, a one-shot once, a cancelled one never.
            int ticks = 0;
            bool repeatsDone = false, oneShot = false, cancelledFired = false, cancelled = false;
            // Spacing of 20 ms and a repeat count of 2; the printed tick count shows how often the
            // tick callback ran before the finish callback set repeatsDone.
            library.Timing.StartTimer(new FiniteRepeatTimer(TimeSpan.FromMilliseconds(20), 2, new FiniteRepeatTimer.Callbacks(t => ticks++, t => repeatsDone = true)));
            library.Timing.StartTimer(new OneShotTimer(TimeSpan.FromMilliseconds(30), new OneShotTimer.Callbacks(t => oneShot = true)));
            var cancelTimer = new OneShotTimer(TimeSpan.FromMilliseconds(40), new OneShotTimer.Callbacks(t => cancelledFired = true, t => cancelled = true));
            library.Timing.StartTimer(cancelTimer);
            // Cancelled before any frame runs; the printed flags show which of the fire and cancel
            // callbacks ran.
            cancelTimer.Cancel();
            Until(() => repeatsDone && oneShot, "timers");
            Print("timers", "repeats=" + ticks + " one-shot=" + oneShot + " cancelled=" + cancelled + " cancelled fired=" + cancelledFired);
            // Never handed to Timing: it is paused, ten frames pass, and its timeRemaining is
            // printed to show what it kept.
            var paused = new UpdateDependentTimer(TimeSpan.FromSeconds(1), new UpdateDependentTimer.Callbacks(t => { }));
            paused.PauseTimer(true);
            Frames(10);
            Print("paused timer remaining (s)", paused.timeRemaining.TotalSeconds);

            // Files: JSON written and read back off the main thread.
            var path = SystemPath.PersistentDataPath.AppendRelativePath("Library").AppendRelativePath("greeting.json");
            bool written = false;
            Greeting read = null;
            library.Files.WriteJsonFile(path, new Greeting { Text = "saved", Count = 3 }, new DefaultAsynchronousOperation(() => written = true));
            Until(() => written, "file write");
            // The read is started only after the write's completion callback, so it sees the
            // finished file.
            library.Files.ReadJsonFile(path, new DefaultAsynchronousOperation<Greeting>(g => read = g));
            Until(() => read != null, "file read");
            Print("file " + path.GetFilename(), DallaVo.Io.File.ReadAllText(path) + " -> read back " + read.Text + "/" + read.Count);

            using (var server = new LocalServer())
            {
                // REST: JSON and XML against the local server.
                var client = library.Rest.CreateClient(server.Url);
                var json = new LibraryJsonSerialiser();
                // This instance also becomes the session sender's serialiser below, so session
                // bodies and responses go through the same settings.
                client.AddResponseSerialiser(json);
                var request = client.CreateRequest("greeting", RestManager.RequestMethod.Get);
                // The server builds the greeting's Text from this value.
                request.AddQueryParameter("name", "library");
                Greeting greeting = null;
                request.Send<Greeting>(response => greeting = response.Data, null);
                Until(() => greeting != null, "rest json");
                Print("REST GET " + request.Uri, greeting.Text);
                var xml = client.CreateRequest("echo", RestManager.RequestMethod.Post);
                // /echo returns the posted bytes with the request's content type, so
                // Send<Greeting> reads back what was sent as XML.
                xml.Format = RestManager.RequestFormat.XML;
                xml.AddBody(new Greeting { Text = "xml", Count = 7 });
                Greeting echoed = null;
                xml.Send<Greeting>(response => echoed = response.Data, null);
                Until(() => echoed != null, "rest xml");
                Print("REST XML echo", echoed.Text + "/" + echoed.Count);

                // Command session: one session per type, a command sent through REST gets its response.
                var sender = new RestSessionSender(client, json);
                // The first call uses the out overload for session and accessor; the second asks
                // for the same type again, and ReferenceEquals below prints whether it got the
                // same object.
                library.Sessions.AcquireSession<PingSession>(sender, out var session, out var accessor);
                var again = library.Sessions.AcquireSession<PingSession>(sender);
                var command = session.CreateCommand<PingCommand>();
                command.Text = "ping";
                var operation = new SessionResponseOperation();
                string reply = null;
                operation.responseAction += (message, transport, response) => reply = ((PingResponse)response).Reply + " (HTTP " + transport.StatusCodeValue + ")";
                // Sent through RestSessionSender as a POST to /ping, whose reply counts the bytes
                // of the serialised command.
                session.SendMessageReceiveResponse<PingResponse>(command, operation);
                Until(() => reply != null, "session");
                // processed is read through the second reference, so it shows whether Process ran
                // on the shared session.
                Print("session reply", reply + ", same session=" + ReferenceEquals(again, session) + ", processed=" + again.processed);

                // Cache: a URL fetched once to a file, then served from the file.
                string url = server.Url + "files/logo.txt", served = null;
                // Two passes over one URL. When the cache file is missing, the file is fetched
                // through the client and written from the raw bytes. When it exists, it is read
                // directly. fileFetches shows how many passes reached the server.
                for (int i = 0; i < 2; i++)
                {
                    served = null;
                    library.Cache.GetPath("Cache", url, file =>
                    {
                        // Both branches release the file handle, directly or through
                        // WriteAndDispose.
                        if (file.Exists) { served = "file: " + DallaVo.Io.File.ReadAllText(file.Path); file.Dispose(); }
                        else client.CreateRequest("files/logo.txt", RestManager.RequestMethod.Get).Send(response =>
                            file.WriteAndDispose(response.RawBytes, new DefaultAsynchronousOperation(() => served = "fetched: " + response.Content)), null);
                    });
                    Until(() => served != null, "cache");
                    Print("cache " + (i + 1), served + " (server fetches " + server.fileFetches + ")");
                }
                // Removing the cached file means a later run finds no file on its first pass.
                DallaVo.Io.File.Delete(CacheManager.GetPath("Cache", url));
                var extracted = SystemPath.PersistentDataPath.AppendRelativePath("Extracted").AppendRelativePath("readme");
                library.Cache.ExtractAssets("Extracted", "LibraryText");
                // Extraction gives no callback here, so the wait polls for the extracted file.
                Until(() => DallaVo.Io.File.Exists(extracted), "extract assets");
                Print("extracted asset", DallaVo.Io.File.ReadAllText(extracted));
                DallaVo.Io.File.Delete(extracted);
            }

            // Audio: a clip played through a handle and through the notification, mute reasons, a fade.
            var handle = library.Audio.PlayAudioClip(new AudioClipProperties("Beep", 0f));
            // Until waits first for IsPlaying and then for onComplete to set completed.
            bool completed = false;
            handle.onComplete += h => completed = true;
            Until(() => handle.IsPlaying, "audio");
            Print("audio handle playing", handle.IsPlaying);
            Until(() => completed, "audio end");
            Print("audio handle completed", completed);
            library.NotificationManager.Trigger(new NotificationPlayAudioClip(new AudioClipProperties("Beep", 0f), null, 0f));
            // The notification path returns no handle, so success is judged by any AudioSource in
            // the scene playing.
            Until(() => Array.Exists(UnityEngine.Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying), "audio notification");
            Print("clip played through the notification", Array.Exists(UnityEngine.Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying));
            // Sfx is muted for two reasons and one is cleared. The state and the mixer's sfx
            // volume are read while "call" still holds the mute, and "call" is cleared afterwards.
            AudioManager.SetCategoryMuted(AudioManager.AudioCategory.Sfx, "advert", true);
            AudioManager.SetCategoryMuted(AudioManager.AudioCategory.Sfx, "call", true);
            AudioManager.SetCategoryMuted(AudioManager.AudioCategory.Sfx, "advert", false);
            mixer.GetFloat(AudioManager.MasterSfxVolumeParameterKey, out float sfxVolume);
            Print("sfx muted by one of two reasons", AudioManager.IsCategoryMuted(AudioManager.AudioCategory.Sfx) + ", mixer " + sfxVolume + " dB");
            AudioManager.SetCategoryMuted(AudioManager.AudioCategory.Sfx, "call", false);
            bool faded = false;
            // The callback ends the wait, and the mixer value is read back after it.
            library.Audio.SetMixerParameterFloat(AudioManager.MasterMixerName, AudioManager.MasterMusicVolumeParameterKey, -20f, 40f, () => faded = true);
            Until(() => faded, "fade");
            mixer.GetFloat(AudioManager.MasterMusicVolumeParameterKey, out float musicVolume);
            Print("music volume faded to (dB)", musicVolume);

            // Maths and time.
            var start = new MonotonicInterpolationTime(MonotonicTime.now);
            // Goes from zero at start to (10, 0, 0) one second later and is queried at 0.25 s; a
            // straight-line blend would give (2.5, 0, 0).
            var interpolation = Interpolation<MonotonicInterpolationTime, Vector3>.Create<Vector3LinearInterpolator<MonotonicInterpolationTime>>(start, Vector3.zero);
            interpolation.AddDataPoint(start.Add(TimeSpan.FromSeconds(1)), new Vector3(10f, 0f, 0f));
            interpolation.CalculateInterpolatedData(start.Add(TimeSpan.FromSeconds(0.25)));
            Print("interpolated at 0.25 s", interpolation.currentData);
            // If index 1 is the bit of value 2, setting it turns 5 (binary 101) into 7 (binary
            // 111).
            var bits = BitField.FromInt(5);
            bits[1] = true;
            Print("bit field 5 with bit 1 set", bits.ToInt());
            var trusted = new TrustedTime();
            // Acquisition is started and completed with a fixed value in one statement;
            // TryGetRealTime then reads the time derived from it, rounded to whole seconds for
            // printing.
            trusted.StartAcquisition().Complete(1700000000.0);
            trusted.TryGetRealTime(out double serverNow);
            Print("trusted server time (s)", Math.Round(serverNow));

            // Social: the stand-in platform signs nobody in and keeps reported scores.
            var scores = (SocialScorePlatform)library.Social.GetFirstMatchingSocialPlatform(p => p.HasScoreImplementation);
            // The first platform with a score implementation is used; two scores go to the same
            // board before the best is queried.
            scores.ReportScore(120, "high_score", ok => { });
            scores.ReportScore(80, "high_score", ok => { });
            // The result is cast to the platform's own Score type to read its value.
            scores.QueryPlayerHighScore("high_score", best => Print("leaderboard best", ((StandInSocialPlatform.Score)best).value + ", signed in=" + scores.LocalUser.authenticated));

            // Shutdown: a scene whose initialiser keeps none of these services; a request still in flight is cancelled.
            using (var server = new LocalServer())
            {
                bool cancelledRequest = false;
                // /slow holds its answer for 5 s, so the request is still open when the scene
                // changes; Until waits for the second callback, which sets cancelledRequest.
                library.Rest.CreateClient(server.Url).CreateRequest("slow", RestManager.RequestMethod.Get).Send(response => Print("slow", "answered"), () => cancelledRequest = true);
                Engine.RegisterScene("LibraryEnd", () => new GameObject("LibraryEnd").AddComponent<LibraryEndInitialiser>());
                // LibraryEndInitialiser acquires no services, so this load is the shutdown step.
                UnityEngine.SceneManagement.SceneManager.LoadScene("LibraryEnd");
                Until(() => cancelledRequest, "shutdown");
                Print("request in flight at shutdown cancelled", cancelledRequest);
            }
            // Reached after the second server's using block has closed its listener.
            Engine.Quit();
        }

        public void Frame() { }

        public void Show(StringBuilder screen) { }
    }
}
