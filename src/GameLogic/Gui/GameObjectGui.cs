/*
 * A wrapper around one GameObject for child lookup, activity, parenting, alpha, position, size and
 * scale. The Virtual methods read and write the RectTransform's anchoredPosition and sizeDelta, so
 * they need a UI object; SetCanvasGroupAlpha needs a CanvasGroup on the object.
 */
using UnityEngine;

namespace GameLogic
{
	public class GameObjectGui
	{
		public readonly GameObject GameObject;

		public GameObjectGui(GameObject gameObject)
		{
			GameObject = gameObject;
		}

		public GameObject GetChild(string name)
		{
			return RenderHelper.GetChild(GameObject, name);
		}

		public void SetActive(bool active)
		{
			GameObject.SetActive(active);
		}

		public void SetParent(GameObjectGui parent)
		{
			SetParent(parent.GameObject);
		}

		public void SetParent(GameObject parent)
		{
			// With worldPositionStays false the local position and scale are kept, so the object
			// lays out relative to its new parent.
			GameObject.transform.SetParent(parent.transform, false);
		}

		public void SetCanvasGroupAlpha(float alpha)
		{
			GameObject.GetComponent<CanvasGroup>().alpha = alpha;
		}

		public Vector2 GetVirtualPosition()
		{
			return GameObject.GetComponent<RectTransform>().anchoredPosition;
		}

		public void SetVirtualPosition(Vector2 position)
		{
			GameObject.GetComponent<RectTransform>().anchoredPosition = position;
		}

		public Vector2 GetVirtualSize()
		{
			return GameObject.GetComponent<RectTransform>().sizeDelta;
		}

		public void SetVirtualSize(Vector2 size)
		{
			GameObject.GetComponent<RectTransform>().sizeDelta = size;
		}

		public void SetScale(float x, float y)
		{
			// Z scale stays 1; only x and y change.
			GameObject.transform.localScale = new Vector3(x, y, 1f);
		}

		public Vector3 GetWorldPosition()
		{
			return GameObject.transform.position;
		}
	}
}
