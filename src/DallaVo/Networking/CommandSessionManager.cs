/*
 * Keeps one command session per concrete session type, creating it on first acquisition, giving it
 * an ISessionSender, and storing it in a type-keyed map until it is unregistered. Both
 * AcquireSession overloads look the type up first and return the stored instance, so the sender
 * passed on a later call is ignored. Only a miss creates, registers, persists and wires a new
 * session. The nested CommandSession builds commands bound to itself, runs a Command's Process
 * locally before forwarding any message to its Sender, and brackets actions with Before and After
 * notifications. Awake must run before any other member, since it creates the map.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using DallaVo.NotificationManagement;

namespace DallaVo.Networking
{
    public abstract partial class CommandSessionManager : Manager
    {
        /// <summary>
        /// Keyed by typeof(TSession) at acquisition, so it holds at most one stored session per
        /// type; it is null until Awake runs.
        /// </summary>
        private Dictionary<Type, StoredSession> sessionMap;

        public override void Awake()
        {
            base.Awake();
            // Assigning a new map discards any entries from before, so a second Awake forgets
            // every registered session.
            this.sessionMap = new Dictionary<Type, StoredSession>();
        }

        /// <summary>
        /// Both public overloads remove by the instance's runtime type, so they find the entry only
        /// when that type is exactly the TSession it was acquired with.
        /// </summary>
        public void UnregisterSession(ISessionAccessor session)
        {
            var type = session.GetType();
            UnregisterSession(type);
        }
        public void UnregisterSession(IApplicationCommandSession session)
        {
            var type = session.GetType();
            UnregisterSession(type);
        }
        private void UnregisterSession(Type type)
        {
            // Unregistering an unknown or already removed type throws rather than being ignored.
            if(!this.sessionMap.ContainsKey(type))
            {
                throw new System.InvalidOperationException("Cannot unregister session - not registered");
            }
            this.sessionMap.Remove(type);
        }

        /// <summary>
        /// <para>Acquires the specified session type, and forces an application command interface (used to communicate with the application)</para>
        /// <para>The session provided is an application session, which has a reference to <see cref="sessionInterface"/> and custom extensions specific to the application.</para>
        /// </summary>
        /// <param name="sessionInterface"></param>
        /// <typeparam name="TSession">Type of session, must implement <see cref="IApplicationCommandSession"/> and <see cref="ISessionAccessor"/> to provide interface access and be instantiable</typeparam>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#", Justification = "This is for provision of multiple interfaces - only other choice is extracting the interface, but this is more performant since it's a single pass grab")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#", Justification = "This is for provision of multiple interfaces - only other choice is extracting the interface, but this is more performant since it's a single pass grab")]
        public void AcquireSession<TSession>(ISessionSender sessionSender, out IApplicationCommandSession sessionInterface, out ISessionAccessor gameSessionInterface)
            where TSession : CommandSession, IApplicationCommandSession, ISessionAccessor, new()
        {
            {
                // Checked before the lookup, so a null sender throws even when a session of this
                // type already exists.
                if(sessionSender == null)
                {
                    throw new NullReferenceException("Session sender cannot be null, otherwise the session will not be able to talk to the outside world.");
                }
                // On a hit both outs come from the stored entry and sessionSender is not applied;
                // on a miss GetSession has set both to null and they are overwritten below.
                if (!GetSession<TSession>(out sessionInterface, out gameSessionInterface))
                {
                    var session = CreateSession<TSession>();
                    session.Sender = sessionSender;
                    
                    // The same instance fills both outs, each typed as one of its interfaces.
                    sessionInterface = session;
                    gameSessionInterface = session;
                }
            }
        }

        /// <summary>
        /// Unlike the other overload, TSession need not implement the application interfaces; the
        /// stored entry casts with as, so its interface fields are null for such types.
        /// </summary>
        public TSession AcquireSession<TSession>(ISessionSender sessionSender) 
            where TSession : CommandSession, new()
        {
            if (!TryGetSession<TSession>(out var session))
            {
                var newSession = CreateManagedObject<CommandSessionManager, TSession>();
                
                var type = typeof(TSession);
                // Guard that keeps one entry per session type.
                if(this.sessionMap.ContainsKey(type))
                {
                    throw new InvalidOperationException("Session of type " + type.Name +" already exists");
                }
                
                sessionMap.Add(type, new StoredSession(newSession));
                
                PersistManagedObject(newSession);
                
                newSession.Sender = sessionSender;
                
                return newSession;
            }

            // Every entry under typeof(TSession) is built from a TSession instance, so this cast
            // holds.
            return (TSession)session.commandSession;
        }

        /// <summary>
        /// Creation path for the out-parameter overload: it creates the object, refuses a type
        /// already in the map, stores it with both interface views, then persists it; the caller
        /// sets Sender afterwards.
        /// </summary>
        private TSession CreateSession<TSession>() 
            where TSession : CommandSession, IApplicationCommandSession, ISessionAccessor, new()
        {
            var session = CreateManagedObject<CommandSessionManager, TSession>();
            
            Type type = typeof(TSession);
            
            var hasSession = this.sessionMap.ContainsKey(type);
            if(hasSession)
            {
                throw new InvalidOperationException("Session of type " + type.Name +" already exists");
            }
            else
            {
                // The session fills both interface slots of the entry, so no as-cast is needed.
                sessionMap.Add(type, new StoredSession(session, session));
            }

            PersistManagedObject(session);
            return session;
        }

        /// <summary>
        /// Returns false with both outs null when no session of this type is stored.
        /// </summary>
        private bool GetSession<TSession>(out IApplicationCommandSession sessionInterface, out ISessionAccessor gameSessionInterface) 
            where TSession : CommandSession, IApplicationCommandSession, ISessionAccessor
        {
            if (TryGetSession<TSession>(out var storedSession))
            {
                sessionInterface = storedSession.session;
                gameSessionInterface = storedSession.gameSession;
                return true;
            }
            sessionInterface = null;
            gameSessionInterface = null;
            return false;
        }

        /// <summary>
        /// Needs no constraint on TSession because it only looks up typeof(TSession); on a miss the
        /// out is null.
        /// </summary>
        private bool TryGetSession<TSession>(out StoredSession storedSession) 
        {
            if (sessionMap.TryGetValue(typeof(TSession), out var session))
            {
                storedSession = session;
                return true;
            }
            storedSession = null;
            return false;
        }
        
        /// <summary>
        /// <para>Command sessions are very lightweight, singleton object managed session objects that provide the functionality of transmitting commands</para>
        /// </summary>
        public abstract class CommandSession : ManagedObject<CommandSessionManager>
        {
            /// <summary>
            /// Set by the manager when the session is first acquired; every SendMessage overload
            /// forwards through it.
            /// </summary>
            public ISessionSender Sender { get; set; }

            /// <summary>
            /// Binds the new command to this session through its session field before returning it.
            /// </summary>
            public TCommand CreateCommand<TCommand>() where TCommand : Command, new()
            {
                var command = new TCommand();
                command.session = this;
                return command;
            }

            /// <summary>
            /// Messages that are not a Command pass through without local processing.
            /// </summary>
            private void ProcessCommand(ISessionMessage message)
            {
                if (message is Command command)
                {
                    command.Process();
                }
            }
            public virtual void SendMessage(ISessionMessage message)
            {
                // Process runs before the message reaches Sender, so any state it changes is in
                // place when the message is sent.
                ProcessCommand(message);
                this.Sender.SendMessage(message);
            }
            public virtual void SendMessage(ISessionMessage message, SessionResponseOperation operation)
            {
                // Begin starts the operation's timing before processing, so the measured time
                // includes Process and the send.
                operation.Begin(message);
                ProcessCommand(message);
                this.Sender.SendMessage(message, operation);
            }
            public virtual void SendMessageReceiveResponse<TResponse>(ISessionMessage message, SessionResponseOperation operation)
                where TResponse : ISessionMessageResponse, new()
            {
                operation.Begin(message);
                ProcessCommand(message);
                this.Sender.SendMessageReceiveResponse<TResponse>(message, operation);
            }

            public abstract class Command
            {
                /// <summary>
                /// Excluded from serialisation, as are the request members of RestCommand.
                /// </summary>
                [SerialiseIgnore] public CommandSession session;
                public abstract void Process();
            }

            public abstract class RestCommand : Command
            {
                [SerialiseIgnore] public abstract string Resource { get; }
                [SerialiseIgnore] public abstract Dictionary<string, string> Headers { get; }
                [SerialiseIgnore] public abstract List<KeyValuePair<string, string>> QueryParameters { get; }
                [SerialiseIgnore] public abstract RestManager.RequestMethod Method { get; }
            }

            public class ActionNotification : BaseNotification
            {
                public Mode mode;
                                                
                /// <summary>
                /// Invalid marks a notification that is not inside an InvokeAction call.
                /// </summary>
                public enum Mode
                {
                    Invalid, Before, After
                }
            }

            /// <summary>
            /// Triggers the notification twice around the action: first with mode Before, then with
            /// After, and then resets it to Invalid. A null action still produces both triggers. If
            /// the action throws, the After trigger and the reset are skipped and the mode stays
            /// Before.
            /// </summary>
            protected void InvokeAction<TActionNotification>(TActionNotification notification, 
                Action action = null)
                where TActionNotification : ActionNotification
            {
                notification.mode = ActionNotification.Mode.Before;
                Trigger(notification);
                if (action != null)
                {
                    action();
                }
                
                notification.mode = ActionNotification.Mode.After;
                Trigger(notification);
                
                notification.mode = ActionNotification.Mode.Invalid;
            }
        }
        /// <summary>
        /// Caches the session as both interface types and as CommandSession so lookups need no
        /// casting.
        /// </summary>
        private class StoredSession
        {
            // This only exists for efficiency, since we can cast the interface once and store it
            public IApplicationCommandSession session;
            public ISessionAccessor gameSession;

            public CommandSession commandSession;

            /// <summary>
            /// Used by the single-argument AcquireSession; each as-cast gives null when the session
            /// does not implement that interface.
            /// </summary>
            public StoredSession(CommandSession currentSession)
            {
                this.commandSession = currentSession;
                this.session = currentSession as IApplicationCommandSession;
                this.gameSession = currentSession as ISessionAccessor;
            }

            /// <summary>
            /// Used by CreateSession, where both arguments are the same object.
            /// </summary>
            public StoredSession(IApplicationCommandSession sessionInterface, ISessionAccessor gameSessionInterface)
            {
                this.session = sessionInterface;
                this.gameSession = gameSessionInterface;
                this.commandSession = sessionInterface as CommandSession;
            }
        }

        /// <summary>
        /// Hides the ISession CreateCommand with new and limits commands to CommandSession.Command;
        /// a TSession deriving from CommandSession can meet it with the inherited CreateCommand.
        /// </summary>
        public interface IApplicationCommandSession : ISession
        {
            new TCommand CreateCommand<TCommand>() where TCommand : CommandSession.Command, new();
        }
    }
}
