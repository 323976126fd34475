/*
 * Scene component that UiManager.Load finds among a panel scene's root objects and reads to build
 * its Panel. It exposes read-only its serialized references to the primary and secondary data
 * storage, the scene's own event system, occluders, canvases and UnityEngine.UI raycasters. Custom
 * raycasters are not serialized; they are collected at runtime through OnRaycasterAdded and
 * OnRaycasterRemoved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace DallaVo.Ui
{
	public class UiPanel : UnityBehaviour
	{
		#region Variables

		[SerializeField]
		private UiDataStorage dataStorage;
		[SerializeField]
		private EventSystem eventSystem;
		[SerializeField]
		private UiDataStorage[] secondaryDataStorageList;
		[SerializeField]
		private Occluder[] occluders;
		[SerializeField]
		private Canvas[] canvases;
		/// <summary>
		/// FormerlySerializedAs lets data saved under the field name raycasters load into this
		/// field.
		/// </summary>
		[SerializeField, FormerlySerializedAs("raycasters")]
		private UnityEngine.UI.GraphicRaycaster[] legacyRaycasters;

		public UiDataStorage PrimaryDataStorage { get { return dataStorage; } }
		public UiDataStorage[] SecondaryDataStorage { get { return secondaryDataStorageList; } }
		public EventSystem RemovableEventSystem { get { return eventSystem; } }
		public Occluder[] OccluderList { get { return occluders; } }
		/// <summary>
		/// Returns the live list, so a Panel holding it sees raycasters added or removed after the
		/// load.
		/// </summary>
		public IEnumerable<GraphicRaycaster> RaycasterList { get { return raycasters; } }
		public UnityEngine.UI.GraphicRaycaster[] LegacyRaycasterList { get { return legacyRaycasters; } }
		public Canvas[] CanvasList { get { return canvases; } }


		#endregion

		#region Raycasters
		private List<GraphicRaycaster> raycasters = new List<GraphicRaycaster>();
		public void OnRaycasterAdded(GraphicRaycaster raycaster)
		{
			raycasters.Add(raycaster);
		}

		public void OnRaycasterRemoved(GraphicRaycaster raycaster)
		{
			raycasters.Remove(raycaster);
		}
		#endregion

		#region Converter Methods
		public static void RegisterElement(UiPopulator element)
		{

		}

		public static void RegisterDataStorage(UiDataStorage dataStorage)
		{

		}
		#endregion
	}
}
