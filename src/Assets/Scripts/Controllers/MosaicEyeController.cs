/*
 * Holds the animated display state of the mosaic eye overlay and the level state that the
 * controller uses to gate input. Each OnUpdate ticks the moveable values and multiplies the eye
 * visibility into the alpha of the total, border and line colors, so fading the eye fades all
 * three. SetColor and SetMonochrome move the line's RGB to a target over 2 seconds, and SetState
 * records the level state and derives ButtonsAvailable.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
	public class MosaicEyeController
	{
		private readonly MoveableBool EyeVisible = new MoveableBool(true);
		private VersionFloat01 EyeVisibleVersion;

		public readonly MoveableFloat Red = new MoveableFloat(0.0f); 
		public readonly MoveableFloat Green = new MoveableFloat(0.0f);
		public readonly MoveableFloat Blue = new MoveableFloat(0.0f);
		public readonly MoveableBool TotalVisible = new MoveableBool(false);
		public readonly MoveableBool BorderVisible = new MoveableBool(false);

		public VersionColor TotalVersionColor;
		public VersionColor BorderVersionColor;
		public VersionColor LineColorVersion;

		public bool Monochrome;
		public float BorderAlpha;
		
		public MosaicEyeController()
		{
			LevelProgressState = LevelProgress.StateType.Start;
			EyeVisible.SetSpeed(3.0f); 
		}

		public LevelProgress.StateType LevelProgressState { get; private set; }
		public bool ButtonsAvailable { get; private set; }

		public float Visible { get { return (EyeVisibleVersion.CurrentValue); } }

		public void OnUpdate(float elapse)
		{
			EyeVisible.OnUpdate(elapse);
			EyeVisibleVersion.Set(EyeVisible.ValueFloat);
			
			Red.OnUpdate(elapse);
			Green.OnUpdate(elapse);
			Blue.OnUpdate(elapse);

			TotalVisible.OnUpdate(elapse);
			// Example: TotalVisible at 1 with the eye at 0.5 gives a white color of alpha 0.5.
			float totalAlphaMultiply = TotalVisible.ValueFloat * EyeVisibleVersion.CurrentValue;
			TotalVersionColor.Set(RenderHelper.WhiteColor(totalAlphaMultiply));

			BorderVisible.OnUpdate(elapse);
			BorderAlpha = BorderVisible.ValueFloat * EyeVisibleVersion.CurrentValue;
			BorderVersionColor.Set(RenderHelper.WhiteColor(BorderAlpha));

			// The line takes BorderAlpha, so it fades exactly with the border.
			LineColorVersion.Set(new Color(Red.Current, Green.Current, Blue.Current, BorderAlpha));
		}

		public void SetVisible(bool visible)
		{
			EyeVisible.Set(visible);
		}
		
		public void SetState(LevelProgress.StateType levelProgressState)
		{
			LevelProgressState = levelProgressState;
			// Buttons are available only in the Gameplay state.
			ButtonsAvailable = LevelProgressState == LevelProgress.StateType.Gameplay;
		}

		public void SetColor(Color color)
		{
			Monochrome = false;
			Red.MoveToWithConstTime(color.r, 2.0f, Helper.Trivial);
			Green.MoveToWithConstTime(color.g, 2.0f, Helper.Trivial);
			Blue.MoveToWithConstTime(color.b, 2.0f, Helper.Trivial);
		}

		public void SetMonochrome()
		{
			Monochrome = true;
			// The grey target sets 0.6 on each channel; its alpha is unused because the line color
			// takes BorderAlpha.
			Color color = new Color(0.6f, 0.6f, 0.6f, 1.0f);
			Red.MoveToWithConstTime(color.r, 2.0f, Helper.Trivial);
			Green.MoveToWithConstTime(color.g, 2.0f, Helper.Trivial);
			Blue.MoveToWithConstTime(color.b, 2.0f, Helper.Trivial);
		}


	}
}
