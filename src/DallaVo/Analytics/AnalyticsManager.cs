/*
 * Fans analytics calls out to every concrete IAnalyticsController found by reflection in that
 * interface's assembly, and queues calls made while the manager is inactive. OnInitialise creates
 * the queues, reads the player id once and calls Activate. The first Activate builds, sets up and
 * activates the controllers; later calls reactivate the existing ones. Subclasses call
 * LogCustomEvent and LogTransaction, which forward to each controller when activated and otherwise
 * append to queues that the next Activate replays in order. An experiment id set before the
 * controllers exist is held and applied right after they are built.
 */
using System;
using System.Collections.Generic;
using DallaVo.Error;
using DallaVo.Execution;
using DallaVo.Helper;

namespace DallaVo.Analytics
{
    public abstract class AnalyticsManager : Manager
    {
        [DebugLogging.CategoryAttribute]
        public static readonly string LogCategory = typeof(AnalyticsManager).FullName;

        /// <summary>
        /// Event names passed to LogCustomEvent; a controller chooses its handling by matching the
        /// name against these constants.
        /// </summary>
        public const string MonetisationEventName = "Monetisation";
        public const string ProgressionEventName = "Progression";
        public const string ResourceEventName = "Resource";
        public const string DesignEventName = "Design";
        public const string DebugEventName = "Debug";

        /// <summary>
        /// Keys that controllers look up in an event's data dictionary; for example, a progression
        /// event reads First, Second, Third, Score and Status.
        /// </summary>
        public const string FirstParameterKey = "First";
        public const string SecondParameterKey = "Second";
        public const string ThirdParameterKey = "Third";
        public const string ScoreParameterKey = "Score";
        public const string StatusParameterKey = "Status";
        public const string ValueParameterKey = "Value";
        public const string FlowTypeParameterKey = "FlowType";
        public const string ItemTypeParameterKey = "ItemType";
        public const string ItemIdParameterKey = "ItemID";
        public const string AmountParameterKey = "Amount";
        public const string CurrencyParameterKey = "Currency";

        /// <summary>
        /// Null until the first Activate builds it in InitialiseControllers, so any method that
        /// loops over it needs that call to have happened.
        /// </summary>
        List<IAnalyticsController> analyticsControllers = null;
        bool activated = false;
        /// <summary>
        /// Holds only the latest experiment id given before initialisation, because a second early
        /// call overwrites the first.
        /// </summary>
        string experiement = null;

        /// <summary>
        /// Snapshot of one LogTransaction call, queued while the manager is not activated and
        /// replayed later with the same arguments.
        /// </summary>
        class Transaction
        {
            public readonly string ProductId;
            public readonly decimal Price;
            public readonly string Currency;
            public readonly string TransactionId;
            public readonly string Payload;

            public Transaction(string productId, decimal price, string currency, string transactionId = null, string payload = null)
            {
                ProductId = productId;
                Price = price;
                Currency = currency;
                TransactionId = transactionId;
                Payload = payload;
            }
        }

        class Event
        {
            public readonly string Name;
            public readonly Dictionary<string, object> Data;

            public Event(string eventName, Dictionary<string, object> eventData)
            {
                Name = eventName;
                Data = eventData;
            }
        }

        /// <summary>
        /// Created in OnInitialise; each Activate replays events first and then transactions, in
        /// arrival order, and clears both lists.
        /// </summary>
        List<Transaction> cachedTransactions = null;
        List<Event> cachedEvents = null;
        /// <summary>
        /// Read once in OnInitialise and handed to the controllers when they are first built; later
        /// changes go through UpdatePlayerId.
        /// </summary>
        protected abstract string GetPlayerId();
        string playerId;

        bool initialised = false;
        string instanceIdToken;

        /// <summary>
        /// Called on each event's dictionary before it is sent or queued, unless
        /// addCommonParameters is false; it fills in the caller's own dictionary, or a fresh one
        /// when null was passed.
        /// </summary>
        protected abstract void AddCommonParameters(Dictionary<string, object> eventData);
        protected abstract int SessionTimeout { get; }

        DebugManager debugManager = null;

        /// <summary>
        /// Debug menu entry with no getter: assigning a value emails instanceIdToken to that value.
        /// </summary>
        [DebugManager.Option("Analytics Manager/Email Instance ID Token", DebugManager.OptionFlag.CloseWhenPressed | DebugManager.OptionFlag.HideValue)]
        protected string instanceIdEmail
        {
            set
            {
                EmailHelper.SendEmail(value, "Firebase Instance ID Token", instanceIdToken);
            }
        }

        #region Initialisation
        public ExecutionManager ExecutionManager { get; private set; }

        protected override void OnRegister()
        {
            base.OnRegister();

            // Acquire manager references.
            ExecutionManager = Initialiser.AcquireManager<ExecutionManager>();
        }

        protected override void OnInitialise()
        {
            base.OnInitialise();

            // The queues must exist before Activate below because replaying iterates them, and
            // playerId must be read first because the first Activate hands it to the controllers.
            cachedTransactions = new List<Transaction>();
            cachedEvents = new List<Event>();

            playerId = GetPlayerId();

            // This most likely activates during OnInitialise because other managers reference
            // us as part of their management lifecycle.
            Activate();
        }

        /// <summary>
        /// Before initialisation the id is only stored, and InitialiseControllers applies it;
        /// afterwards it goes straight to each controller.
        /// </summary>
        public void SetExperiment(string experimentId)
        {
            if (initialised)
            {
                foreach (var controller in analyticsControllers)
                {
                    controller.SetExperiment(experimentId);
                }
            }
            else
            {
                experiement = experimentId;
            }
        }

        protected override void OnShutdown()
        {
            base.OnShutdown();
        }

        private void InitialiseInstanceId()
        {
        }
        #endregion

        #region Session Management
        /// <summary>
        /// Does nothing while already activated. Queued calls are replayed before activated becomes
        /// true, and they go directly to the controllers rather than back through the logging
        /// methods.
        /// </summary>
        public void Activate()
        {
            if (!activated)
            {
                if (initialised)
                {
                    foreach (var controller in analyticsControllers)
                    {
                        controller.Activate();
                    }
                }
                else
                {
                    InitialiseControllers(playerId);
                    InitialiseInstanceId();
                }

                // Send any cached events.
                SendCachedEvents();
                SendCachedTransactions();

                activated = true;
            }
        }

        /// <summary>
        /// Acts only when controllers exist and are active; after it runs, new log calls are queued
        /// until the next Activate.
        /// </summary>
        public void Deactivate()
        {
            if (initialised && activated)
            {
                foreach (var controller in analyticsControllers)
                {
                    controller.Deactivate();
                }

                activated = false;
            }
        }
        #endregion

        #region Controller Management
        protected void UpdatePlayerId(string playerId)
        {
            foreach (var controller in analyticsControllers)
            {
                controller.SetPlayerId(playerId);
            }
        }

        /// <summary>
        /// Takes every type in the interface's assembly that implements it and is not abstract; the
        /// interface itself counts as abstract and is skipped. Each type needs a public
        /// parameterless constructor for Activator.CreateInstance. Setup, player id and activation
        /// are done in that order for all controllers. initialised is set before the pending
        /// experiment is applied so that SetExperiment forwards it instead of storing it again.
        /// </summary>
        private void InitialiseControllers(string playerId)
        {
            analyticsControllers = new List<IAnalyticsController>();
            foreach (var type in typeof(IAnalyticsController).Assembly.GetTypes())
            {
                if (typeof(IAnalyticsController).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    analyticsControllers.Add((IAnalyticsController)Activator.CreateInstance(type));
                }
            }

            foreach (var controller in analyticsControllers)
            {
                controller.SetupController(this, SessionTimeout);
            }

            UpdatePlayerId(playerId);

            foreach (var controller in analyticsControllers)
            {
                controller.Activate();
            }

            initialised = true;

            // An empty id is treated like no id and is not forwarded.
            if (!String.IsNullOrEmpty(experiement))
            {
                SetExperiment(experiement);
                experiement = null;
            }
        }

        private void SendCachedEvents()
        {
            foreach (var gameEvent in cachedEvents)
            {
                foreach (var controller in analyticsControllers)
                {
                    controller.LogCustomEvent(gameEvent.Name, gameEvent.Data);
                }
            }

            cachedEvents.Clear();
        }

        private void SendCachedTransactions()
        {
            foreach (var transaction in cachedTransactions)
            {
                foreach (var controller in analyticsControllers)
                {
                    controller.LogTransaction(
                        transaction.ProductId,
                        transaction.Price,
                        transaction.Currency,
                        transaction.TransactionId,
                        transaction.Payload);
                }
            }

            cachedTransactions.Clear();
        }
        #endregion

        #region Analytics Logging Calls
        /// <summary>
        /// A null eventData becomes an empty dictionary, so controllers always receive a non-null
        /// one, which may hold only the common parameters.
        /// </summary>
        protected void LogCustomEvent(string eventName, Dictionary<string, object> eventData = null, bool addCommonParameters = true)
        {
            if (eventData == null)
            {
                eventData = new Dictionary<string, object>();
            }

            if (addCommonParameters)
            {
                AddCommonParameters(eventData);
            }

            if (activated)
            {
                foreach (var controller in analyticsControllers)
                {
                    controller.LogCustomEvent(eventName, eventData);
                }
            }
            else
            {
                cachedEvents.Add(new Event(eventName, eventData));
            }
        }

        /// <summary>
        /// Unlike events, transactions get no common parameters.
        /// </summary>
        protected void LogTransaction(string productId, decimal price, string currency, string transactionId = null, string payload = null)
        {
            if (activated)
            {
                foreach (var controller in analyticsControllers)
                {
                    controller.LogTransaction(productId, price, currency, transactionId, payload);
                }
            }
            else
            {
                cachedTransactions.Add(new Transaction(productId, price, currency, transactionId, payload));
            }
        }

        #endregion
    }
}
