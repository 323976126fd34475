/*
 * Builds REST clients and request queues as objects managed by this manager, and adapts RestSharp
 * to the program's own request, response and serialiser interfaces. A RestSharpClient wraps one
 * RestClient and records every request it creates until that request finishes or is cancelled, so
 * shutdown can abort whatever is still outstanding. Sending a request starts RestSharp's
 * ExecuteAsync, whose callback runs on a RestSharp thread. That callback either invokes the cancel
 * action on an aborted response, or wraps the response in an executable that it hands to the
 * ExecutionManager, which later runs the user's response action. RequestQueue layers strict
 * ordering on top: it sends only the head request and sends the next one when the head completes
 * or is cancelled. OnRegister must run before any send, because sends read the ExecutionManager it
 * acquires.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using DallaVo.Execution;
using DallaVo.Setup;
using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serializers;

namespace DallaVo.Networking
{
	public partial class RestManager : Manager
	{
		/// <summary>
		/// The attribute marks this string as a debug logging category, and its value is the full
		/// type name.
		/// </summary>
		[DebugLogging.Category]
		public static readonly string LogCategory = typeof(RestManager).FullName;

		/// <summary>
		/// Set in OnRegister. RestSharpClient requests read it through their client's Manager each
		/// time they send.
		/// </summary>
		private ExecutionManager executionManager;

		// Methods

		public RequestQueue CreateQueue()
		{
			var queue = new RequestQueue();

			// The queue is registered with this manager like any client; nothing is sent until
			// QueueRequest is called.
			RegisterManagedObject<RestManager, RequestQueue>(queue);
			return queue;
		}

		/// <summary>
		/// Only the RestSharp subsystem is built. When persistDeactivate is true, the new client is
		/// also passed to PersistManagedObject.
		/// </summary>
		public IClient CreateClient(string url, SubSystem subSystem = SubSystem.RestSharp, bool persistDeactivate = true)
		{
			IClient restClient = null;
			ManagedObject<RestManager> restObject = null;

			switch (subSystem)
			{
			case SubSystem.RestSharp:
				var restSharpClient = new RestSharpClient(url);

				RegisterManagedObject<RestManager, RestSharpClient>(restSharpClient);
				restClient = restSharpClient;
				// Kept as the managed-object type as well as IClient, because PersistManagedObject
				// needs the managed-object type, which IClient does not expose.
				restObject = restSharpClient;
				break;
			default:
				// With a single enum member, only a value cast from an out-of-range integer
				// reaches this branch.
				throw new NotImplementedException("Rest SubSystem " + subSystem + " is not implemented");
			}

			if (persistDeactivate)
			{
				PersistManagedObject(restObject);
			}

			return restClient;
		}

		// Manager methods

		protected override void OnRegister()
		{
			base.OnRegister();

			// Acquired here, at registration, so that every later Send can enqueue its response
			// for execution.
			this.executionManager = Initialiser.AcquireManager<ExecutionManager>();
		}

		public enum SubSystem
		{
			RestSharp
		}

		/// <summary>
		/// RestSharpClient.ConvertMethod upper-cases each name and parses it into RestSharp's
		/// Method, for example Patch becomes "PATCH". Every member therefore needs a RestSharp
		/// Method member of the same upper-case name, or the parse throws.
		/// </summary>
		public enum RequestMethod
		{
			Get,
			Post,
			Put,
			Delete,
			Head,
			Options,
			Patch,
			Merge
		}

		public interface IClient
		{
			IRequest CreateRequest(RequestMethod method);

			IRequest CreateRequest(string resource, RequestMethod method);

			void AddResponseSerialiser(ISerialiser serialiser);

			float Timeout { get; set; }

			float ReadWriteTimeout { get; set; }
		}

		/// <summary>
		/// Converted by a case-insensitive name parse, so XML maps to RestSharp's DataFormat.Xml.
		/// </summary>
		public enum RequestFormat
		{
			Json,
			XML
		}

		public interface IRequest : ITransportRequest
		{
			RequestFormat Format { set; }

			IJsonSerialiser JsonSerialiser { set; }

			IXmlSerialiser XmlSerialiser { set; }

			void AddBody(object body);

			void AddHeader(string name, string value);

			void AddQueryParameter(string name, string value);

			void AddUrlSegmentParameter(string name, string value);

			string Uri { get; }
			
			string Content { get; }

			Dictionary<string, object> Headers { get; }

			float Timeout { get; set; }

			float ReadWriteTimeout { get; set; }

			/// <summary>
			/// Returns a handle whose Cancel stops the request. The RestSharp implementation
			/// invokes cancelAction when the request is aborted, and invokes responseAction for any
			/// other outcome.
			/// </summary>
			IHandle Send(Action<IResponse> responseAction, Action cancelAction);

			IHandle Send<TData>(Action<IResponse<TData>> responseAction, Action cancelAction) where TData : new();
		}

		/// <summary>
		/// The RestSharp response wrapper reports Exception whenever RestSharp recorded an
		/// exception, and otherwise maps RestSharp's own status one-to-one.
		/// </summary>
		public enum ResponseStatus
		{
			Completed,
			Exception,
			Error,
			TimedOut
		}

		/// <summary>
		/// Carries RestSharp's ErrorMessage. ResponseCommon.Error builds a new one each time it is
		/// read.
		/// </summary>
		public class Error : IError
		{
			public readonly string Message;

			public Error(string errorMessage)
			{
				this.Message = errorMessage;
			}

			public void Log()
			{
			}
		}

		public interface IResponse : ITransportResponse
		{
			IRequest Request { get; }

			ResponseStatus Status { get; }

			Exception Exception { get; }

			Error Error { get; }

			byte[] RawBytes { get; }

			string Content { get; }

			string ContentType { get; }

			long ContentLength { get; }

			string ContentEncoding { get; }

			HttpStatusCode StatusCode { get; }

			Dictionary<string, object> Headers { get; }
		}

		public interface IResponse<TData> : IResponse, ITransportResponse where TData : new()
		{
			TData Data { get; }
		}

		public interface ISerialiser
		{
			string Serialise(object requestObject);

			TObject Deserialise<TObject>(string responseData);

			string RootElement { get; set; }

			string Namespace { get; set; }

			string DateFormat { get; set; }

			string RequestContentType { get; }

			/// <summary>
			/// AddResponseSerialiser registers the serialiser with RestSharp once for each content
			/// type in this list.
			/// </summary>
			List<string> ReponseContentTypeList { get; }
		}

		public abstract class JsonSerialiserCommon : IJsonSerialiser, ISerialiser
		{
			public abstract string Serialise(object jsonObject);

			public abstract TData Deserialise<TData>(string json);

			public string RootElement { get; set; }

			public string Namespace { get; set; }

			public string DateFormat { get; set; }

			public virtual string RequestContentType
			{
				get { return "application/json"; }
			}

			public virtual List<string> ReponseContentTypeList
			{
				// A new list is built on every read. The "*+json" entry is passed to RestSharp as
				// a handler key, like the other entries.
				get { return new List<string> { "application/json", "text/json", "text/x-json", "text/javascript", "*+json" }; }
			}
		}

		/// <summary>
		/// Sends its requests strictly one at a time, in the order they were queued. Only the head
		/// of the list is ever in flight.
		/// </summary>
		public class RequestQueue : ManagedObject<RestManager>
		{
			// Members

			private LinkedList<Request> queue = new LinkedList<Request>();

			// Methods

			public IHandle QueueRequest(IRequest request, Action<IResponse> responseAction, Action cancelAction)
			{
				return EnqueueRequest(new Request(request, responseAction, cancelAction));
			}

			public IHandle QueueRequest<TData>(IRequest request, Action<IResponse<TData>> responseAction, Action cancelAction)
				where TData : new()
			{
				return EnqueueRequest(new DataRequest<TData>(request, responseAction, cancelAction));
			}

			// Private methods

			// A cancelled send completes on a RestSharp thread, so the queue is only touched under its lock
			private IHandle EnqueueRequest(Request request)
			{
				lock (queue)
				{
					// The node is kept by the request so that Cancel can remove a waiting request
					// in constant time.
					var requestNode = queue.AddLast(request);

					// Must happen before the handle is returned, because Cancel uses both the
					// owner queue and the node.
					request.Initialise(this, requestNode);

					// If this node is at the front then we just started trying to send this request
					if (requestNode == queue.First)
					{
						// The new node is the head only when the queue was empty. Otherwise a send
						// is already in flight, and its completion sends the next one. For
						// example, if A is sending and B is added, B waits until A's completion
						// removes A and sends B.
						ProcessQueue();
					}
				}

				return request;
			}

			private void ProcessQueue()
			{
				// An empty queue ends the chain of sends.
				var requestNode = queue.First;

				if (requestNode != null)
				{
					// The delegate runs after either the response action or the cancel action, so
					// a cancelled head still advances the queue.
					requestNode.Value.Send(delegate ()
					{
						lock (queue)
						{
							// The completing request is always the head. Requests cancelled while
							// waiting are removed by Cancel, never here.
							queue.RemoveFirst();
							// This can re-enter the lock on the same thread. For example, an
							// already-aborted transport request invokes its cancel action
							// synchronously inside Send, so this runs within the ProcessQueue call
							// above it. Monitor locks are re-entrant, so this does not deadlock.
							ProcessQueue();
						}
					});
				}
			}

			// Sub classes

			// A Request includes a LinkedList queue node so that it can be cancelled at any time and removed from the queue
			// This handles two phases of the request, while it is in the queue and while its sending.
			// Once the queue node is removed and all actions are invoked or served this object does not reference the queue
			private class Request : IHandle
			{
				// Members
				// Need a reference to the owner queue so we can remove the node if this request is cancelled
				private RequestQueue queue;

				// Need a reference to the queue node so we can cancel it
				private LinkedListNode<Request> queueNode;

				private readonly Action<IResponse> ResponseAction;
				private readonly Action CancelAction;
				/// <summary>
				/// The transport request that is actually sent.
				/// </summary>
				protected readonly IRequest SendRequest;
				/// <summary>
				/// Null until Send is called. Cancel uses null to tell a request still waiting in
				/// the queue from one already sent.
				/// </summary>
				protected IHandle sendHandle;

				// Constructors
				public Request(IRequest queuedRequest, Action<IResponse> queuedAction, Action queuedCancelAction)
				{
					this.SendRequest = queuedRequest;
					this.ResponseAction = queuedAction;
					this.CancelAction = queuedCancelAction;
				}

				[System.Diagnostics.Conditional("ENABLE_VALIDATION")]
				private void ValidateInitialise(RequestQueue ownerQueue, LinkedListNode<Request> ownerNode)
				{
					if (queue != null)
					{
						throw new InvalidOperationException("Request has already been initialised");
					}

					if (ownerQueue == null)
					{
						throw new ArgumentNullException("ownerQueue");
					}

					if (ownerNode == null)
					{
						throw new ArgumentNullException("ownerNode");
					}
				}

				// Methods
				public void Initialise(RequestQueue ownerQueue, LinkedListNode<Request> ownerNode)
				{
					// Both fields are set under the queue's lock in EnqueueRequest.
					this.queue = ownerQueue;
					this.queueNode = ownerNode;
				}

				[System.Diagnostics.Conditional("ENABLE_VALIDATION")]
				protected void ValidateRequest()
				{
					if (queue == null)
					{
						throw new InvalidOperationException("Request has not been initialised");
					}
				}

				public virtual void Send(Action completedAction)
				{
					sendHandle = SendRequest.Send(delegate (IResponse response)
					{
						// Only the base class invokes this action. DataRequest passes null for it
						// and overrides Send, so this line never sees a null action from
						// DataRequest.
						ResponseAction.Invoke(response);

						completedAction.Invoke();
					}, delegate ()
					{
						OnCancel(completedAction);
					});
				}

				/// <summary>
				/// Used by both Send variants. The optional cancel action runs first, then
				/// completedAction, so the queue moves on after a cancelled send.
				/// </summary>
				protected void OnCancel(Action completedAction)
				{
					if (CancelAction != null)
					{
						CancelAction.Invoke();
					}

					completedAction.Invoke();
				}

				// IHandle Methods
				public bool Cancel()
				{
					// Locks the owning queue's list because completion delegates can change it
					// from a RestSharp thread.
					lock (queue.queue)
					{
						// The head is always sent under this same lock, so a request seen here
						// with no sendHandle is still waiting and is never the head. If queueNode
						// is also null, the request was already cancelled and the call falls
						// through to return false.
						if (sendHandle == null)
						{
							if (queueNode != null)
							{
								if (CancelAction != null)
								{
									CancelAction.Invoke();
								}

								// Removing a waiting node does not disturb the send in flight.
								queue.queue.Remove(queueNode);
								// Cleared so that a second Cancel returns false and does not run
								// the cancel action twice.
								queueNode = null;

								return true;
							}
						}
						else
						{
							// Once sent, cancellation is up to the transport handle. Any cancel
							// callback from it still reaches OnCancel and advances the queue.
							return sendHandle.Cancel();
						}
					}

					return false;
				}
			}

			/// <summary>
			/// Same flow as Request, but it keeps a typed response action and sends the typed
			/// transport request.
			/// </summary>
			private class DataRequest<TData> : Request where TData : new()
			{
				private readonly Action<IResponse<TData>> dataResponseAction;

				public DataRequest(IRequest queuedRequest, Action<IResponse<TData>> queuedAction, Action queuedCancelAction)
					: base(queuedRequest, null, queuedCancelAction)
				{
					this.dataResponseAction = queuedAction;
				}

				public override void Send(Action completedAction)
				{
					sendHandle = SendRequest.Send(delegate (IResponse<TData> response)
					{
						dataResponseAction.Invoke(response);

						completedAction.Invoke();
					}, delegate ()
					{
						OnCancel(completedAction);
					});
				}
			}
		}

		/// <summary>
		/// Adapts a single RestSharp RestClient. Each request it creates stays in requestList until
		/// its response action has run or its abort has been handled.
		/// </summary>
		private class RestSharpClient : ManagedObject<RestManager>, IClient
		{
			[DebugLogging.Category]
			public static readonly string LogCategory = typeof(RestSharpClient).FullName;

			// Members

			private RestClient restClient;
			/// <summary>
			/// Added to in CreateRequest and removed from in RequestComplete. Every access is
			/// locked because abort callbacks arrive on RestSharp threads.
			/// </summary>
			private List<Request> requestList = new List<Request>();

			// Constructors

			public RestSharpClient(string url)
			{
				// The URL becomes the client's base address. Request resources are resolved
				// against it.
				this.restClient = new RestClient(url);
			}

			// Methods

			private static DataFormat ConvertRequestFormat(RequestFormat format)
			{
				string stringFormat = format.ToString();

				// The parse ignores case, so Json maps to Json and XML maps to Xml.
				return (DataFormat) System.Enum.Parse(typeof (DataFormat), stringFormat, true );
			}

			private static Method ConvertMethod(RequestMethod method)
			{
				string upperCaseStringMethod = method.ToString().ToUpper();
				// Enum.Parse is case-sensitive here, which is why the name is upper-cased first.
				// It throws if no Method member matches.
				return (Method) System.Enum.Parse(typeof (Method), upperCaseStringMethod );
			}

			public IRequest CreateRequest(RequestMethod method)
			{
				// The request is tracked from creation, not from sending. A request that is
				// created but never sent stays listed until shutdown cancels it.
				var newRequest = new Request(this, ConvertMethod(method));

				lock (this.requestList)
				{
					this.requestList.Add(newRequest);
				}

				return newRequest;
			}

			public IRequest CreateRequest(string resource, RequestMethod method)
			{
				var newRequest = new Request(this, resource, ConvertMethod(method));

				lock (this.requestList)
				{
					this.requestList.Add(newRequest);
				}

				return newRequest;
			}

			public void AddResponseSerialiser(ISerialiser serialiser)
			{
				// A single adapter is shared by every content type registered below.
				var restSharpSerialiser = new RestSharpSerialiser(serialiser);

				foreach ( var contentType in serialiser.ReponseContentTypeList )
				{
					// RestSharp picks a deserialiser by the response's content type, so each
					// listed type routes to this serialiser.
					this.restClient.AddHandler(contentType, restSharpSerialiser);
				}
			}

			private static int SecondsToMilliseconds(float seconds)
			{
				// The cast truncates toward zero. For example, 1.5 s becomes 1500 ms, and 0.0004 s
				// becomes 0.4, which truncates to 0 ms.
				return (int) ( seconds * 1000.0f );
			}

			private static float MillisecondsToSeconds(int milliseconds)
			{
				// Uses float division, so 2500 ms becomes 2.5 s and not 2.
				return milliseconds/1000.0f;
			}
			
			public float Timeout
			{
				get
				{
					return MillisecondsToSeconds(restClient.Timeout);
				}
				set
				{
					// Stored in milliseconds on RestSharp's client, so a value read back loses any
					// fraction below a millisecond.
					restClient.Timeout = SecondsToMilliseconds(value);
				}
			}

			public float ReadWriteTimeout
			{
				get
				{
					return MillisecondsToSeconds(restClient.ReadWriteTimeout);
				}
				set
				{
					restClient.ReadWriteTimeout = SecondsToMilliseconds(value);
				}
			}

			// Abort callbacks come on a RestSharp thread, so the list is only touched under its lock
			private void RequestComplete(Request request)
			{
				lock (this.requestList)
				{
					// List.Remove does nothing if the request was already removed. This covers the
					// double removal that happens during CancelAllRequests.
					this.requestList.Remove(request);
				}
			}

			// Not part of IClient as that is exposed to clients
			private void CancelAllRequests()
			{
				// The first pass only flags requests that were never sent, because Abort ignores
				// running ones. The second pass cancels each listed request. A running request
				// aborts its RestSharp handle. A flagged, unsent request calls Complete, which
				// re-enters this lock and removes itself, and the Remove that follows then does
				// nothing. Each iteration removes index 0, so the loop ends.
				lock (this.requestList)
				{
					foreach ( var request in this.requestList )
					{
						request.Abort();
					}

					while ( this.requestList.Count > 0 )
					{
						var request = this.requestList[0];
						request.Cancel();
						this.requestList.Remove(request);
					}
				}
			}

			// ManagedObject Methods
			public override void OnShutdown()
			{
				// Outstanding requests are cancelled before the base shutdown runs.
				CancelAllRequests();

				base.OnShutdown();
			}

			// Sub-Classes

			public class ResponseCommon<TRestResponse>
				where TRestResponse : IRestResponse
			{
				protected TRestResponse response;
				protected IRequest request;

				/// <summary>
				/// Built on the first read of Headers and reused after that.
				/// </summary>
				private Dictionary<string, object> headerObjectsByFieldName;

				// Constructors
				public ResponseCommon(TRestResponse restResponse, IRequest invokingRequest)
				{
					this.response = restResponse;
					this.request = invokingRequest;
				}

				public IRequest Request { get { return this.request; } }

				public ResponseStatus Status
				{
					// ErrorException is checked first, so a response that carries an exception
					// reports Exception even when RestSharp's status says Completed. Aborted
					// responses never reach a Response, because Send routes them to the cancel
					// action. Any other unmapped status throws.
					get
					{
						// Check for Success/Exceptions first
						if ( this.response.ErrorException != null )
						{
							return ResponseStatus.Exception;
						}

						switch( response.ResponseStatus )
						{
							case RestSharp.ResponseStatus.Error:
							{
								return ResponseStatus.Error;
							}
							case RestSharp.ResponseStatus.TimedOut:
							{
								return ResponseStatus.TimedOut;
							}
							case RestSharp.ResponseStatus.Completed:
							{
								return ResponseStatus.Completed;
							}
							default:
							{
								throw new InvalidOperationException("Unexpected response status: " + response.ResponseStatus + " from RestSharp");
							}
						}
					}
				}

				public Exception Exception
				{
					get
					{
						if (this.response.ErrorException == null)
						{
							// Callers are expected to check Status for Exception before reading
							// this.
							throw new InvalidOperationException("Execption has not been set. Check Status for 'Exception' before calling");
						}

						return this.response.ErrorException;
					}
				}

				public Error Error
				{
					get
					{
						// Reads RestSharp's status directly. If an exception and an Error status
						// are both present, Status reports Exception, yet this getter still
						// returns an Error.
						if (this.response.ResponseStatus != RestSharp.ResponseStatus.Error)
						{
							throw new InvalidOperationException("Error has not been set. Check Status for 'Error' before calling");
						}

						return new Error(this.response.ErrorMessage);
					}
				}

				protected void CheckCompleted()
				{
					// Guards every content accessor. For example, a TimedOut response throws here.
					// A Completed response that also carries an exception passes, even though
					// Status reports Exception.
					if (this.response.ResponseStatus != RestSharp.ResponseStatus.Completed)
					{
						throw new InvalidOperationException("The request did not complete. Check Status for 'Completed' before calling");
					}
				}

				public byte[] RawBytes
				{
					get
					{
						CheckCompleted();
						return response.RawBytes;
					}
				}

				public string Content
				{
					get
					{
						CheckCompleted();
						return response.Content;
					}
				}

				public string ContentType
				{
					get
					{
						CheckCompleted();
						return response.ContentType;
					}
				}

				public long ContentLength
				{
					get
					{
						CheckCompleted();
						return response.ContentLength;
					}
				}

				public string ContentEncoding
				{
					get
					{
						CheckCompleted();
						return response.ContentEncoding;
					}
				}

				public HttpStatusCode StatusCode
				{
					get
					{
						CheckCompleted();
						return response.StatusCode;
					}
				}

				/// <summary>
				/// Casts the enum to its number, so NotFound gives 404. It throws through
				/// StatusCode when the request did not complete.
				/// </summary>
				public int StatusCodeValue
				{
					// Internal Unity Code might not have System.Convert.ToInt32
					get { return (int)this.StatusCode; }
				}

				public string ErrorCode
				{
					get
					{
						object errorCode;

						// Reads the "EC" header. It returns null when the header is missing or its
						// value is not a string, and it throws through Headers when the request
						// did not complete.
						if ( this.Headers.TryGetValue("EC", out errorCode) )
						{
							return errorCode as string;
						}

						return null;
					}
				}

				public Dictionary<string, object> Headers
				{
					get
					{
						if ( this.headerObjectsByFieldName == null )
						{
							CheckCompleted();

							this.headerObjectsByFieldName = new Dictionary<string, object>();

							foreach ( var restSharpHeader in response.Headers )
							{
								// Response headers are expected to be plain HTTP headers only. Any
								// other parameter type aborts building the dictionary.
								if ( restSharpHeader.Type != ParameterType.HttpHeader )
								{
									throw new InvalidOperationException("Unexpected header type " + restSharpHeader.Type + " found for " + restSharpHeader.Name );
								}

								// Dictionary.Add throws on a repeated header name. For example,
								// two headers with the same name make the first read of Headers
								// throw.
								this.headerObjectsByFieldName.Add(restSharpHeader.Name, restSharpHeader.Value);
							}
						}

						return this.headerObjectsByFieldName;
					}
				}
			}

			/// <summary>
			/// Queued on the ExecutionManager as an IExecutable. Execute passes this response to
			/// the wrapped completion delegate.
			/// </summary>
			public class Response : ResponseCommon<IRestResponse>, IResponse, ITransportResponse, IExecutable
			{
				private Action<IResponse> completionAction;

				public Response(Action<IResponse> action, IRestResponse restRepsonse, IRequest request)
					: base(restRepsonse, request)
				{
					// Send always passes its own wrapper delegate here, so a null user response
					// action is still accepted there.
					if (action == null)
					{
						throw new InvalidOperationException("Responses with no action are not supported");
					}

					this.completionAction = action;
				}

				// IExecutable Methods
				public void Execute()
				{
					// This happens on the main thread
					completionAction.Invoke(this);
				}
			}

			/// <summary>
			/// The typed counterpart of Response. It adds the Data getter for the deserialised
			/// body.
			/// </summary>
			public class Response<TData> : ResponseCommon<IRestResponse<TData>>, IResponse<TData>, IResponse, ITransportResponse, IExecutable
				where TData : new()
			{
				private Action<IResponse<TData>> completionAction;

				public Response(Action<IResponse<TData>> action, IRestResponse<TData> restRepsonse, IRequest request)
					:  base(restRepsonse, request)
				{
					if ( action == null )
					{
						throw new InvalidOperationException("Responses with no action are not supported");
					}

					this.completionAction = action;
				}

				// IExecutable Methods
				public void Execute()
				{
					// This happens on the main thread
					completionAction.Invoke(this);
				}

				// IResponse Methods
				public TData Data
				{
					get
					{
						// Data is only available for completed responses.
						this.CheckCompleted();

						return this.response.Data;
					}
				}
			}

			// This provides an adapter for the user serialiser to the RestSharp serialiser interface
			private struct RestSharpSerialiser : ISerializer, RestSharp.Serialization.Xml.IXmlSerializer, IDeserializer
			{
				// Members

				private ISerialiser restSerialiser;

				// Constructors

				public RestSharpSerialiser(ISerialiser serialiser)
				{
					// Although this is a struct, it holds a reference to the user serialiser, so
					// every copy forwards its property changes to the same serialiser object.
					this.restSerialiser = serialiser;
				}

				// Methods

				public string Serialize(object requestObject)
				{
					return this.restSerialiser.Serialise(requestObject);
				}

				public TObject Deserialize<TObject>(IRestResponse response)
				{
					// Only the body text reaches the user serialiser. Headers and status are not
					// passed on.
					return this.restSerialiser.Deserialise<TObject>(response.Content);
				}

				// Properties

				public string RootElement
				{
					get { return this.restSerialiser.RootElement; }
					set { this.restSerialiser.RootElement = value; }
				}

				public string Namespace
				{
					get { return this.restSerialiser.Namespace; }
					set { this.restSerialiser.Namespace = value; }
				}

				public string DateFormat
				{
					get { return this.restSerialiser.DateFormat; }
					set { this.restSerialiser.DateFormat = value; }
				}

				public string ContentType
				{
					get { return this.restSerialiser.RequestContentType; }
					// RestSharp reads the content type from the user serialiser. This adapter does
					// not allow it to be set.
					set { throw new InvalidOperationException("Unexpected call to ContentType.set from RestSharp"); }
				}


			}

			/// <summary>
			/// Wraps a single RestRequest. handle is set once ExecuteAsync starts. aborted is set
			/// by Abort on a request that was never started, and makes a later Send cancel
			/// immediately.
			/// </summary>
			private class Request : IRequest, ITransportRequest, IHandle
			{
				private RestRequest request;
				private RestSharpClient client;
				private RestRequestAsyncHandle handle;
				private bool aborted;

				// Constructors                
				public Request(RestSharpClient ownerClient, Method method)
				{
					this.client = ownerClient;

					this.request = new RestRequest(method);

					// Json is the default body format until Format is set.
					this.request.RequestFormat = DataFormat.Json;
				}

				public Request(RestSharpClient ownerClient, string resource, Method method)
				{
					this.client = ownerClient;

					this.request = new RestRequest(resource, method);

					this.request.RequestFormat = DataFormat.Json;
				}

				// Methods

				public RequestFormat Format
				{
					set
					{
						this.request.RequestFormat = ConvertRequestFormat(value);
					}
				}

				public IJsonSerialiser JsonSerialiser
				{
					set
					{
						this.request.JsonSerializer = new RestSharpSerialiser(value);
					}
				}

				public IXmlSerialiser XmlSerialiser
				{
					set
					{
						this.request.XmlSerializer = new RestSharpSerialiser(value);
					}
				}

				public void AddBody(object body)
				{
					this.request.AddBody(body);
				}

				public void AddHeader(string name, string value)
				{
					this.request.AddHeader(name, value);
				}

				public void AddQueryParameter(string name, string value)
				{
					this.request.AddQueryParameter(name, value);
				}

				public void AddUrlSegmentParameter(string name, string value)
				{
					// Fills a "{name}" placeholder in the resource. For example, resource
					// "items/{id}" with ("id", "7") gives "items/7".
					this.request.AddParameter(name, value, ParameterType.UrlSegment);
				}

				public string Uri
				{
					get
					{
						// Built by the owning client, so the result includes its base URL, the
						// resource, the URL segments and the query parameters.
						return this.client.restClient.BuildUri(this.request).ToString();
					}
				}

				public string Content
				{
					get
					{
						// Lists each parameter's text, joined by spaces. This is a readable
						// summary, not the encoded request body.
						return string.Join(" ", this.request.Parameters.ConvertAll( item => item.ToString() ).ToArray());
					}
				}

				public Dictionary<string, object> Headers
				{
					get
					{
						// Iterates over a copy of the parameter list.
						var restSharpParameters = new List<Parameter>(this.request.Parameters);
						var headers = new Dictionary<string, object>();

						foreach (var parameter in restSharpParameters)
						{
							if (parameter.Type == ParameterType.HttpHeader)
							{
								// Dictionary.Add throws if the same header name was added twice.
								headers.Add(parameter.Name, parameter.Value);
							}
						}

						return headers;
					}
				}

				public float Timeout
				{
					get
					{
						// These apply to this request only; the client-wide values are set on
						// RestSharpClient.
						return MillisecondsToSeconds(this.request.Timeout);
					}
					set
					{
						this.request.Timeout = SecondsToMilliseconds(value);
					}
				}

				public float ReadWriteTimeout
				{
					get
					{
						return MillisecondsToSeconds(this.request.ReadWriteTimeout);
					}
					set
					{
						this.request.ReadWriteTimeout = SecondsToMilliseconds(value);
					}
				}

				// Methods

				// IHandle Methods
				public bool Cancel()
				{
					// A running request is aborted and true is returned. Removal from the client's
					// list is left to the ExecuteAsync callback.
					if (this.handle != null)
					{
						this.handle.Abort();

						// Note: we should have set the callback to delete this object
						//	unless the user is doing something like passing it to ignore
						return true;
					}
					else if (this.aborted)
					{
						// Already aborted and no request to abort
						this.Complete();

						return true;
					}

					// A request that was neither sent nor flagged has nothing to cancel.
					return false;
				}

				public void Abort()
				{
					// Only requests that were never sent are flagged; running ones are stopped
					// through Cancel.
					if (this.handle == null)
					{
						// If we have somehow aborted a running request ok
						//	otherwise mark for aborting
						this.aborted = true;
					}
				}

				// Internal Methods

				private void Complete()
				{
					// Drops the request from the client's list, so shutdown no longer sees it.
					this.client.RequestComplete(this);

					// Clear handle as its reference to 'request' is no longer needed
					this.handle = null;
				}

				private static string CreateRequestContentString(RestRequest request)
				{
					var contentStringBuilder = new StringBuilder();

					foreach ( var parameter in request.Parameters )
					{
						switch (parameter.Type)
						{
						case ParameterType.HttpHeader:
						case ParameterType.RequestBody:
						{
							contentStringBuilder.Append(parameter.Name);
							contentStringBuilder.Append(" : ");
							contentStringBuilder.AppendLine(parameter.Value.ToString());
							break;
						}
						}
					}

					return contentStringBuilder.ToString();
				}

				public IHandle Send<TData>(Action<IResponse<TData>> responseAction, Action cancelAction) where TData : new()
				{
					// A request that was flagged before sending never goes to the network.
					// cancelAction runs synchronously on the caller's thread, and handle stays
					// null.
					if (this.aborted)
					{
						cancelAction.Invoke();
					}
					else
					{
						// Read at send time through the client's owning manager, which set it in
						// OnRegister.
						var executionManager = this.client.Manager.executionManager;
						this.handle = this.client.restClient.ExecuteAsync(this.request,
							delegate (IRestResponse<TData> restResponse)
							{
								// This happens on a RestThread
								if (restResponse.ResponseStatus == RestSharp.ResponseStatus.Aborted)
								{
									// The finally block removes the request from the list even if
									// cancelAction throws.
									try
									{
										cancelAction.Invoke();
									}
									finally
									{
										// Remove this request from the list
										Complete();
									}
								}
								else
								{
									// Every outcome other than Aborted is wrapped, including
									// Error, TimedOut and exceptions. responseAction runs later,
									// when the ExecutionManager executes the wrapper, not on the
									// RestSharp thread.
									var response = new Response<TData>(
										delegate (IResponse<TData> executedResponse)
										{
											try
											{
												// A null responseAction is allowed. In that case
												// only the completion bookkeeping runs.
												if (responseAction != null)
												{
													responseAction.Invoke(executedResponse);
												}
											}
											finally
											{
												Complete();
											}
										}
										, restResponse, this);

									executionManager.EnqueueExecution(response);
								}
							});
					}

					// The request returns itself as the handle, so the caller's Cancel reaches
					// this object's Cancel.
					return this;
				}

				/// <summary>
				/// Same flow as the typed overload, except that cleanup calls the client's
				/// RequestComplete directly.
				/// </summary>
				public IHandle Send(Action<IResponse> responseAction, Action cancelAction)
				{
					if (this.aborted)
					{
						cancelAction.Invoke();
					}
					else
					{
						var executionManager = this.client.Manager.executionManager;
						this.handle = this.client.restClient.ExecuteAsync(this.request,
							delegate (IRestResponse restResponse)
							{
								// This happens on a RestThread
								if (restResponse.ResponseStatus == RestSharp.ResponseStatus.Aborted)
								{
									try
									{
										cancelAction.Invoke();
									}
									finally
									{
										// Remove this request from the list
										this.client.RequestComplete(this);
									}
								}
								else
								{
									var response = new Response(
										delegate (IResponse executedResponse)
										{
											try
											{
												if (responseAction != null)
												{
													responseAction.Invoke(executedResponse);
												}
											}
											finally
											{
												this.client.RequestComplete(this);
											}
										}
										, restResponse, this);

									executionManager.EnqueueExecution(response);
								}
							}
						);
					}
					return this;
				}

			}
		}
	}
}
