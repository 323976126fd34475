/*
 * Tracks page-snapping scroll instances by string identifier, each with its current page, and
 * relays drag-over-limit reports to listeners. Registering adds an unknown identifier and updates
 * its page, raising an event for each of those changes. Callers can read the instance count and
 * the page of the first instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DallaVo.Ui;
using UnityEngine;

namespace DallaVo.Ui
{
	public class UiDataStorageNodeScrollViewPageSnap : UiDataStorageNode
	{
		public UiDataStorageNode.BooleanValue interactable;
		public UiDataStorageNode.IntegerValue targetPage;

		public event Action<string> instanceRegistered;
		public event Action<string> instancePageChanged;
		public event Action<string, Vector2, bool> instanceDraggedOverLimit;

		public void DraggedOverLimit(string identifier, Vector2 draggedOverLimit, bool held)
		{
			if (instanceDraggedOverLimit != null)
			{
				instanceDraggedOverLimit(identifier, draggedOverLimit, held);
			}
		}

		public void RegisterInstance(string identifier, int page)
		{
			if (!string.IsNullOrEmpty(identifier))
			{
				Instance instance;
				if (!instanceMap.TryGetValue(identifier, out instance))
				{
					instance = new Instance();
					instanceMap.Add(identifier, instance);

					if (instanceRegistered != null)
					{
						instanceRegistered(identifier);
					}
				}

				// A new instance starts at page 0, so registering with page 0 raises only
				// instanceRegistered, while registering with page 2 raises instanceRegistered and
				// then instancePageChanged.
				if (page != instance.page)
				{
					instance.page = page;

					if (instancePageChanged != null)
					{
						instancePageChanged(identifier);
					}
				}
			}
		}

		public void UnregisterInstance(string identifier)
		{
			if (!string.IsNullOrEmpty(identifier))
			{
				instanceMap.Remove(identifier);
			}
		}

		private class Instance
		{
			public int page;
		}

		private Dictionary<string, Instance> instanceMap = new Dictionary<string, Instance>();

		/// <summary>
		/// Enumerable.First throws InvalidOperationException on an empty map, so check
		/// InstanceCount before reading FirstInstancePage; with several instances, it is whichever
		/// entry the dictionary enumerates first.
		/// </summary>
		private Instance FirstInstance
		{
			get { return instanceMap.Values.First(); }
		}

		public int FirstInstancePage
		{
			get { return FirstInstance.page; }
		}

		public int InstanceCount
		{
			get { return instanceMap.Count; }
		}
	}
}
