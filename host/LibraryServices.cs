/*
 * Supplies the pieces the library example runs against. An initialiser acquires seven services and
 * exposes them as properties, and an empty initialiser serves the scene that follows. There are
 * notification and JSON body types, a JSON serialiser for REST, and a command session with its
 * ping command and response. A sender turns session messages into REST requests, and a local HTTP
 * server answers them. A command travels from RestSessionSender.Request, which copies its
 * resource, method, headers and query parameters onto a client request and adds the whole message
 * as body, to LocalServer.Serve, which picks its answer by path on a background thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using DallaVo;
using DallaVo.AudioManagement;
using DallaVo.Cache;
using DallaVo.Hierarchy;
using DallaVo.Io;
using DallaVo.Json;
using DallaVo.Networking;
using DallaVo.NotificationManagement;
using DallaVo.Social;
using DallaVo.Timing;

namespace Host
{
    /// <summary>
    /// The scene initialiser of the library example: acquires the services the example calls.
    /// </summary>
    public class LibraryInitialiser : SceneInitialiser
    {
        public FileManager Files { get; private set; }
        public CacheManager Cache { get; private set; }
        public TimingManager Timing { get; private set; }
        public RestManager Rest { get; private set; }
        public AudioManager Audio { get; private set; }
        public PingSessionManager Sessions { get; private set; }
        public SocialManager Social { get; private set; }

        /// <summary>
        /// The properties have private setters and are assigned only here, after the base
        /// initialisation has run.
        /// </summary>
        protected override void OnInitialise()
        {
            base.OnInitialise();
            Files = AcquireManager<FileManager>();
            Cache = AcquireManager<CacheManager>();
            Timing = AcquireManager<TimingManager>();
            Rest = AcquireManager<RestManager>();
            Audio = AcquireManager<AudioManager>();
            Sessions = AcquireManager<PingSessionManager>();
            Social = AcquireManager<SocialManager>();
        }
    }

    /// <summary>The initialiser of the scene that follows: it keeps none of the example's services, which shut down.</summary>
    public class LibraryEndInitialiser : Initialiser
    {
    }

    /// <summary>A notification of the example.</summary>
    public class NoteNotification : BaseNotification
    {
        public string text;
    }

    /// <summary>A listener of the example.</summary>
    public class NoteListener : INotificationListener
    {
    }

    /// <summary>A JSON body sent and received over REST and written to a file.</summary>
    public class Greeting
    {
        /// <summary>
        /// The server's /greeting answer uses these same member names, Text and Count.
        /// </summary>
        public string Text { get; set; }
        public int Count { get; set; }
    }

    /// <summary>The example's JSON serialiser for RestManager, through the project's Json.NET helper.</summary>
    public class LibraryJsonSerialiser : RestManager.JsonSerialiserCommon
    {
        /// <summary>
        /// Both directions use JsonTypeHandling.Off. The example hands one instance both to the
        /// REST client as a response serialiser and to RestSessionSender for request bodies.
        /// </summary>
        public override string Serialise(object jsonObject) { return JsonDotNetHelper.SerialiseObject(jsonObject, false, JsonTypeHandling.Off, false); }
        public override T Deserialise<T>(string json) { return JsonDotNetHelper.DeserialiseObject<T>(json, false, JsonTypeHandling.Off); }
    }

    public class PingSessionManager : CommandSessionManager
    {
    }

    public class PingSession : CommandSessionManager.CommandSession, CommandSessionManager.IApplicationCommandSession, ISessionAccessor
    {
        /// <summary>
        /// Counts the commands this session has processed; PingCommand.Process increments it
        /// through its session field.
        /// </summary>
        public int processed;

        public void Close() { }
    }

    public class PingCommand : CommandSessionManager.CommandSession.RestCommand, ISessionMessage
    {
        public string Text { get; set; }
        /// <summary>
        /// "ping" becomes the request path, which the server's /ping branch matches. Headers and
        /// query parameters are new empty collections on each read, so Request copies nothing from
        /// them.
        /// </summary>
        public override string Resource { get { return "ping"; } }
        public override Dictionary<string, string> Headers { get { return new Dictionary<string, string>(); } }
        public override List<KeyValuePair<string, string>> QueryParameters { get { return new List<KeyValuePair<string, string>>(); } }
        public override RestManager.RequestMethod Method { get { return RestManager.RequestMethod.Post; } }
        /// <summary>
        /// The cast means a PingCommand processed in any session other than a PingSession throws
        /// InvalidCastException.
        /// </summary>
        public override void Process() { ((PingSession)session).processed++; }
    }

    public class PingResponse : ISessionMessageResponse
    {
        /// <summary>
        /// Matches the "Reply" key of the server's /ping answer.
        /// </summary>
        public string Reply { get; set; }
    }

    /// <summary>Sends session commands through a RestManager client.</summary>
    public class RestSessionSender : ISessionSender
    {
        readonly RestManager.IClient client;
        readonly IJsonSerialiser serialiser;

        public RestSessionSender(RestManager.IClient client, IJsonSerialiser serialiser) { this.client = client; this.serialiser = serialiser; }

        public void SendMessage(ISessionMessage message) { SendMessage(message, null); }

        public void SendMessage(ISessionMessage message, SessionResponseOperation operation)
        {
            // The one-argument overload passes a null operation, and ?. then skips the completion
            // callback.
            Request(message).Send(response => operation?.OnComplete(message, response), null);
        }

        public void SendMessageReceiveResponse<TResponse>(ISessionMessage message, SessionResponseOperation operation) where TResponse : ISessionMessageResponse, new()
        {
            // Unlike the plain overload, operation is used without a null check, so it must be
            // supplied.
            Request(message).Send<TResponse>(response => operation.OnResponse(message, response, response.Data), null);
        }

        RestManager.IRequest Request(ISessionMessage message)
        {
            // The message has to be a RestCommand, since the resource, method, headers and query
            // parameters all come from it; a different message type throws on this cast.
            var command = (CommandSessionManager.CommandSession.RestCommand)message;
            var request = client.CreateRequest(command.Resource, command.Method);
            // The serialiser is set before AddBody, so the body is written through it.
            request.JsonSerialiser = serialiser;
            foreach (var header in command.Headers) request.AddHeader(header.Key, header.Value);
            foreach (var parameter in command.QueryParameters) request.AddQueryParameter(parameter.Key, parameter.Value);
            request.AddBody(message);
            return request;
        }
    }

    /// <summary>
    /// The example's HTTP server on 127.0.0.1 and a free port: /greeting answers JSON, /echo sends the
    /// body back, /ping answers a session command, /slow answers after 5 s, /files/NAME serves bytes and counts the fetches.
    /// </summary>
    public class LocalServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Url;
        /// <summary>
        /// Incremented on the server thread with Interlocked and read by the example to see how
        /// many cache requests reached the server.
        /// </summary>
        public int fileFetches;

        public LocalServer()
        {
            // Port 0 lets the system choose a free port; the probe reads it back and stops, so
            // HttpListener can bind the same port under the prefix below.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread does not keep the process alive at exit and leaves the
            // constructor free to return.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            // Requests are handled one at a time, so a /slow answer holds up every request that
            // arrives behind it.
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once the listener is closed, and returning ends the thread.
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string path = context.Request.Url.AbsolutePath;
                string type = "application/json", answer;
                // For example, GET /greeting?name=library answers {"Text":"hello
                // library","Count":1}. /echo returns the body with the request's content type, and
                // /ping reports the body's length. /files/logo.txt counts a fetch and answers
                // "content of logo.txt" as plain text. Any other path gets 404 with an empty body.
                if (path == "/greeting") answer = "{\"Text\":\"hello " + context.Request.QueryString["name"] + "\",\"Count\":1}";
                else if (path == "/echo") { answer = body; type = context.Request.ContentType; }
                else if (path == "/slow") { Thread.Sleep(5000); answer = "{}"; }
                else if (path == "/ping") answer = "{\"Reply\":\"pong to " + body.Length + " bytes\"}";
                else if (path.StartsWith("/files/")) { Interlocked.Increment(ref fileFetches); answer = "content of " + path.Substring(7); type = "text/plain"; }
                else { context.Response.StatusCode = 404; answer = ""; }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                try
                {
                    context.Response.ContentType = type;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception) { return; } // the server was closed while a slow answer waited
            }
        }

        /// <summary>
        /// Closing stops IsListening and makes a waiting GetContext throw, so Serve leaves its
        /// loop.
        /// </summary>
        public void Dispose() { listener.Close(); }
    }
}
