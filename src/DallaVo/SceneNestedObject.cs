/*
 * Defines an empty MonoBehaviour marker and a manager that captures the screen and writes each
 * shot to a Screenshot folder under persistent data. Capture requests wait in a queue and run one
 * at a time. The head operation waits for the end of the frame, grabs the screen as a texture,
 * encodes it and hands the bytes to FileManager. FileManager's callback into the operation then
 * reports to the caller, dequeues it and starts the next one. OnInitialise creates the folder and
 * the queue, and OnRegister acquires FileManager, so both must run before the first capture.
 */
namespace DallaVo {
	public class SceneNestedObject : UnityEngine.MonoBehaviour {
	}

	public sealed class ScreenCaptureManager : Manager {
		private const string DirectoryName = "Screenshot";

		private DallaVo.Io.FileManager fileManager;

		/// <summary>
		/// The head of the queue is the capture in progress; it stays there until FileManager
		/// reports back.
		/// </summary>
		private System.Collections.Generic.Queue<CaptureOperation> writeQueue;
		protected override void OnInitialise() {
			base.OnInitialise();
			writeQueue = new System.Collections.Generic.Queue<CaptureOperation>();
			DallaVo.Io.Directory.CreateDirectory(DallaVo.Io.Path.SystemPath.PersistentDataPath.AppendRelativePath(DirectoryName));
		}

		protected override void OnRegister() {
			base.OnRegister();
			fileManager = Initialiser.AcquireManager<DallaVo.Io.FileManager>();
		}

		private DallaVo.Io.Path.SystemPath GetFilePath(string filename) {
			DallaVo.Io.Path.RelativePath relativePath = new DallaVo.Io.Path.RelativePath(new string[] { DirectoryName, filename + ".png" });
			return DallaVo.Io.Path.SystemPath.PersistentDataPath.Append(relativePath);
		}

		/// <summary>
		/// The name becomes Screenshot/&lt;name&gt;.png under persistent data. The operation starts
		/// at once only when it is the only item in the queue; otherwise the operation ahead of it
		/// starts it when finished.
		/// </summary>
		public void CaptureScreenshot(string name, System.Action<DallaVo.Io.Path.SystemPath> onComplete, System.Action onFailure = null) {
			DallaVo.Io.Path.SystemPath path = GetFilePath(name);
			CaptureOperation captureOperation = new CaptureOperation(this, path, onComplete, onFailure);
			writeQueue.Enqueue(captureOperation);
			if(writeQueue.Count == 1) {
				captureOperation.Execute();
			}
		}

		private class CaptureOperation : IAsynchronousOperation, IAsynchronousOperationFailure {
			private readonly ScreenCaptureManager Manager;

			private readonly DallaVo.Io.Path.SystemPath Path;
			private readonly System.Action<DallaVo.Io.Path.SystemPath> Action;
			private readonly System.Action ErrorAction;

			private IHandle handle;

			private DallaVo.Io.FileManager FileManager {
				get {
					return Manager.fileManager;
				}
			}

			public CaptureOperation(ScreenCaptureManager ownerManager, DallaVo.Io.Path.SystemPath writePath, System.Action<DallaVo.Io.Path.SystemPath> completionAction, System.Action failureAction) {
				Manager = ownerManager;
				Path = writePath;
				Action = completionAction;
				ErrorAction = failureAction;
			}

			public void Execute() {
				Manager.StartCoroutine(CaptureScreen((UnityEngine.Texture2D texture) => {
					byte[] bytes = UnityEngine.ImageConversion.EncodeToJPG(texture);
					UnityEngine.Object.Destroy(texture);
					handle = FileManager.WriteFile(Path, bytes, this, true);
				}));
			}

			private System.Collections.IEnumerator CaptureScreen(System.Action<UnityEngine.Texture2D> onCapture) {
				// Waits for the end of the frame so that the capture sees the fully rendered
				// frame.
				yield return new UnityEngine.WaitForEndOfFrame();
				onCapture(UnityEngine.ScreenCapture.CaptureScreenshotAsTexture());
			}

			public void Cancel() {
				handle.Cancel();
			}

			/// <summary>
			/// Removes this operation from the head and starts the next one. Every outcome callback
			/// calls this, so each finished write, whether it succeeded or not, moves the queue on.
			/// </summary>
			private void ProcessQueue() {
				var queue = Manager.writeQueue;
				queue.Dequeue();
				if(queue.Count > 0) {
					queue.Peek().Execute();
				}
			}

			public void OnComplete() {
				Action(Path);
				ProcessQueue();
			}

			public void OnFailed(IError error) {
				if(ErrorAction != null) {
					ErrorAction();
				}
				ProcessQueue();
			}

			public void OnException(System.Exception exception) {
				if(ErrorAction != null) {
					ErrorAction();
				}
				ProcessQueue();
			}

			public void OnCancel() {
				if(ErrorAction != null) {
					ErrorAction();
				}
				ProcessQueue();
			}
		}
	}
}
