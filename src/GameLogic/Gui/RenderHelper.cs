/*
 * Thin static wrappers over Unity calls: finding, creating and destroying objects, fetching
 * components, loading fonts, and building colours and vectors.
 */
using System;
using UnityEngine;

namespace GameLogic
{
	public static class RenderHelper
	{
		public static GameObject Find(string name)
		{
			return GameObject.Find(name);
		}

		public static GameObject GetChild(GameObject parent, string name)
		{
			// Transform.Find looks under parent; a missing child gives null, and .gameObject then
			// throws.
			return parent.transform.Find(name).gameObject;
		}

		public static GameObject CreateGameObject(string prefabPath)
		{
			return UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabPath));
		}

		public static void DestroyGameObject(GameObject gameObject)
		{
			UnityEngine.Object.Destroy(gameObject);
		}

		public static T GetComponentReliable<T>(GameObject gameObject) where T : Component
		{
			var component = gameObject.GetComponent<T>();
			// Fails at once and names the object and the component, rather than returning null.
			if (component == null)
				throw new Exception(string.Format("{0} has no {1}", gameObject.name, typeof(T).Name));
			return component;
		}

		public static Font LoadFont(string path)
		{
			return Resources.Load<Font>(path);
		}

		public static void RefreshResolution(bool fullscreen)
		{
			Screen.fullScreen = fullscreen;
		}

		public static Color WhiteColor(float alpha)
		{
			return new Color(1f, 1f, 1f, alpha);
		}

		public static Color Color(int r, int g, int b, int a)
		{
			// Each channel 0 to 255 becomes 0 to 1: (255, 128, 0, 255) gives (1, about 0.502, 0,
			// 1).
			return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
		}

		public static Vector3 FloatToScale(float scale)
		{
			return new Vector3(scale, scale, scale);
		}

		public static Vector3 Interpolate(float t, Vector3 a, Vector3 b)
		{
			// t is not clamped: 0 gives a, 1 gives b, 0.5 the midpoint.
			return a + t * (b - a);
		}
	}
}
