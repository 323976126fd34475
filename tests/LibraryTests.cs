/*
 * Exercises framework services outside the games through the library example's initialiser, a
 * local server, and registered resources and bundles. The tests cover REST in JSON and XML,
 * cancellation on shutdown, command sessions, the file cache and asset extraction, audio mutes and
 * fades, the score platform, asset load groups, asset bundles, the asset cache and virtual prefab
 * children. Most tests begin with Start, trigger work whose callback sets a local, and then assert
 * that World.FramesUntil saw that local change.
 */
using System;
using System.Linq;
using System.Threading;
using DallaVo;
using DallaVo.AudioManagement;
using DallaVo.Cache;
using DallaVo.Io.Path;
using DallaVo.Networking;
using DallaVo.Social;
using Host;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Tests
{
    /// <summary>The framework services that the games do not reach, through the library example's initialiser and local server.</summary>
    public class LibraryTests
    {
        private static LibraryInitialiser Start()
        {
            World.Fresh();
            LibraryInitialiser library = LibraryStart.Load();
            // The scene manager must be idle before a test starts sending requests or loading
            // scenes.
            Assert.False(library.SceneManager.Busy);
            return library;
        }

        [Fact]
        public void RestSendsJsonAndXmlToALocalServerAndAnswersOnTheMainThread()
        {
            var library = Start();
            using (var server = new LocalServer())
            {
                var client = library.Rest.CreateClient(server.Url);
                client.AddResponseSerialiser(new LibraryJsonSerialiser());
                var get = client.CreateRequest("greeting", RestManager.RequestMethod.Get);
                get.AddQueryParameter("name", "tests");
                Greeting greeting = null;
                // The thread id is recorded inside the callback to show the answer arrives on the
                // thread running the test, not on a worker.
                int thread = 0;
                get.Send<Greeting>(response => { greeting = response.Data; thread = Thread.CurrentThread.ManagedThreadId; }, null);
                var post = client.CreateRequest("echo", RestManager.RequestMethod.Post);
                // Both requests are sent before any frame is stepped, so they are in flight
                // together; the post's body goes out as XML.
                post.Format = RestManager.RequestFormat.XML;
                post.AddBody(new Greeting { Text = "xml", Count = 7 });
                Greeting echoed = null;
                post.Send<Greeting>(response => echoed = response.Data, null);

                // If either callback never runs, FramesUntil does not report success and the test
                // fails.
                Assert.True(World.FramesUntil(() => greeting != null && echoed != null));
                Assert.Equal("hello tests", greeting.Text);
                Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);
                Assert.Equal("xml", echoed.Text);
                Assert.Equal(7, echoed.Count);
            }
        }

        [Fact]
        public void ARequestInFlightIsCancelledWhenItsManagerShutsDown()
        {
            var library = Start();
            using (var server = new LocalServer())
            {
                bool answered = false, cancelled = false;
                // The slow route keeps the request pending long enough for the scene change to
                // come first.
                library.Rest.CreateClient(server.Url).CreateRequest("slow", RestManager.RequestMethod.Get)
                    .Send(response => answered = true, () => cancelled = true);
                // Loading the newly registered scene shuts down the library's managers, so the
                // pending request must call its cancel action and never its answer.
                Engine.RegisterScene("LibraryEnd", () => new GameObject("LibraryEnd").AddComponent<LibraryEndInitialiser>());
                UnityEngine.SceneManagement.SceneManager.LoadScene("LibraryEnd");

                Assert.True(World.FramesUntil(() => cancelled));
                Assert.False(answered);
            }
        }

        [Fact]
        public void ACommandSessionIsOnePerTypeAndItsCommandGetsItsResponse()
        {
            var library = Start();
            using (var server = new LocalServer())
            {
                var client = library.Rest.CreateClient(server.Url);
                var json = new LibraryJsonSerialiser();
                client.AddResponseSerialiser(json);
                var sender = new RestSessionSender(client, json);
                // The first acquire returns the session and its accessor; a second acquire of the
                // same type must return that same instance.
                library.Sessions.AcquireSession<PingSession>(sender, out var session, out var accessor);
                Assert.Same(session, library.Sessions.AcquireSession<PingSession>(sender));
                var command = session.CreateCommand<PingCommand>();
                command.Text = "ping";
                var operation = new SessionResponseOperation();
                string reply = null;
                // The response arrives as a base type and is cast to PingResponse, which throws if
                // any other type comes back.
                operation.responseAction += (message, transport, response) => reply = ((PingResponse)response).Reply;
                session.SendMessageReceiveResponse<PingResponse>(command, operation);

                Assert.True(World.FramesUntil(() => reply != null));
                Assert.StartsWith("pong to ", reply);
                Assert.Equal(1, ((PingSession)session).processed);
            }
        }

        [Fact]
        public void TheCacheFetchesAUrlOnceThenServesItsFileAndExtractsAssets()
        {
            var library = Start();
            using (var server = new LocalServer())
            {
                var client = library.Rest.CreateClient(server.Url);
                string url = server.Url + "files/logo.txt";
                // Two passes over one URL: the first finds no file, fetches it and writes the
                // bytes before setting served; the second reads the file it finds.
                for (int i = 0; i < 2; i++)
                {
                    string served = null;
                    library.Cache.GetPath("Cache", url, file =>
                    {
                        if (file.Exists)
                        {
                            served = DallaVo.Io.File.ReadAllText(file.Path);
                            file.Dispose();
                        }
                        else
                        {
                            client.CreateRequest("files/logo.txt", RestManager.RequestMethod.Get).Send(response =>
                                file.WriteAndDispose(response.RawBytes, new DefaultAsynchronousOperation(() => served = response.Content)), null);
                        }
                    });
                    Assert.True(World.FramesUntil(() => served != null));
                    Assert.Equal("content of logo.txt", served);
                }
                // The server counted one file fetch, so the second pass was served from the cache
                // alone.
                Assert.Equal(1, server.fileFetches);
            }

            var extracted = SystemPath.PersistentDataPath.AppendRelativePath("Extracted").AppendRelativePath("readme");
            // The LibraryText asset must appear as a readme file in the Extracted folder under
            // persistent data, holding the text checked below.
            library.Cache.ExtractAssets("Extracted", "LibraryText");
            Assert.True(World.FramesUntil(() => DallaVo.Io.File.Exists(extracted)));
            Assert.Equal("extracted text", DallaVo.Io.File.ReadAllText(extracted));
        }

        [Fact]
        public void AudioPlaysThroughHandlesAndNotificationsMutesByReasonAndFades()
        {
            // A mute set before the mixer has loaded is applied when it loads.
            World.Manager<AudioManager>();
            AudioManager.SetCategoryMuted(AudioManager.AudioCategory.Music, "call", true);
            var library = Start();
            var mixer = Resources.Load<AudioMixer>(AudioManager.MasterMixerName);
            mixer.GetFloat(AudioManager.MasterMusicVolumeParameterKey, out float mutedBeforeLoad);
            // -80 is what the music volume reads once the mute is applied, even though it was set
            // before loading.
            Assert.Equal(-80f, mutedBeforeLoad);
            AudioManager.SetCategoryMuted(AudioManager.AudioCategory.Music, "call", false);

            var handle = library.Audio.PlayAudioClip(new AudioClipProperties("Beep", 0f));
            bool completed = false;
            // The completion handler is attached before any frame runs, so the end of the clip
            // cannot be missed.
            handle.onComplete += h => completed = true;
            Assert.True(World.FramesUntil(() => handle.IsPlaying));
            Assert.True(World.FramesUntil(() => completed));
            // A notification carrying the clip must also play it, which shows as any AudioSource
            // playing.
            library.NotificationManager.Trigger(new NotificationPlayAudioClip(new AudioClipProperties("Beep", 0f), null, 0f));
            Assert.True(World.FramesUntil(() => Array.Exists(UnityEngine.Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying)));

            // Mutes are kept per reason: with advert and call set and then advert cleared, call
            // still holds Sfx at -80, and clearing call as well unmutes it.
            AudioManager.SetCategoryMuted(AudioManager.AudioCategory.Sfx, "advert", true);
            AudioManager.SetCategoryMuted(AudioManager.AudioCategory.Sfx, "call", true);
            AudioManager.SetCategoryMuted(AudioManager.AudioCategory.Sfx, "advert", false);
            mixer.GetFloat(AudioManager.MasterSfxVolumeParameterKey, out float muted);
            Assert.True(AudioManager.IsCategoryMuted(AudioManager.AudioCategory.Sfx));
            Assert.Equal(-80f, muted);
            AudioManager.SetCategoryMuted(AudioManager.AudioCategory.Sfx, "call", false);
            Assert.False(AudioManager.IsCategoryMuted(AudioManager.AudioCategory.Sfx));

            bool faded = false;
            // Fades the music volume to -20, with 40 as the fourth argument; after the end
            // callback, the mixer must read -20 to three decimal places.
            library.Audio.SetMixerParameterFloat(AudioManager.MasterMixerName, AudioManager.MasterMusicVolumeParameterKey, -20f, 40f, () => faded = true);
            Assert.True(World.FramesUntil(() => faded));
            mixer.GetFloat(AudioManager.MasterMusicVolumeParameterKey, out float music);
            Assert.Equal(-20f, music, 3);
        }

        [Fact]
        public void TheScorePlatformKeepsTheBestReportedScore()
        {
            var library = Start();
            // The first platform with a score implementation must be a SocialScorePlatform, or the
            // cast throws.
            var scores = (SocialScorePlatform)library.Social.GetFirstMatchingSocialPlatform(p => p.HasScoreImplementation);
            scores.ReportScore(120, "high_score", ok => { });
            scores.ReportScore(80, "high_score", ok => { });
            long best = -1;
            // Scores of 120 and then 80 are reported and the query must answer 120; best starts at
            // -1, so any value of 0 or more marks an answer.
            scores.QueryPlayerHighScore("high_score", score => best = ((StandInSocialPlatform.Score)score).value);

            Assert.True(World.FramesUntil(() => best >= 0));
            Assert.Equal(120, best);
        }

        [Fact]
        public void AssetsLoadFromResourcesInAGroupThatFinalisesWhenAllHave()
        {
            var library = Start();
            Engine.RegisterResource("Texts/hello", new TextAsset("hello asset") { name = "hello" });
            bool groupDone = false;
            string loaded = null;
            IError missing = null;
            // The group's last action sets groupDone; its operation does nothing.
            var group = library.AssetManager.CreateAssetLoadGroup(new DefaultAsynchronousOperation(() => { }), null, () => groupDone = true);
            library.AssetManager.LoadAsset("Texts/hello", new DefaultAsynchronousOperation<TextAsset>(asset => loaded = asset.text), group);
            var failing = new DefaultAsynchronousOperation<TextAsset>(asset => { });
            failing.failedAction += error => missing = error;
            library.AssetManager.LoadAsset("Texts/absent", failing, group);
            // Still null right after LoadAsset, so the load completes in a later frame rather than
            // inside the call.
            Assert.Null(loaded);

            // The group finalises even though one of its loads failed; the absent path reports its
            // error through failedAction.
            Assert.True(World.FramesUntil(() => groupDone));
            Assert.Equal("hello asset", loaded);
            Assert.NotNull(missing);
        }

        [Fact]
        public void BundlesAreFetchedFromTheBaseUrlAndAssetsFoundThroughTheMapping()
        {
            var bundles = World.Manager<DallaVo.AssetManagement.AssetBundleManager>();
            // The configuration names Android as the current platform, which matches the "Android"
            // bundle that holds the manifest.
            Engine.RegisterResource("Configuration/AppConfig", Build.So<DallaVo.ApplicationConfiguration>("currentPlatform", DallaVo.ApplicationConfiguration.Platform.Android));
            var manifest = new AssetBundleManifest();
            // The manifest lists two bundles, the mapping bundle and heroes.
            manifest.Add("assetbundle_mapping", Hash128.Parse("01"));
            manifest.Add("heroes", Hash128.Parse("02"));
            var mapping = ScriptableObject.CreateInstance<DallaVo.AssetManagement.AssetBundleMapping>();
            // Only hero has a mapping entry, pointing to the heroes bundle with a prefab
            // extension, so villain is reported as not contained.
            mapping.assetBundleMapping["hero"] = new DallaVo.AssetManagement.AssetBundleMapping.Value("heroes", "prefab");
            GameObject hero = Build.Prefab("hero", go => { });
            AssetBundle.Register("Android").Add("AssetBundleManifest", manifest);
            AssetBundle.Register("assetbundle_mapping").Add("data_assetbundle_mapping", mapping);
            AssetBundle.Register("heroes").Add("Assets/Prefabs/hero.prefab", hero);

            // Setup is given the base URL to fetch bundles from, and the test waits until the
            // manager reports Ready.
            bundles.Setup("http://bundles.test/", 0);
            Assert.True(World.FramesUntil(() => bundles.Ready));
            Assert.True(bundles.ContainsAsset("hero"));
            Assert.False(bundles.ContainsAsset("villain"));
            GameObject loaded = null;
            bundles.LoadAsset("hero", new DefaultAsynchronousOperation<GameObject>(asset => loaded = asset));

            Assert.True(World.FramesUntil(() => loaded != null));
            // The very prefab object registered in heroes must come back.
            Assert.Same(hero, loaded);
        }

        [Fact]
        public void TheAssetCacheLoadsOnlyWhatItDoesNotHoldYet()
        {
            var library = Start();
            Engine.RegisterResource("a", new TextAsset("A") { name = "a" });
            Engine.RegisterResource("b", new TextAsset("B") { name = "b" });
            Engine.RegisterResource("c", new TextAsset("C") { name = "c" });
            var cache = DallaVo.AssetManagement.AssetCache.Create(library);
            System.Collections.Generic.Dictionary<string, UnityEngine.Object> loaded = null;
            var names = new DallaVo.AssetManagement.AssetNameGathering();
            names.Add("a");
            names.Add("b");
            cache.LoadAssets(names, new DefaultAsynchronousOperation<System.Collections.Generic.Dictionary<string, UnityEngine.Object>>(assets => loaded = assets));
            Assert.True(World.FramesUntil(() => loaded != null));
            Assert.Equal(new[] { "a", "b" }, loaded.Keys.OrderBy(k => k));
            Assert.Equal("B", cache.GetAsset<TextAsset>("b").text);

            loaded = null;
            names = new DallaVo.AssetManagement.AssetNameGathering();
            names.Add("a");
            names.Add("c");
            cache.LoadAssets(names, new DefaultAsynchronousOperation<System.Collections.Generic.Dictionary<string, UnityEngine.Object>>(assets => loaded = assets));
            Assert.True(World.FramesUntil(() => loaded != null));

            // The second request for a and c returns only c, because a is already held, and both
            // remain in the cache afterwards.
            Assert.Equal(new[] { "c" }, loaded.Keys);
            Assert.True(cache.Contains("a") && cache.Contains("c"));
        }

        [Fact]
        public void AVirtualPrefabChildIsInstantiatedUnderItsParentAndReplaced()
        {
            World.Fresh();
            var holder = new GameObject("Holder").AddComponent<DallaVo.VirtualPrefabManagement.VirtualPrefabChild>();
            holder.SetChildPrefab(Build.Prefab("Lamp", go => { }));
            holder.InstantiateVirtualChild();
            // A frame is stepped after each instantiate before its result is read.
            World.Frames(1);
            GameObject first = holder.InstantiatedObject;
            holder.InstantiateVirtualChild();
            World.Frames(1);

            // Unity's overloaded equality makes a destroyed object compare equal to null, so this
            // checks that the first child was destroyed when it was replaced.
            Assert.True(first == null);
            Assert.Equal("Lamp", holder.InstantiatedObject.name);
            Assert.Same(holder.transform, holder.InstantiatedObject.transform.parent);
            // A single child shows the replacement took the old one's place rather than adding a
            // second.
            Assert.Equal(1, holder.transform.childCount);
            // The holder's name is also changed to end with the child's name.
            Assert.EndsWith("Lamp", holder.name);
        }
    }
}
