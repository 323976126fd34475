/*
 * Holds scroll view settings as values (normalized vertical position, interactable, horizontal and
 * vertical flags) and relays a started-scrolling notification to listeners through
 * OnStartedScrolling.
 */
using System;
using DallaVo.Ui;
using UnityEngine;

namespace DallaVo.Ui
{
	public class UiDataStorageNodeScrollView : UiDataStorageNode
	{
		public bool resetNormalizedPosition;
		public UiDataStorageNode.FloatValue normalizedVerticalPosition;
		public UiDataStorageNode.BooleanValue interactable;
		public UiDataStorageNode.BooleanValue horizontal;
		public UiDataStorageNode.BooleanValue vertical;

		public event Action startedScrolling;

		public void OnStartedScrolling()
		{
			if (startedScrolling != null)
			{
				startedScrolling();
			}
		}
	}
}
