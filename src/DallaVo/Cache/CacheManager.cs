/*
 * Maps URLs to files under the persistent data folder by hashing them, and lets only one caller at
 * a time work on a given path. A request either gets its callback at once, when the path is free,
 * or joins the queue of the current holder. Disposing the holder hands the path to the first
 * waiter and moves the other waiters onto it. Writes go through FileManager and dispose the path
 * on every outcome, and the operation wrappers dispose it on failure, so the queue keeps moving.
 * OnInitialise and OnRegister must run before any request.
 */
namespace DallaVo.Cache
{
    using Io;
    using Io.Path;
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using System.Text;
    using UnityEngine;

    public class CacheManager : Manager
    {
        /// <summary>
        /// Hashes the URL's ASCII bytes with MD5 and joins them as 32 hex digits with the dashes
        /// removed, so the same URL always gets the same file-system-safe name. With extension
        /// "png" the name is those digits plus ".png"; a null or empty extension adds nothing.
        /// </summary>
        public static string GetFilename(string url, string extension = null)
        {
            using (MD5 md5 = MD5.Create())
            {
                string twemojiCode = BitConverter.ToString(md5.ComputeHash(Encoding.ASCII.GetBytes(url))).Replace("-", "").ToUpper();

                if (!string.IsNullOrEmpty(extension))
                {
                    twemojiCode += "." + extension;
                }

                return twemojiCode;
            }
        }

        public static SystemPath GetPath(string folder, string url, string extension = null)
        {
            var filename = GetFilename(url, extension);
            // The layout is the persistent data path, then folder, then the hashed name.
            return SystemPath.PersistentDataPath.AppendRelativePath(folder).AppendRelativePath(filename);
        }

        /// <summary>
        /// Cancel, exception and failure all release the path, which wakes the next waiter, and
        /// then run the optional callback.
        /// </summary>
        public class FilePathAsynchronousOperationFailure : IAsynchronousOperationFailure
        {
            protected readonly IFilePath FilePath;
            protected readonly Action FailureAction;

            public FilePathAsynchronousOperationFailure(IFilePath disposeFilePath, Action onFailure = null)
            {
                FilePath = disposeFilePath;
                FailureAction = onFailure;
            }

            public void OnFailed(IError error)
            {
                FilePath.Dispose();
                FailureAction?.Invoke();
            }

            public void OnException(Exception exception)
            {
                FilePath.Dispose();
                FailureAction?.Invoke();
            }

            public void OnCancel()
            {
                FilePath.Dispose();
                FailureAction?.Invoke();
            }
        }

        /// <summary>
        /// The path is released on completion only when disposeOnSuccess is true. With false the
        /// caller keeps holding the path and must dispose it later, or every queued request for
        /// that path keeps waiting.
        /// </summary>
        public class FilePathAsynchronousOperation : FilePathAsynchronousOperationFailure, IAsynchronousOperation
        {
            protected readonly Action SuccessAction;
            protected readonly bool Dispose;

            public FilePathAsynchronousOperation(IFilePath disposeFilePath, Action onSuccess = null, Action onFailure = null, bool disposeOnSuccess = true)
                : base(disposeFilePath, onFailure)
            {
                SuccessAction = onSuccess;
                Dispose = disposeOnSuccess;
            }

            public void OnComplete()
            {
                if (Dispose)
                {
                    FilePath.Dispose();
                }

                SuccessAction?.Invoke();
            }
        }

        /// <summary>
        /// Works like the non-generic class but forwards the result. onSuccess is called without a
        /// null check, so it must be supplied.
        /// </summary>
        public class FilePathAsynchronousOperation<TData> : FilePathAsynchronousOperationFailure, IAsynchronousOperation<TData>
        {
            protected readonly Action<TData> SuccessAction;
            protected readonly bool Dispose;

            public FilePathAsynchronousOperation(IFilePath disposeFilePath, Action<TData> onSuccess, Action onFailure = null, bool disposeOnSuccess = true)
                : base(disposeFilePath, onFailure)
            {
                SuccessAction = onSuccess;
                Dispose = disposeOnSuccess;
            }

            public void OnComplete(TData data)
            {
                if (Dispose)
                {
                    FilePath.Dispose();
                }

                SuccessAction(data);
            }
        }

        private FileManager fileManager;
        /// <summary>
        /// Keyed by path equality; each value is the request that currently holds that path, and
        /// its queue holds the waiting requests.
        /// </summary>
        private Dictionary<FilePath, FilePath> activeFilePathMap;

        protected override void OnInitialise()
        {
            base.OnInitialise();
            activeFilePathMap = new Dictionary<FilePath, FilePath>();
        }

        protected override void OnRegister()
        {
            base.OnRegister();
            fileManager = Initialiser.AcquireManager<FileManager>();
        }

        /// <summary>
        /// Cancels the in-flight writes of current holders; waiting requests get no callback here.
        /// </summary>
        protected override void OnShutdown()
        {
            foreach (var path in activeFilePathMap.Values)
            {
                path.CancelWrite();
            }

            base.OnShutdown();
        }

        /// <summary>
        /// Copies every TextAsset under the Resources path into folder, naming each file after its
        /// asset rather than a hash, and skips files that already exist. The returned handle is
        /// discarded, so a queued copy cannot be cancelled.
        /// </summary>
        public void ExtractAssets(string folder, string assetPath)
        {
            var textAssets = Resources.LoadAll<TextAsset>(assetPath);
            for (int i = 0; i < textAssets.Length; i++)
            {
                var imageAsset = textAssets[i];
                var path = SystemPath.PersistentDataPath.AppendRelativePath(folder).AppendRelativePath(imageAsset.name);
                _ = GetPath(folder, path, filePath =>
                {
                    if (filePath.Exists)
                    {
                        filePath.Dispose();
                    }
                    else
                    {
                        filePath.WriteAndDispose(imageAsset.bytes);
                    }
                });
            }
        }

        /// <summary>
        /// Returns null when the callback has already run with ownership, and otherwise a handle
        /// that withdraws the waiting request. Example: A holds a path and B and C ask for it, so
        /// both join A's queue; when A is disposed, B becomes holder, C moves to B's queue and B's
        /// callback runs.
        /// </summary>
        private IHandle GetPath(string folder, SystemPath path, Action<IFilePath> onComplete)
        {
            var filepath = new FilePath(this, path, onComplete);

            //Check if the filepath is being processed
            if (activeFilePathMap.TryGetValue(filepath, out var activeFilepath))
            {
                activeFilepath.Enqueue(filepath);
                return new GetPathHandle(filepath);
            }
            else
            {
                // Registered before the callback runs, so a request made inside the callback for
                // the same path queues behind this one.
                activeFilePathMap.Add(filepath, filepath);
                onComplete(filepath);
                return null;
            }
        }

        public IHandle GetPath(string folder, string url, Action<IFilePath> onComplete, string extension = null)
        {
            var path = GetPath(folder, url, extension);

            return GetPath(folder, path, onComplete);
        }

        /// <summary>
        /// Whoever receives an IFilePath holds the path until Dispose or WriteAndDispose, and a
        /// second Dispose throws.
        /// </summary>
        public interface IFilePath : IDisposable
        {
            bool Exists { get; }
            SystemPath Path { get; }

            void WriteAndDispose(byte[] data, IAsynchronousOperation operation = null);
        }

        private class FilePath : IFilePath
        {
            public SystemPath Path { get; private set; }

            private readonly CacheManager Manager;
            private readonly Action<IFilePath> Action;

            private IHandle handle;
            private bool disposed;

            private List<FilePath> queue;
            private FilePath queueFilePath;

            public FilePath(CacheManager cacheManager, SystemPath filePath, Action<IFilePath> dequeueAction)
            {
                Manager = cacheManager;
                Path = filePath;
                Action = dequeueAction;
                queue = new List<FilePath>();
            }

            /// <summary>
            /// Equality and hash use only Path, so separate requests for one file collide in
            /// activeFilePathMap, and that collision is how contention is detected.
            /// </summary>
            public override bool Equals(object otherObject)
            {
                var filePath = (FilePath)otherObject;
                return Path.Equals(filePath.Path);
            }

            public override int GetHashCode()
            {
                return Path.GetHashCode();
            }

            public bool Exists { get { return File.Exists(Path); } }

            public void CancelWrite()
            {
                handle?.Cancel();
            }

            public void Enqueue(FilePath filePath)
            {
                // Recording the holder lets a later cancel find the queue this request sits in.
                filePath.queueFilePath = this;
                queue.Add(filePath);
            }

            public bool RemoveFromQueue()
            {
                if (queueFilePath != null)
                {
                    queueFilePath.queue.RemoveAll(item => item == this);
                    queueFilePath = null;
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// The first waiter becomes holder and its callback runs synchronously inside this
            /// call, before Dispose returns. Setting the map by an equal key replaces only the
            /// value.
            /// </summary>
            public void Dispose()
            {
                if (disposed)
                {
                    throw new InvalidOperationException("FilePath has already been disposed");
                }

                disposed = true;

                if (queue.Count > 0)
                {
                    var nextFilePath = queue[0];
                    nextFilePath.queueFilePath = null;
                    for (int i = 1; i < queue.Count; i++)
                    {
                        nextFilePath.Enqueue(queue[i]);
                    }

                    queue.Clear();
                    Manager.activeFilePathMap[nextFilePath] = nextFilePath;
                    nextFilePath.Action(nextFilePath);
                }
                else
                {
                    Manager.activeFilePathMap.Remove(this);
                }
            }

            /// <summary>
            /// In every branch Dispose runs before the caller's operation, so the next waiter's
            /// callback runs before the writer hears the outcome. A second call throws because
            /// handle is already set.
            /// </summary>
            public void WriteAndDispose(byte[] data, IAsynchronousOperation operation = null)
            {
                if (handle != null)
                {
                    throw new InvalidOperationException("File is already being written");
                }

                var writeOperation = default(DefaultAsynchronousOperation);
                writeOperation.completionAction += () =>
                {
                    Dispose();
                    operation?.OnComplete();
                };
                writeOperation.cancelAction += () =>
                {
                    Dispose();
                    operation?.OnCancel();
                };
                writeOperation.exceptionAction += exception =>
                {
                    Dispose();
                    operation?.OnException(exception);
                };
                writeOperation.failedAction += error =>
                {
                    Dispose();
                    operation?.OnFailed(error);
                };

                handle = Manager.fileManager.WriteFile(Path, data, writeOperation, true);
            }
        }

        private class GetPathHandle : IHandle
        {
            private readonly FilePath FilePath;

            public GetPathHandle(FilePath waitingFilePath)
            {
                FilePath = waitingFilePath;
            }

            /// <summary>
            /// Removes the request from the queue recorded by Enqueue, so its callback never runs;
            /// returns false when no queue is recorded.
            /// </summary>
            public bool Cancel()
            {
                return FilePath.RemoveFromQueue();
            }
        }
    }
}
