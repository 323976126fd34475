/*
 * Runs file reads and writes, raw bytes or JSON, on thread-pool threads and hands each result back
 * through an IAsynchronousOperation callback. Every request creates a managed Operation that the
 * caller receives as an IHandle. The worker thread records the outcome in the operation's state
 * and enqueues it on the ExecutionManager, which later calls Execute to fire the callback and
 * release the operation. Cancel and shutdown share the operation's lock with the worker, so a
 * cancelled write discards its temporary file and reports only OnCancel. The ExecutionManager is
 * acquired in OnRegister, so this manager must be registered before any request.
 */
using System;
using System.IO.IsolatedStorage;
using System.Threading;
using DallaVo.Error;
using DallaVo.Execution;
using DallaVo.Io.Path;
using DallaVo.Json;


namespace DallaVo.Io
{
	public class FileManager : Manager
	{
		/// <summary>
		/// Active is the default value a new operation starts in. A worker moves it to Complete,
		/// Failed or Exception, and Execute moves it to Done. Cancelled and Released are final: the
		/// State setter ignores any change once either is reached.
		/// </summary>
		private enum OperationState
		{
			Active,
			Complete,
			Failed,
			Exception,
			Done,
			Cancelled,
			Released
		}

		#region Operations

		/// <summary>
		/// Operation without a result payload, used by the write requests. The object itself is the
		/// lock shared by the worker thread, Cancel and OnShutdown.
		/// </summary>
		private class Operation : ManagedObject<FileManager>, IHandle, IExecutable
		{
			public IAsynchronousOperation asynchronousOperation;

			private IError error;
			private Exception exception;

			private volatile OperationState currentState;
			public OperationState State
			{
				get { return currentState; }
				// Assigns under the lock so that a worker's result cannot overwrite a cancellation
				// made at the same moment. Execute and Cancel assign currentState directly
				// instead.
				private set
				{
					lock( this )
					{
						if( currentState != OperationState.Cancelled && currentState != OperationState.Released )
						{
							this.currentState = value;
						}
					}
				}
			}

			public void HandleCompletion()
			{
				State = OperationState.Complete;
			}

			public void HandleException( Exception exception )
			{
				this.exception = exception;
				this.State = OperationState.Exception;
			}

			public void HandleError( IError error )
			{
				this.error = error;
				this.State = OperationState.Failed;
			}

			/// <summary>
			/// Called by the ExecutionManager after a worker enqueued this operation. The state
			/// becomes Done before the callback runs, so a Cancel made from inside the callback
			/// returns false. The operation is released after the callback returns.
			/// </summary>
			public void Execute()
			{
				var operationState = this.currentState;
				var fallbackOperationState = this.currentState;
				this.currentState = OperationState.Done;

				switch( fallbackOperationState )
				{
					case OperationState.Complete:
						asynchronousOperation.OnComplete();
						break;
					case OperationState.Failed:
						asynchronousOperation.OnFailed( error );
						break;
					case OperationState.Exception:
						asynchronousOperation.OnException( exception );
						break;
					default:
						// This is unexpected!
						throw new InvalidOperationException( "Operation is in an unexpected state: " + fallbackOperationState );
				}

				Manager.ReleaseManagedObject( this );
			}

			/// <summary>
			/// Succeeds only while the state is not Done, Cancelled or Released, so it can still
			/// stop an operation whose result is queued but not yet delivered. OnCancel runs and
			/// CancelExecution asks the ExecutionManager to drop the queued entry. Returns whether
			/// this call did the cancelling.
			/// </summary>
			public bool Cancel()
			{
				var cancelled = false;

				lock( this )
				{
					if( currentState != OperationState.Done && currentState != OperationState.Cancelled && currentState != OperationState.Released )
					{
						this.currentState = OperationState.Cancelled;
						this.asynchronousOperation.OnCancel();
						
						Manager.CancelExecution( this );
						
						cancelled = true;
					}
				}

				return cancelled;
			}

			/// <summary>
			/// Cancels first if still pending, so the caller hears OnCancel, then marks the
			/// operation Released so that no later worker result or Cancel takes effect.
			/// </summary>
			public override void OnShutdown()
			{
				lock( this )
				{
					Cancel();

					this.currentState = OperationState.Released;
				}

				base.OnShutdown();
			}
		}

		/// <summary>
		/// Same state handling as Operation, but it carries the result value passed to OnComplete;
		/// used by the read requests.
		/// </summary>
		private class Operation< TData > : ManagedObject< FileManager >, IHandle, IExecutable
		{
			public IAsynchronousOperation< TData > asynchronousOperation;
			public TData data;

			private IError error;
			private Exception exception;

			private volatile OperationState currentState;
			public OperationState State
			{
				get { return currentState; }
				private set
				{
					lock( this )
					{
						if( currentState != OperationState.Cancelled && currentState != OperationState.Released )
						{
							this.currentState = value;
						}
					}
				}
			}

			/// <summary>
			/// The value is stored before the state changes, so Execute, which switches on the
			/// state, finds the data already set.
			/// </summary>
			public void HandleCompletion( TData data )
			{
				this.data = data;
				State = OperationState.Complete;
			}

			public void HandleException( Exception exception )
			{
				this.exception = exception;
				this.State = OperationState.Exception;
			}

			public void HandleError( IError error )
			{
				this.error = error;
				this.State = OperationState.Failed;
			}

			public void Execute()
			{
				var operationState = this.currentState;
				var fallbackOperationState = this.currentState;
				this.currentState = OperationState.Done;

				switch( fallbackOperationState )
				{
					case OperationState.Complete:
						asynchronousOperation?.OnComplete( data );
						break;
					case OperationState.Failed:
						asynchronousOperation?.OnFailed( error );
						break;
					case OperationState.Exception:
						asynchronousOperation?.OnException( exception );
						break;
					default:
						// This is unexpected!
						throw new InvalidOperationException( "Operation is in an unexpected state: " + fallbackOperationState );
				}

				Manager.ReleaseManagedObject( this );
			}

			public bool Cancel()
			{
				var cancelled = false;

				lock( this )
				{
					if( currentState != OperationState.Done && currentState != OperationState.Cancelled && currentState != OperationState.Released )
					{
						this.currentState = OperationState.Cancelled;
						this.asynchronousOperation?.OnCancel();

						Manager.CancelExecution( this );
						
						cancelled = true;
					}
				}

				return cancelled;
			}

			public override void OnShutdown()
			{
				lock( this )
				{
					Cancel();

					this.currentState = OperationState.Released;
				}

				base.OnShutdown();
			}
		}

		#endregion

		#region Unmanaged Methods

		private ExecutionManager executionManger;

		protected override void OnRegister()
		{
			base.OnRegister();

			executionManger = Initialiser.AcquireManager<ExecutionManager>();
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
		}

		protected override void OnShutdown()
		{
			base.OnShutdown();
		}

		#endregion

		#region Timed Events

		/// <summary>
		/// Writes the bytes to a temporary sibling of path, then swaps it in with Replace, or with
		/// Move when path does not exist yet, so the target is only ever replaced by a fully
		/// written file. persistDeactivate decides only whether PersistManagedObject is called.
		/// </summary>
		public IHandle WriteFile( SystemPath path, byte[] data, IAsynchronousOperation asynchronousOperation, bool persistDeactivate = true )
		{
			var operation = CreateManagedObject< FileManager, Operation >();

			// Should this manager persist through deactivation?
			if( persistDeactivate )
			{
				PersistManagedObject( operation );
			}

			operation.asynchronousOperation = asynchronousOperation;

			ThreadPool.QueueUserWorkItem( stateInfo =>
			{
				try
				{
					var temporaryFilePath = path.CreateTemporary();
					Directory.CreateDirectory( path.GetDirectory() );
					File.WriteAllBytes( temporaryFilePath, data );

					// The cancel check and HandleCompletion share the operation's lock. A Cancel
					// either lands first, in which case the temporary file is deleted and nothing
					// is enqueued, or lands after, where its final Cancelled state still wins.
					lock( operation )
					{
						if( operation.State == OperationState.Cancelled || operation.State == OperationState.Released )
						{
							File.Delete( temporaryFilePath );
							return;
						}

						// Completion is recorded before the rename, so if Replace or Move then
						// throws, the catch overwrites it with Exception.
						operation.HandleCompletion();
					}

					if( File.Exists( path ) )
					{
						File.Replace( temporaryFilePath, path, null );
					}
					else
					{
						File.Move( temporaryFilePath, path );
					}
				}
				catch( Exception exception )
				{
					operation.HandleException( exception );
				}
				finally
				{
					// Also runs after the early return; a cancelled or released operation is never
					// enqueued because Cancel has already reported OnCancel.
					lock( operation )
					{
						if( operation.State != OperationState.Cancelled && operation.State != OperationState.Released )
						{
							executionManger.EnqueueExecution( operation );
						}
					}
				}
			} );

			return operation;
		}
		
		/// <summary>
		/// Reads the whole file into memory. A missing file and isolated-storage failures arrive as
		/// OnFailed with an ExceptionError. Any other exception, including a missing folder,
		/// arrives as OnException.
		/// </summary>
		public IHandle ReadFile( SystemPath path, IAsynchronousOperation< byte[] > asynchronousOperation = null, bool persistDeactivate = true )
		{
			var operation = CreateManagedObject< FileManager, Operation< byte[] > >();

			// Should this manager persist through deactivation?
			if( persistDeactivate )
			{
				PersistManagedObject( operation );
			}

			operation.asynchronousOperation = asynchronousOperation;

			ThreadPool.QueueUserWorkItem( stateInfo =>
			{
				try
				{
					var data = File.ReadAllBytes( path );

					lock( operation )
					{
						if( operation.State == OperationState.Cancelled || operation.State == OperationState.Released )
						{
							return;
						}

						operation.HandleCompletion( data );
					}
				}
				catch( System.IO.FileNotFoundException exception )
				{
					operation.HandleError( new ExceptionError( exception ) );
				}
				catch( IsolatedStorageException exception )
				{
					operation.HandleError( new ExceptionError( exception ) );
				}
				catch( Exception exception )
				{
					operation.HandleException( exception );
				}
				finally
				{
					lock( operation )
					{
						if( operation.State != OperationState.Cancelled && operation.State != OperationState.Released )
						{
							executionManger.EnqueueExecution( operation );
						}
					}
				}
			} );

			return operation;
		}

		/// <summary>
		/// Called by Operation.Cancel while it holds the operation's lock, to drop an entry the
		/// worker may already have enqueued.
		/// </summary>
		private void CancelExecution( Operation operation )
		{
			executionManger.RemoveExecution( operation );
		}

		private void CancelExecution< TData >( Operation< TData > operation )
		{
			executionManger.RemoveExecution( operation );
		}

		#endregion

		#region Json

		/// <summary>
		/// Same temporary-file write as WriteFile, applied to the JSON text of jsonObject; the
		/// operation is always persisted through deactivation.
		/// </summary>
		public IHandle WriteJsonFile< TData >( SystemPath path, TData jsonObject, DefaultAsynchronousOperation asynchronousOperation = default )
		{
			var operation = CreateManagedObject< FileManager, Operation >();

			// Should this manager persist through deactivation?
			PersistManagedObject( operation );

			operation.asynchronousOperation = asynchronousOperation;

			ThreadPool.QueueUserWorkItem( stateInfo =>
			{
				try
				{
					var jsonString = JsonDotNetHelper.SerialiseObject( jsonObject, false, JsonTypeHandling.Auto, false );

					// Skips the file work when the handle was cancelled during serialisation; no
					// temporary file exists yet, so nothing needs deleting.
					if( operation.State == OperationState.Cancelled || operation.State == OperationState.Released )
					{
						return;
					}

					var temporaryFilePath = path.CreateTemporary();
					Directory.CreateDirectory( path.GetDirectory() );
					File.WriteAllText( temporaryFilePath, jsonString );

					lock( operation )
					{
						if( operation.State == OperationState.Cancelled || operation.State == OperationState.Released )
						{
							File.Delete( temporaryFilePath );
							return;
						}

						operation.HandleCompletion();
					}

					if( File.Exists( path ) )
					{
						File.Replace( temporaryFilePath, path, null );
					}
					else
					{
						File.Move( temporaryFilePath, path );
					}
				}
				catch( Exception exception )
				{
					operation.HandleException( exception );
				}
				finally
				{
					if( operation.State != OperationState.Cancelled && operation.State != OperationState.Released )
					{
						executionManger.EnqueueExecution( operation );
					}
				}
			} );

			return operation;
		}

		/// <summary>
		/// Reads the file as text and deserialises it into TData. Error reporting matches ReadFile,
		/// and exceptions thrown by deserialisation arrive as OnException.
		/// </summary>
		public IHandle ReadJsonFile< TData >( SystemPath path, DefaultAsynchronousOperation< TData > asynchronousOperation = default )
		{
			var operation = CreateManagedObject< FileManager, Operation< TData > >();

			// Should this manager persist through deactivation?
			PersistManagedObject( operation );

			operation.asynchronousOperation = asynchronousOperation;

			ThreadPool.QueueUserWorkItem( stateInfo =>
			{
				try
				{
					var jsonString = File.ReadAllText( path );

					// Checked before deserialising to avoid that work for a cancelled handle. The
					// check is repeated under the lock because Cancel may arrive during
					// deserialisation.
					if( operation.State == OperationState.Cancelled || operation.State == OperationState.Released )
					{
						return;
					}

					var result = JsonDotNetHelper.DeserialiseObject< TData >( jsonString, false, JsonTypeHandling.Auto );

					lock( operation )
					{
						if( operation.State == OperationState.Cancelled || operation.State == OperationState.Released )
						{
							return;
						}

						operation.HandleCompletion( result );
					}
				}
				catch(System.IO.FileNotFoundException exception)
				{
					operation.HandleError( new ExceptionError( exception ) );
				}
				catch( IsolatedStorageException exception )
				{
					operation.HandleError( new ExceptionError( exception ) );
				}
				catch( Exception exception )
				{
					operation.HandleException( exception );
				}
				finally
				{
					if( operation.State != OperationState.Cancelled && operation.State != OperationState.Released )
					{
						executionManger.EnqueueExecution( operation );
					}
				}
			} );

			return operation;
		}

		#endregion
	}
}
