using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameLogic
{
	// forwards the pointer enter/exit of a UI object to its GUI wrapper
	public class PointerEventMono : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public Action OnEnter;
		public Action OnExit;

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (OnEnter != null)
				OnEnter();
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (OnExit != null)
				OnExit();
		}
	}
}
