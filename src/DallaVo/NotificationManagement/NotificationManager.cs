/*
 * Routes notifications to listeners by the notification's exact Type, using two maps that mirror
 * each other. Per type, a TriggerMap holds each listener's trigger plus a priority-sorted list of
 * those triggers. Per listener, a ListenerMap holds the set of types it listens to. Listen adds to
 * both maps, StopListener removes from both and drops any map left empty, and Trigger invokes a
 * type's triggers from highest to lowest priority. Awake must run first, since it creates both
 * maps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DallaVo.Collections.Generic;
using DallaVo.Helper;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace DallaVo.NotificationManagement
{
	/// <summary>
	/// Singleton notification manager, observanation / publish constructor which allows objects to trigger notifications.
	/// Other objects can listen to these notifications.
	/// </summary>
	/// <usage>
	/// NotificationManager.GetCachedInstance().Listen(this, (DrawNotificationData data) => { Debug.Log(data.colour); });
	/// NotificationManager.GetCachedInstance().Trigger(new DrawNotificationData(new Vector3(1.0f, 2.0f, 3.0f), Color.magenta));
	/// notificationManager.StopListener(this);
	/// </usage>
	public class NotificationManager : BaseManager, IListenAndNotify
	{
		[DebugLogging.Category] public static readonly string logCategory = typeof(NotificationManager).FullName;

		/// <summary>
		/// Keyed by the exact notification Type; an entry exists only while at least one listener
		/// is registered for that type, because RemoveListenerFromMap deletes it once the count
		/// reaches zero.
		/// </summary>
		private DeferredDictionary<Type, TriggerMap> triggerMapsByNotificationType;
		/// <summary>
		/// Reverse index that StopListener(listener) uses to find every type a listener registered
		/// for without scanning all trigger maps; an entry is removed once its type set is empty.
		/// </summary>
		private DeferredDictionary<INotificationListener, ListenerMap> listenerMapByListener;

		public override void Awake()
		{
			base.Awake();

			triggerMapsByNotificationType = new DeferredDictionary<Type, TriggerMap>();
			listenerMapByListener = new DeferredDictionary<INotificationListener, ListenerMap>();
		}

		/// <summary>
		/// Compiled out unless ENABLE_VALIDATION is defined; throws if the listener's type set
		/// disagrees with expectListenerMap about containing notificationType.
		/// </summary>
		[Conditional("ENABLE_VALIDATION")]
		private void ValidateMaps(Type notificationType, INotificationListener listener, bool expectMap, bool expectListenerMap)
		{
			TriggerMap triggerMap;
			triggerMapsByNotificationType.TryGetValue(notificationType, out triggerMap);

			bool containsMap = false;
			ListenerMap listenerMap;
			if (listenerMapByListener.TryGetValue(listener, out listenerMap))
			{
				containsMap = listenerMap.Contains(notificationType);
			}

			if(containsMap != expectListenerMap)
			{
				throw new InvalidOperationException("Map validation failed");
			}
		}

		[Conditional("ENABLE_VALIDATION")]
		private void ValidateListenerRemoval(INotificationListener listener)
		{
			if (listenerMapByListener.ContainsKey(listener))
			{
				throw new InvalidOperationException("Listener " + listener + " is still present in listener-map");
			}

			foreach (TriggerMap triggerMap in triggerMapsByNotificationType.Values)
			{
			}
		}

		/// <summary>
		/// Indexes the map directly, so callers must already know the type is registered, as
		/// StopListener&lt;TNotification&gt; checks through IsListening first.
		/// </summary>
		private void RemoveListenerFromMap(Type notificationType, INotificationListener listener)
		{
			TriggerMap triggerMap = triggerMapsByNotificationType[notificationType];
			triggerMap.Remove(listener);

			if (triggerMap.numListeners == 0)
			{
				triggerMapsByNotificationType.Remove(notificationType);
			}
		}

		private void RemoveListenerFromListenerMap(Type notificationType, INotificationListener listener)
		{
			ListenerMap listenerMap = listenerMapByListener[listener];
			listenerMap.Remove(notificationType);

			if (listenerMap.numNotificationTypes == 0)
			{
				listenerMapByListener.Remove(listener);
			}
		}

		/// <summary>
		/// Adds the trigger under typeof(TNotification), creating that type's TriggerMap on first
		/// use, then records the type in the listener's set. The TriggerMap is keyed by listener,
		/// so it holds one trigger per listener for a given type.
		/// </summary>
		public void Listen<TNotification>(INotificationListener listener, INotificationTrigger<TNotification> trigger)
			where TNotification : INotification
		{
			if (listener == null)
			{
				throw new ArgumentException("Specified notificationListener cannot be null");
			}

			TriggerMap triggerMap;
			Type notificationType = typeof(TNotification);
			if (!triggerMapsByNotificationType.TryGetValue(notificationType, out triggerMap))
			{
				triggerMap = new TriggerMap(notificationType);
				triggerMapsByNotificationType.Add(notificationType, triggerMap);
			}

			triggerMap.Add(listener, trigger);

			ListenerMap listenerMap;
			if (!listenerMapByListener.TryGetValue(listener, out listenerMap))
			{
				listenerMap = new ListenerMap();
				listenerMapByListener.Add(listener, listenerMap);
			}

			listenerMap.Add(notificationType);
		}

		/// <summary>
		/// Wraps the action in a trigger with priority 0, so every listener added this way shares
		/// the same priority.
		/// </summary>
		public void Listen<TNotification>(INotificationListener listener, Action<TNotification> action)
			where TNotification : INotification
		{
			INotificationTrigger<TNotification> trigger = new NotificationTriggerAction<TNotification>(action);
			Listen(listener, trigger);
		}

		public void StopListener(INotificationListener listener)
		{
			if (listener == null)
			{
				throw new ArgumentException("Specified notificationListener cannot be null");
			}

			ListenerMap listenerMap;
			if (listenerMapByListener.TryGetValue(listener, out listenerMap))
			{
				// For each type the listener registered for, this removes the listener's trigger
				// and drops the type's map if it was the last one.
				Action<Type> onListener = delegate(Type notificationType)
				{
					RemoveListenerFromMap(notificationType, listener);
				};

				listenerMap.Invoke(onListener);

				// The whole entry is removed here rather than through
				// RemoveListenerFromListenerMap, because removing types from the HashSet while
				// ListenerMap.Invoke enumerates it would throw.
				listenerMapByListener.Remove(listener);
			}
		}

		/// <summary>
		/// Registers under TNotification and calls the action only when the predicate returns true.
		/// </summary>
		public void Listen<TNotification>(INotificationListener listener, Action<TNotification> action, Predicate<TNotification> predicate)
			where TNotification : INotification
		{
			Listen<TNotification, TNotification>(listener, action, predicate);
		}

		/// <summary>
		/// The constraint TActionNotification : TPredicateNotification lets a predicate written
		/// against a base notification type filter a more derived action type; the trigger is
		/// registered under TActionNotification.
		/// </summary>
		public void Listen<TActionNotification, TPredicateNotification>(INotificationListener listener, Action<TActionNotification> action, Predicate<TPredicateNotification> predicate)
			where TActionNotification : TPredicateNotification
			where TPredicateNotification : INotification
		{
			INotificationTrigger<TActionNotification> trigger = new NotificationTriggerPredicate<TActionNotification, TPredicateNotification>(action, predicate);
			Listen(listener, trigger);
		}

		public bool IsListening<TNotification>(INotificationListener listener) where TNotification : INotification
		{
			Type notificationType = typeof(TNotification);

			ListenerMap listenerMap;
			if (listenerMapByListener.TryGetValue(listener, out listenerMap))
			{
				return listenerMap.Contains(notificationType);
			}
			return false;
		}

		public void StopListener<TNotification>(INotificationListener listener) where TNotification : INotification
		{
			if (listener == null)
			{
				throw new ArgumentException("Specified notificationListener cannot be null");
			}

			Type notificationType = typeof(TNotification);

			// Makes the call a no-op for an unregistered listener or type, which the direct
			// indexing in both removers needs.
			if (IsListening<TNotification>(listener))
			{
				RemoveListenerFromMap(notificationType, listener);
				RemoveListenerFromListenerMap(notificationType, listener);
			}
		}

		/// <summary>
		/// Dispatches under the runtime type, so a listener registered for a base class or
		/// interface of that type is not reached; use the Type overload to choose the key. A null
		/// notification throws on GetType.
		/// </summary>
		public void Trigger(INotification triggerNotification)
		{
			Type notificationType = triggerNotification.GetType();
			Trigger(notificationType, triggerNotification);
		}

		public void Trigger(Type notificationType, INotification triggerNotification)
		{
			TriggerMap triggerMap;
			if (triggerMapsByNotificationType.TryGetValue(notificationType, out triggerMap))
			{
				triggerMap.Trigger(triggerNotification);
			}
		}

		private class TriggerMap
		{
			private class PriorityHighToLowComparer : IComparer<INotificationTrigger>
			{
				public int Compare(INotificationTrigger trigger1, INotificationTrigger trigger2)
				{
					int priority1 = trigger1.priority;
					int priority2 = trigger2.priority;
					// Negative when trigger1 has the higher priority, so it sorts first; e.g.
					// priorities 5 and 3 give 3 - 5 = -2.
					return priority2 - priority1;
				}
			}

			private static PriorityHighToLowComparer priorityComparer = new PriorityHighToLowComparer();

			public Type notificationType
			{
				get;
				private set;
			}

			/// <summary>
			/// Contains the number of listeners listening for this notification
			/// </summary>
			public int numListeners
			{
				get
				{
					return triggersByListener.Count;
				}
			}

			private DeferredDictionary<INotificationListener, INotificationTrigger> triggersByListener = new DeferredDictionary<INotificationListener, INotificationTrigger>();
			/// <summary>
			/// Holds the same triggers as triggersByListener, kept in descending priority by
			/// inserting each one at the index CalculateTriggerInsertionIndex returns.
			/// </summary>
			private DeferredList<INotificationTrigger> sortedTriggers = new DeferredList<INotificationTrigger>();

			/// <summary>
			/// Initializes a new instance of the <see cref="DallaVo.NotificationManagement.NotificationManager+TriggerMap"/> class.
			/// </summary>
			public TriggerMap(Type notificationType)
			{
				this.notificationType = notificationType;
			}

			[Conditional("ENABLE_VALIDATION")]
			public void ValidateListener(INotificationListener listener, bool expectListener)
			{
				bool hasListener = triggersByListener.ContainsKey(listener);
				if (hasListener != expectListener)
				{
					throw new InvalidOperationException("Listener mismatch in " + this + " (expectedListener=" + expectListener + ", listenerPresent=" + hasListener + ", listener=" + listener + ")");
				}
			}

			public void Add(INotificationListener listener, INotificationTrigger trigger)
			{
				triggersByListener.Add(listener, trigger);
				sortedTriggers.Insert(trigger, CalculateTriggerInsertionIndex);
			}

			public void Remove(INotificationListener listener)
			{
				INotificationTrigger trigger = triggersByListener[listener];
				triggersByListener.Remove(listener);
				sortedTriggers.Remove(trigger);
			}

			private INotificationListener GetListener(INotificationTrigger trigger)
			{
				foreach (INotificationListener listener in triggersByListener.Keys)
				{
					if (triggersByListener[listener] == trigger)
					{
						return listener;
					}
				}

				throw new ArgumentOutOfRangeException("trigger", "Cannot find the specified trigger.");
			}

			public void Trigger(INotification notification)
			{
				// Acquire and Release bracket the loop, and the finally block makes Release run
				// even when a trigger throws, which stops the remaining triggers.
				sortedTriggers.Acquire();

				try
				{
					foreach (INotificationTrigger trigger in sortedTriggers)
					{
						trigger.Invoke(notification);
					}
				}
				finally
				{
					sortedTriggers.Release();
				}
			}

			private int CalculateTriggerInsertionIndex(List<INotificationTrigger> triggers, INotificationTrigger triggerToInsert)
			{
				// BinarySearch needs the list already sorted by this same comparer. Example: with
				// priorities [5, 3, 0], inserting 4 finds no match and returns ~1, so ~index gives
				// 1 and the list becomes [5, 4, 3, 0].
				int index = triggers.BinarySearch(triggerToInsert, priorityComparer);
				if (index < 0)
				{
					return ~index;
				}

				return index;
			}

			public override string ToString()
			{
				return TypeHelper.GetStringForSerialisableData(this);
			}
		}

		private class ListenerMap
		{
			public int numNotificationTypes
			{
				get
				{
					return notificationTypes.Count;
				}
			}

			private HashSet<Type> notificationTypes = new HashSet<Type>();

			public bool Contains(Type notificationType)
			{
				return notificationTypes.Contains(notificationType);
			}

			public void Add(Type notificationType)
			{
				notificationTypes.Add(notificationType);
			}

			public void Remove(Type notificationType)
			{
				notificationTypes.Remove(notificationType);
			}

			public void Invoke(Action<Type> onListener)
			{
				foreach (Type notificationType in notificationTypes)
				{
					onListener(notificationType);
				}
			}
		}
	}
}
