/*
 * Exercises FileManager and ScreenCaptureManager obtained from World. Each test starts a write,
 * read or capture with a callback, then steps frames with World.FramesUntil until that callback
 * has stored its result in a local. The assertions then read only those locals. The text test also
 * records thread ids, to check where the read callback ran. The last test captures a screenshot,
 * switches the platform to Android and inspects the activity that SocialSharingHelper starts.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading;
using DallaVo;
using DallaVo.Io;
using DallaVo.Io.Path;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>FileManager: text and JSON written and read off the main thread, answered on it through the execution queue.</summary>
    public class FileTests
    {
        /// <summary>
        /// Written by WriteJsonFile and read back by ReadJsonFile. The round trip compares its
        /// public fields, including a 12-bit BitField in which the test sets bit 10.
        /// </summary>
        public class Save
        {
            public string name;
            public List<int> scores = new List<int>();
            public BitField flags = new BitField(12);
        }

        [Fact]
        public void TextIsWrittenThenReadBackOnTheMainThread()
        {
            var files = World.Manager<FileManager>();
            SystemPath path = SystemPath.PersistentDataPath.AppendRelativePath("notes/hello.txt");
            // Id of the thread running the test. The read callback must report this same id, which
            // shows the answer was handed back to this thread rather than run where the file was
            // read.
            int main = Thread.CurrentThread.ManagedThreadId;
            bool written = false;
            string read = null;
            int readThread = -1;

            files.WriteFile(path, Encoding.UTF8.GetBytes("hello castle"), new DefaultAsynchronousOperation(() => written = true));
            // The read starts only after the write callback has fired, so it cannot race the write
            // to the same path.
            Assert.True(World.FramesUntil(() => written));
            files.ReadFile(path, new DefaultAsynchronousOperation<byte[]>(bytes =>
            {
                read = Encoding.UTF8.GetString(bytes);
                readThread = Thread.CurrentThread.ManagedThreadId;
            }));
            Assert.True(World.FramesUntil(() => read != null));

            Assert.Equal("hello castle", read);
            Assert.Equal(main, readThread);
        }

        [Fact]
        public void JsonRoundTripsAndAMissingFileFails()
        {
            var files = World.Manager<FileManager>();
            SystemPath path = SystemPath.PersistentDataPath.AppendRelativePath("save.json");
            var save = new Save { name = "keep", scores = { 3, 5 } };
            save.flags[10] = true;
            bool written = false;
            Save loaded = null;
            IError missing = null;

            files.WriteJsonFile(path, save, new DefaultAsynchronousOperation(() => written = true));
            Assert.True(World.FramesUntil(() => written));
            files.ReadJsonFile(path, new DefaultAsynchronousOperation<Save>(s => loaded = s));
            // Its success action does nothing. Only the failedAction added next stores the error
            // reported for the absent file.
            var failing = new DefaultAsynchronousOperation<Save>(s => { });
            failing.failedAction += error => missing = error;
            files.ReadJsonFile(SystemPath.PersistentDataPath.AppendRelativePath("absent.json"), failing);
            // Both reads are waited on together: the loaded object and the failure must both
            // arrive within the frames FramesUntil steps.
            Assert.True(World.FramesUntil(() => loaded != null && missing != null));

            Assert.Equal("keep", loaded.name);
            Assert.Equal(new[] { 3, 5 }, loaded.scores);
            // BitField equality here includes the bit 10 that was set before writing.
            Assert.Equal(save.flags, loaded.flags);
        }

        [Fact]
        public void ScreenshotsAreWrittenOneAfterAnother()
        {
            ScreenCaptureManager capture = World.Manager<ScreenCaptureManager>();
            var written = new List<SystemPath>();

            // Two captures are requested back to back. Both paths are expected in request order,
            // each named after the given name plus .png, and both files must exist on disk.
            capture.CaptureScreenshot("first", path => written.Add(path));
            capture.CaptureScreenshot("second", path => written.Add(path));

            Assert.True(World.FramesUntil(() => written.Count == 2));
            Assert.Equal(new[] { "first.png", "second.png" }, written.ConvertAll(path => path.GetFilename()));
            Assert.True(written.TrueForAll(path => System.IO.File.Exists(SystemPath.Manipulator.GetAsString(path))));
        }

        [Fact]
        public void AScreenshotIsSharedThroughTheDevicesChooser()
        {
            ScreenCaptureManager capture = World.Manager<ScreenCaptureManager>();
            SystemPath shot = null;
            capture.CaptureScreenshot("share", path => shot = path);
            Assert.True(World.FramesUntil(() => shot != null));
            // Set after the capture so only the sharing call sees Android. The activity list is
            // cleared so that index 0 is the activity the share starts.
            UnityEngine.Application.platform = UnityEngine.RuntimePlatform.Android;
            UnityEngine.AndroidJavaObject.StartedActivities.Clear();

            DallaVo.SocialSharingHelper.ShareImage("my castle", "Castle", shot);

            // The started activity carries the share intent under the EXTRA_INTENT key, as an
            // Android chooser does. The text and stream are read from that inner intent.
            var intent = (UnityEngine.AndroidJavaObject)UnityEngine.AndroidJavaObject.StartedActivities[0].Values["android.intent.extra.INTENT"];
            Assert.Equal("my castle", intent.Values["android.intent.extra.TEXT"]);
            var image = (UnityEngine.AndroidJavaObject)((UnityEngine.AndroidJavaObject)intent.Values["android.intent.extra.STREAM"]).Items[0];
            Assert.Equal("file://" + SystemPath.Manipulator.GetAsString(shot), image.Values["uri"]);
        }
    }
}
