using UnityEngine;
using System;
using System.Linq;
using DallaVo.Hierarchy;

namespace DallaVo.VirtualPrefabManagement
{
	[ExecuteInEditMode]
	public class VirtualPrefabChild : UnityBehaviour
	{
		private const string virtualPrefix = "Virtual_";

		//Variables
		[SerializeField]
		private GameObject childPrefab;

		// Properties
		public GameObject ChildPrefab { get { return childPrefab; } }
		public GameObject InstantiatedObject { get; private set; }

		// Methods
		public override void Awake()
		{
			base.Awake();

			if (!HasInstantiatedObject)
			{
				InstantiateVirtualChild();
			}
		}

		public bool HasReferenceToInstantiate
		{
			get { return childPrefab != null; }
		}

		public bool HasInstantiatedObject
		{
			get { return InstantiatedObject != null; }
		}

		public void SetObjectAsChild(GameObject go)
		{
			go.transform.parent = this.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;

			// Scale by the combined localScale of this object and its parents
			Transform objectTransform = transform;
			Vector3 crossObjectScale = Vector3.one;

			while (objectTransform != null)
			{
				crossObjectScale = Vector3.Scale(crossObjectScale, objectTransform.localScale);
				objectTransform = objectTransform.parent;
			}

			go.transform.localScale = Vector3.Scale(crossObjectScale, go.transform.localScale);

			// Add the reference
			InstantiatedObject = go;
		}

		public void DestroyInstantiatedObject()
		{
			if (InstantiatedObject != null)
			{
				UnityEngine.Object.DestroyImmediate(InstantiatedObject);
				InstantiatedObject = null;
			}
		}

		public void InstantiateVirtualChild()
		{
			//Before we add a new child, remove all existing children
			foreach (Transform child in transform.Cast<Transform>().ToArray())
			{	
				if (Application.isPlaying)
				{
					HierarchyHelper.Destroy(child.gameObject);
				}
				else
				{
					UnityEngine.Object.DestroyImmediate(child.gameObject);
				}
			}

			//Only instantiate anything if we have something to instantiate
			if (ChildPrefab != null)
			{
				//Instantiate and name
				var virtualChildGo = (GameObject)Instantiate(childPrefab, Vector3.zero, Quaternion.identity);
				virtualChildGo.name = childPrefab.name;

				//Exclude from saving and prefix
				virtualChildGo.gameObject.hideFlags = HideFlags.DontSave;
				gameObject.name = virtualPrefix + virtualChildGo.name;
				if (!Application.isPlaying)
				{
					virtualChildGo.gameObject.name = "(WON'T BE SAVED) " + virtualChildGo.name;
				}

				//Add the new gameobject as a child
				SetObjectAsChild(virtualChildGo);

				//Use NestedObject to manage Prefab saving / instantiation / using other Virtual children
				virtualChildGo.AddComponent<SceneNestedObject>();
			}
			else
			{
				gameObject.name	= "Virtual_NoChildAssigned";
			}
		}

		public void SetChildPrefab(GameObject virtualChildPrefab)
		{
			childPrefab = virtualChildPrefab;
		}
	}
}
