/*
 * Builds the effect object for a bonus from a prefab chosen by BonusType, then looks up its Main
 * and Trail children and the sprite renderer on Main.
 */
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic
{
	public class BonusFxObject : SimpleFxObject
	{
		public readonly GameObject MainGameObject;
		public readonly GameObject TrailGameObject;
		public readonly SpriteRenderer MainSpriteRenderer;

		public BonusFxObject(BonusType bonusType) : base(GetPrefabName(bonusType))
		{
			// GameObject comes from the base constructor, which runs before this body.
			MainGameObject = RenderHelper.GetChild(GameObject, "Main");
			TrailGameObject = RenderHelper.GetChild(GameObject, "Trail");
			MainSpriteRenderer = MainGameObject.GetComponent<SpriteRenderer>();
		}

		public static string GetPrefabName(BonusType bonusType)
		{
			switch (bonusType)
			{
				case BonusType.ShowEye:
					return "Gameplay/BonusEyePref";
				
				case BonusType.ShowArea:
					return "Gameplay/BonusAreaPref";
				
				case BonusType.Money:
					return "Gameplay/BonusMoneyPref";
				
				case BonusType.Life:
					return "Gameplay/BonusLifePref";
				
				case BonusType.Fill:
					return "Gameplay/BonusFillPref";
				
				case BonusType.Blast:
					return "Gameplay/BonusBlastPref";
			}

			// Reached for any BonusType value outside the six cases, such as a cast from an
			// undefined number.
			throw new System.InvalidOperationException();
		}

	}
}
