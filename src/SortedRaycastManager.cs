using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the mouse into OnSortedMouseEnter / Exit / Down / Up / UpAsButton messages for the one
/// front-most object under the pointer. GUI cameras are asked before the world camera; among the
/// hits of a camera the highest raycast priority wins, then the shown renderer drawn in front: a
/// hidden object (an opened crate) takes a click only where nothing shown is hit.
/// </summary>
public class SortedRaycastManager : Singleton<SortedRaycastManager>
{
	// Objects without a creature of their own; crows and wasps (3) win over them, an unreachable
	// snake (1) loses.
	private const int DEFAULT_RAYCAST_PRIORITY = 2;
	private const int IGNORE_RAYCAST_LAYER = 2;

	private GameObject m_Hovered;
	private GameObject m_Pressed;

	/// <summary>
	/// True when the object is the front-most one under the pointer.
	/// </summary>
	public bool InteractWith(GameObject go)
	{
		return go != null && FindFrontObject() == go;
	}

	void Update()
	{
		GameObject front = FindFrontObject();

		if (front != m_Hovered)
		{
			if (m_Hovered != null)
			{
				m_Hovered.SendMessage("OnSortedMouseExit", SendMessageOptions.DontRequireReceiver);
			}
			m_Hovered = front;
			if (front != null)
			{
				front.SendMessage("OnSortedMouseEnter", SendMessageOptions.DontRequireReceiver);
			}
		}

		if (Input.GetMouseButtonDown(0))
		{
			m_Pressed = front;
			if (front != null)
			{
				front.SendMessage("OnSortedMouseDown", SendMessageOptions.DontRequireReceiver);
			}
		}

		if (Input.GetMouseButtonUp(0))
		{
			GameObject pressed = m_Pressed;
			m_Pressed = null;
			if (front != null)
			{
				front.SendMessage("OnSortedMouseUp", SendMessageOptions.DontRequireReceiver);
				if (front == pressed)
				{
					front.SendMessage("OnSortedMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	/// <summary>
	/// The front-most clickable object under the pointer, or null.
	/// </summary>
	private GameObject FindFrontObject()
	{
		List<Camera> cameras = new List<Camera>(Camera.allCameras);
		cameras.Sort((a, b) => b.depth.CompareTo(a.depth));

		foreach (Camera cam in cameras)
		{
			Vector2 point = cam.ScreenToWorldPoint(Input.mousePosition);
			Collider2D front = null;
			int frontPriority = 0;

			foreach (Collider2D hit in Physics2D.OverlapPointAll(point, cam.cullingMask & ~(1 << IGNORE_RAYCAST_LAYER)))
			{
				if (!hit.enabled || !hit.gameObject.activeInHierarchy)
				{
					continue;
				}
				int priority = GetRaycastPriority(hit.gameObject);
				if (priority <= 0)
				{
					continue;
				}
				if (front == null || IsInFront(hit, priority, front, frontPriority))
				{
					front = hit;
					frontPriority = priority;
				}
			}

			if (front != null)
			{
				return front.gameObject;
			}
		}
		return null;
	}

	private static int GetRaycastPriority(GameObject go)
	{
		CreatureBase creature = go.GetComponent<CreatureBase>();
		return creature != null ? creature.GetRaycastPriority() : DEFAULT_RAYCAST_PRIORITY;
	}

	/// <summary>
	/// Higher priority first, then the higher sorting layer and order, then the smaller z.
	/// </summary>
	private static bool IsInFront(Collider2D a, int priorityA, Collider2D b, int priorityB)
	{
		if (priorityA != priorityB)
		{
			return priorityA > priorityB;
		}

		Renderer rendererA = ShownRenderer(a);
		Renderer rendererB = ShownRenderer(b);
		if (rendererA != null && rendererB != null)
		{
			if (rendererA.sortingLayerID != rendererB.sortingLayerID)
			{
				return rendererA.sortingLayerID > rendererB.sortingLayerID;
			}
			if (rendererA.sortingOrder != rendererB.sortingOrder)
			{
				return rendererA.sortingOrder > rendererB.sortingOrder;
			}
		}
		else if (rendererA != null || rendererB != null)
		{
			return rendererA != null;
		}
		return a.transform.position.z < b.transform.position.z;
	}

	private static Renderer ShownRenderer(Collider2D c)
	{
		Renderer renderer = c.gameObject.renderer;
		return renderer != null && renderer.enabled ? renderer : null;
	}
}
