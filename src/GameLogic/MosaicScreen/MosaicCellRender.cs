/*
 * Draws one mosaic grid cell as several sprite objects under the grid: an empty tile, a color
 * crystal, a dot, a mistake mark, and a second empty tile that flies with a blasted dot. SetColor,
 * SetDot, SetDotMistake and SetEmpty choose which objects are active and record State; OnUpdate,
 * called each frame, advances the animators and then moves, scales, rotates and fades the objects.
 * Animations take priority in the order hide, show, blast move, idle, and the setters call
 * OnUpdate with zero elapse so the new look applies at once. A blast move attaches a trail,
 * detached and destroyed a second after landing.
 */
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic
{
	public class MosaicCellRender : IRender
	{
		private readonly ResourceReferenceManager ResourceReferenceManager;
		private readonly MosaicEyeController MosaicEyeController;

		/// <summary>
		/// Set by Destroy so the objects are destroyed only once.
		/// </summary>
		public bool Destroyed { get; private set; }
		
		private readonly GameObject CellEmptyGameObject;
		private readonly GameObject CellEmptyBright;
		private readonly GameObject CellEmptyDark;
		/// <summary>
		/// Second empty-tile instance that follows a blasted dot just behind it during the flight.
		/// </summary>
		private readonly GameObject CellDotEmptyGameObject;

		private readonly GameObject CellColorGameObject;
		private readonly GameObject CellColorSpecularGameObject;
		private readonly GameObject CellColorShadowGameObject;
		private readonly SpriteRenderer CellColorSpecularSpriteRenderer;
		
		private readonly GameObject CellDotGameObject;
		private readonly GameObject CellDotBright;
		private readonly GameObject CellDotDark;

		private readonly GameObject CellMistakeGameObject;
		private readonly GameObject CellMistakeBright;
		private readonly GameObject CellMistakeDark;

		public readonly Index2<LevelGrid> CellCoord;
		/// <summary>
		/// Rest positions per layer; the last ToVector3Local argument differs per layer (empty 0,
		/// dot 0.5, mistake 0.6, color 1) to separate them.
		/// </summary>
		private readonly Vector3 CurrentPositionEmpty;
		private readonly Vector3 CurrentPositionColor;
		private readonly Vector3 CurrentPositionDot;
		private readonly Vector3 CurrentPositionMistake;

		private readonly SpriteRenderer CellEmptySpriteRendererBright;
		private readonly SpriteRenderer CellEmptySpriteRendererDark;
		private readonly SpriteRenderer CellDotSpriteRendererBright;
		private readonly SpriteRenderer CellDotSpriteRendererDark;
		private readonly SpriteRenderer CellMistakeSpriteRendererBright;
		private readonly SpriteRenderer CellMistakeSpriteRendererDark;
		
		/// <summary>
		/// Starts false, so empty tiles stay invisible until the ShowEmptyCell timeout ends; its
		/// float value scales EmptyVisible.
		/// </summary>
		private readonly MoveableBool Visible = new MoveableBool(false);
		private VersionFloat01 EmptyVisible;
		private VersionFloat01 DotVisible;
		private VersionFloat01 ColorSpecularAlpha;
		
		private readonly SimpleAnimator ShowEmptyTimeoutAnimator = new SimpleAnimator(1.0f);
		private readonly SimpleAnimator ShowEmptyAnimator = new SimpleAnimator(1.0f);
		private readonly SimpleAnimator HideAnimator = new SimpleAnimator(1.0f);
		private readonly SimpleAnimator ShowAnimator = new SimpleAnimator(0.3f);
		public readonly SimpleAnimator BlastMoveAnimator = new SimpleAnimator(1.5f);
		private readonly SimpleAnimator GroupCompletionAnimator = new SimpleAnimator(1.0f);
		
		/// <summary>
		/// Created by CreateTrail under the moving object; DestroyTrail detaches it and OnUpdate
		/// destroys it one second later.
		/// </summary>
		public GameObject TrailGameObject;
		
		private Vector2 ShowEmptyShift;
		private Color Color;

		private Vector3 BlastVector;
		private Vector3 BlastMoveStartPosition;
		/// <summary>
		/// Defaults to Unknown; selects the show scale curve, whether HideDotIfNeed acts, and where
		/// CreateTrail attaches the trail.
		/// </summary>
		private StateType State;

		private bool NeedDestroyTrail;
		private float TrailDestroyTimer;
		
		public MosaicCellRender(ResourceReferenceManager resourceReferenceManager, Index2<LevelGrid> cellCoord, MosaicEyeController mosaicEyeController, GameObject gridGameObject)
		{
			ResourceReferenceManager = resourceReferenceManager;
			MosaicEyeController = mosaicEyeController;
			CellCoord = cellCoord;
			// The empty tile is the only object active at its rest position; color, dot and
			// mistake objects stay inactive until a setter turns one on.
			CurrentPositionEmpty = GridHelper.ToVector3Local(CellCoord, 0);

			CellEmptyGameObject = RenderHelper.CreateGameObject("Gameplay/CellEmptyPref");
			CellEmptyGameObject.transform.parent = gridGameObject.transform;
			CellEmptyGameObject.transform.localPosition = CurrentPositionEmpty;
			CellEmptyGameObject.transform.localScale = RenderHelper.FloatToScale(1.0f);

			CellEmptyBright = RenderHelper.GetChild(CellEmptyGameObject, "Bright");
			CellEmptyDark = RenderHelper.GetChild(CellEmptyGameObject, "Dark");

			CurrentPositionDot = GridHelper.ToVector3Local(CellCoord, 0.5f);
			CurrentPositionColor = GridHelper.ToVector3Local(CellCoord, 1);
			CurrentPositionMistake = GridHelper.ToVector3Local(CellCoord, 0.6f);
			
			CellColorGameObject = RenderHelper.CreateGameObject("Gameplay/CellColorPref");
			CellColorGameObject.transform.parent = gridGameObject.transform;
			CellColorGameObject.transform.localPosition = CurrentPositionColor;
			CellColorGameObject.transform.localScale = RenderHelper.FloatToScale(1.0f);
			CellColorGameObject.SetActive(false);
			
			CellColorSpecularGameObject = RenderHelper.GetChild(CellColorGameObject, "CellColorSpecular");
			CellColorSpecularSpriteRenderer = CellColorSpecularGameObject.GetComponent<SpriteRenderer>();
			CellColorShadowGameObject = RenderHelper.GetChild(CellColorGameObject, "ColorCrystalShadow");
			
			CellDotGameObject = RenderHelper.CreateGameObject("Gameplay/CellDotPref");
			CellDotGameObject.transform.parent = gridGameObject.transform;
			CellDotGameObject.transform.localPosition = CurrentPositionDot;
			CellDotGameObject.transform.localScale = RenderHelper.FloatToScale(1.0f);
			CellDotGameObject.SetActive(false);

			CellDotBright = RenderHelper.GetChild(CellDotGameObject, "Bright");
			CellDotDark = RenderHelper.GetChild(CellDotGameObject, "Dark");

			CellDotSpriteRendererBright = CellDotBright.GetComponent<SpriteRenderer>();
			CellDotSpriteRendererDark = CellDotDark.GetComponent<SpriteRenderer>();

			// Same prefab as the empty tile at the same spot, left active here; every setter
			// except BlastMoveDot switches it off.
			CellDotEmptyGameObject = RenderHelper.CreateGameObject("Gameplay/CellEmptyPref");
			CellDotEmptyGameObject.transform.parent = gridGameObject.transform;
			CellDotEmptyGameObject.transform.localPosition = CurrentPositionEmpty;
			CellDotEmptyGameObject.transform.localScale = RenderHelper.FloatToScale(1.0f);
			
			CellMistakeGameObject = RenderHelper.CreateGameObject("Gameplay/CellMistakePref");
			CellMistakeGameObject.transform.parent = gridGameObject.transform;
			CellMistakeGameObject.transform.localPosition = CurrentPositionMistake;
			CellMistakeGameObject.transform.localScale = RenderHelper.FloatToScale(1.0f);
			CellMistakeGameObject.SetActive(false);

			CellMistakeBright = RenderHelper.GetChild(CellMistakeGameObject, "Bright");
			CellMistakeDark = RenderHelper.GetChild(CellMistakeGameObject, "Dark");

			CellMistakeSpriteRendererBright = CellMistakeBright.GetComponent<SpriteRenderer>();
			CellMistakeSpriteRendererDark = CellMistakeDark.GetComponent<SpriteRenderer>();

			CellEmptySpriteRendererBright = CellEmptyBright.GetComponent<SpriteRenderer>();
			CellEmptySpriteRendererDark = CellEmptyDark.GetComponent<SpriteRenderer>();

			ColorSpecularAlpha = new VersionFloat01(0);
		}
		
		/// <summary>
		/// Switches the Bright or Dark child of the empty, dot and mistake objects; the flying
		/// empty tile and the crystal have no themed children here.
		/// </summary>
		public void SetTheme(bool darkTheme)
		{
			CellEmptyBright.SetActive(!darkTheme);
			CellEmptyDark.SetActive(darkTheme);

			CellDotBright.SetActive(!darkTheme);
			CellDotDark.SetActive(darkTheme);

			CellMistakeBright.SetActive(!darkTheme);
			CellMistakeDark.SetActive(darkTheme);
		}

		/// <summary>
		/// shift is a cell-space offset added to every rest position; shake adds a per-cell wobble
		/// to it and a rotation in the idle branch. Animators advance first so the branches below
		/// read this frame's progress.
		/// </summary>
		public void OnUpdate(float time, float elapse, Vector2 shift, bool shake)
		{
			if (shake)
			{
				shift += GetShakeShift(CellCoord, time);
			}
			
			ShowEmptyTimeoutAnimator.OnUpdate(elapse);
			ShowEmptyAnimator.OnUpdate(elapse);
			ShowAnimator.OnUpdate(elapse);
			HideAnimator.OnUpdate(elapse);
			BlastMoveAnimator.OnUpdate(elapse);
			GroupCompletionAnimator.OnUpdate(elapse);

			Visible.OnUpdate(elapse);
			// Empty tiles fade by both this cell's Visible and the shared eye controller; dots and
			// mistake marks follow the eye controller alone.
			EmptyVisible.Set(Visible.ValueFloat * MosaicEyeController.Visible);
			DotVisible.Set(MosaicEyeController.Visible);

			// Sprite colors are written only when the value changed, so steady alphas cause no
			// renderer writes.
			if (EmptyVisible.Changed)
			{
				CellEmptySpriteRendererBright.color = RenderHelper.WhiteColor(EmptyVisible.CurrentValue);
				CellEmptySpriteRendererDark.color = RenderHelper.WhiteColor(EmptyVisible.CurrentValue);
			}

			if (DotVisible.Changed)
			{
				CellDotSpriteRendererBright.color = RenderHelper.WhiteColor(DotVisible.CurrentValue);
				CellDotSpriteRendererDark.color = RenderHelper.WhiteColor(DotVisible.CurrentValue);
				CellMistakeSpriteRendererBright.color = RenderHelper.WhiteColor(DotVisible.CurrentValue);
				CellMistakeSpriteRendererDark.color = RenderHelper.WhiteColor(DotVisible.CurrentValue);
			}
			
			Vector3 shiftVector = GridHelper.CellCoordShiftToVector3Local(shift);

			// When the per-cell timeout from ShowEmptyCell runs out, the empty tile starts its
			// fly-in and Visible starts moving toward true.
			if (ShowEmptyTimeoutAnimator.Finished)
			{
				ShowEmptyAnimator.Start();
				Visible.Set(true);
			}

			if (ShowEmptyAnimator.InProgress)
			{
				// Offset along ShowEmptyShift scaled by 0.3 times Slow of the remaining progress;
				// shift.x moves rows and shift.y columns, while scale goes from 0.5 toward 1.
				float t = Helper.Slow(1 - ShowEmptyAnimator.Progress) * 0.3f;
				Vector3 emptyPosition = GridHelper.ToVector3Local(CellCoord.Row + ShowEmptyShift.x * t, CellCoord.Column + ShowEmptyShift.y * t, 0);
				float f = Helper.Interpolate(ShowEmptyAnimator.Progress, 0.5f, 1);
				
				CellEmptyGameObject.transform.localPosition = emptyPosition;
				CellEmptyGameObject.transform.localScale = RenderHelper.FloatToScale(f);
			}
			else
			{
				CellEmptyGameObject.transform.localPosition = CurrentPositionEmpty + shiftVector;
			}

			// Counts down the one second armed by DestroyTrail, then destroys the detached trail
			// once the timer drops below zero.
			if (NeedDestroyTrail)
			{
				TrailDestroyTimer -= elapse;

				if (TrailDestroyTimer < 0)
				{
					NeedDestroyTrail = false;
					if (TrailGameObject != null)
					{
						RenderHelper.DestroyGameObject(TrailGameObject);
					}
				}
			}
			
			// Only one branch runs per frame, in the order hide, show, blast move, idle; while
			// hiding or showing only scale is changed and positions keep their last values.
			if (HideAnimator.InProgress)
			{
				// Shrinks the color, dot and mistake objects from 1 toward 0 along Slow of the
				// progress.
				float f = Helper.Interpolate(Helper.Slow(HideAnimator.Progress), 1, 0);

				CellColorGameObject.transform.localScale = RenderHelper.FloatToScale(f);
				CellDotGameObject.transform.localScale = RenderHelper.FloatToScale(f);
				CellMistakeGameObject.transform.localScale = RenderHelper.FloatToScale(f);
			}
			else if (ShowAnimator.InProgress)
			{
				// Crystals and mistake marks pop from 1.2 down to 1; a dot instead grows from 0 to
				// 1.
				float f = Helper.Interpolate(Helper.Slow(ShowAnimator.Progress),1.2f, 1);

				if (State == StateType.Dot)
				{
					f = Helper.Interpolate(Helper.Slow(ShowAnimator.Progress),0, 1);
				}

				CellColorGameObject.transform.localScale = RenderHelper.FloatToScale(f);
				CellDotGameObject.transform.localScale = RenderHelper.FloatToScale(f);
				CellMistakeGameObject.transform.localScale = RenderHelper.FloatToScale(f);
			}
			else if (BlastMoveAnimator.InProgress)
			{
				// Neighbouring cells spin opposite ways: row 2, column 3 sums to 5, odd, so dir is
				// 1 and the object turns +360 degrees over the move; row 2, column 2 turns -360.
				int dir = (CellCoord.Column + CellCoord.Row) % 2 == 1 ? 1 : -1;
				float angle = BlastMoveAnimator.Progress * 360 * dir;
				Quaternion rotation = Quaternion.Euler(0.0f, 0.0f, angle);
				float scale = Helper.Interpolate(Helper.Impulse(BlastMoveAnimator.Progress), 1, 2);

				// Slides from the source cell to this cell's color position, bulges by Impulse
				// times 7 along BlastVector and adds the per-cell spiral; scale follows Impulse
				// between 1 and 2.
				Vector3 position = RenderHelper.Interpolate(BlastMoveAnimator.Progress, BlastMoveStartPosition, CurrentPositionColor)
				                   + new Vector3(0, 0, -1)
				                   + Helper.Impulse(BlastMoveAnimator.Progress) * BlastVector * 7f
				                   + Spiral(BlastMoveAnimator.Progress, 1f, CellCoord);
				// A fixed z of -4.2 replaces whatever depth the sum produced, for the whole
				// flight.
				position.z = -4.2f;
				CellColorGameObject.transform.localPosition = position;
				Vector3 localScale = RenderHelper.FloatToScale(scale);
				CellColorGameObject.transform.localScale = localScale;
				CellColorGameObject.transform.localRotation = rotation;
				
				CellDotGameObject.transform.localPosition = position;
				CellDotGameObject.transform.localScale = localScale;
				CellDotGameObject.transform.localRotation = rotation;
				
				// The flying empty tile sits 0.1 behind the dot in z and shares its scale and
				// rotation.
				CellDotEmptyGameObject.transform.localPosition = position + new Vector3(0, 0, 0.1f);
				CellDotEmptyGameObject.transform.localScale = localScale;
				CellDotEmptyGameObject.transform.localRotation = rotation;
				
				
				// On landing the trail goes to DestroyTrail, the flying empty tile is hidden and
				// the crystal shadow turned off at launch returns.
				if (BlastMoveAnimator.Finished)
				{
					DestroyTrail();
					CellDotEmptyGameObject.SetActive(false);
					CellColorShadowGameObject.SetActive(true);
				}
			}
			else
			{
				// Idle: objects rest at their positions plus shift, rotated by the shake angle
				// only when shake is on.
				Quaternion rotation = Quaternion.Euler(0.0f, 0.0f, shake ? GetShakeRotation(CellCoord, time) : 0);
				CellColorGameObject.transform.localPosition = CurrentPositionColor + shiftVector;
				CellDotGameObject.transform.localPosition = CurrentPositionDot + shiftVector;
				CellMistakeGameObject.transform.localPosition = CurrentPositionMistake + shiftVector;
				
				CellColorGameObject.transform.localRotation = rotation;
				CellDotGameObject.transform.localRotation = rotation;
				CellMistakeGameObject.transform.localRotation = rotation;
			}
		}

		/// <summary>
		/// Per-cell circular offset: k = Mod(3·row + 2·col + 4, 9) − 4 sets the number of
		/// half-turns; row 1, column 2 gives Mod(11, 9) − 4 = −2, one full circle backwards. The
		/// circle is scaled by Impulse(progress) and amplitude.
		/// </summary>
		public static Vector3 Spiral(float progress, float amplitude, Index2<LevelGrid> cellCoord)
		{
			int k = Helper.Mod(cellCoord.Row * 3 + cellCoord.Column * 2 + 4, 9) - 4; // [-4 .. 4]
			return new Vector3(Mathf.Cos(progress * k * Mathf.PI), Mathf.Sin(progress * k * Mathf.PI), 0 ) * Helper.Impulse(progress) * amplitude;
		}

		/// <summary>
		/// Wobble angle in degrees, amplitude 10, with a per-cell phase; row 1, column 1 gives seed
		/// 12, so the angle is 10·sin(40·time + 12).
		/// </summary>
		public static float GetShakeRotation(Index2<LevelGrid> cellCoord, float time)
		{
			int seed = cellCoord.Row * 10 + cellCoord.Column * 2;
			float amplitude = 10.0f;
			return amplitude * Mathf.Sin(time * 40 + seed);
		}

		/// <summary>
		/// Shift of at most 0.03 on each axis, with different frequencies (45 and 60) and seeds per
		/// axis so the motion is not along one line.
		/// </summary>
		public static Vector2 GetShakeShift(Index2<LevelGrid> cellCoord, float time)
		{
			int seed1 = cellCoord.Row * 10 + cellCoord.Column * 2;
			int seed2 = cellCoord.Row * 9 + cellCoord.Column * 3;
			return new Vector2(0.03f * Mathf.Sin(time * 45 + seed1), 0.03f * Mathf.Sin(time * 60 + seed2));
		}

		/// <summary>
		/// Destroys the five cell objects; later calls do nothing.
		/// </summary>
		public void Destroy()
		{
			if (!Destroyed)
			{
				RenderHelper.DestroyGameObject(CellEmptyGameObject);
				RenderHelper.DestroyGameObject(CellColorGameObject);
				RenderHelper.DestroyGameObject(CellDotGameObject);
				RenderHelper.DestroyGameObject(CellDotEmptyGameObject);
				RenderHelper.DestroyGameObject(CellMistakeGameObject);
				Destroyed = true;
			}
		}

		/// <summary>
		/// Returns to Unknown and hides every object except the main empty tile.
		/// </summary>
		public void SetEmpty()
		{
			State = StateType.Unknown;
			
			CellColorGameObject.SetActive(false);
			CellDotGameObject.SetActive(false);
			CellDotEmptyGameObject.SetActive(false);
			CellMistakeGameObject.SetActive(false);
		}
		
		/// <summary>
		/// Only dot and mistake cells start the shrink; HideAnimator scales the color, dot and
		/// mistake objects together.
		/// </summary>
		public void HideDotIfNeed()
		{
			if (State == StateType.Dot || State == StateType.DotMistake)
			{
				HideAnimator.Start();
			}
		}

		/// <summary>
		/// Makes the cell a crystal with the show animation and no sound, unless it already shows a
		/// color.
		/// </summary>
		public void ShowColorIfNeed(Index1<PaletteSlot> paletteIndex, Color color)
		{
			if (State != StateType.Color)
			{
				SetColor(paletteIndex, true, false, color);
			}
			
		}
		
		/// <summary>
		/// color is kept for trail tinting and the sprite comes from the palette index. The closing
		/// OnUpdate with zero elapse, zero shift and no shake redraws the cell at once.
		/// </summary>
		public void SetColor(Index1<PaletteSlot> paletteIndex, bool animation, bool playSound, Color color)
		{
			Color = color;
			State = StateType.Color;
			CellColorGameObject.GetComponent<SpriteRenderer>().sprite = ResourceReferenceManager.GetCrystalSprite(paletteIndex);
			if (animation)
			{
				ShowAnimator.Start();
			}

			if (playSound)
			{
				SoundManager.Instance.Play(SoundType.CrystalOn);
			}
			
			CellColorGameObject.SetActive(true);
			CellColorShadowGameObject.SetActive(true);
			
			CellDotGameObject.SetActive(false);
			CellDotEmptyGameObject.SetActive(false);
			CellMistakeGameObject.SetActive(false);

			OnUpdate(0, 0, Vector2.zero, false);
		}

		/// <summary>
		/// Shows only the dot; Color keeps its previous value.
		/// </summary>
		public void SetDot(bool animation, bool playSound)
		{
			State = StateType.Dot;
			
			if (animation)
			{
				ShowAnimator.Start();
			}

			if (playSound)
			{
				SoundManager.Instance.Play(SoundType.DotOn);
			}
			
			CellColorGameObject.SetActive(false);
			CellDotGameObject.SetActive(true);
			CellDotEmptyGameObject.SetActive(false);
			CellMistakeGameObject.SetActive(false);
			OnUpdate(0, 0, Vector2.zero, false);
		}

		/// <summary>
		/// Shows the mistake mark with no sound.
		/// </summary>
		public void SetDotMistake(bool animation)
		{
			State = StateType.DotMistake;
			
			if (animation)
			{
				ShowAnimator.Start();
			}
			
			CellColorGameObject.SetActive(false);
			CellDotGameObject.SetActive(false);
			CellDotEmptyGameObject.SetActive(false);
			CellMistakeGameObject.SetActive(true);
			OnUpdate(0, 0, Vector2.zero, false);
		}

		/// <summary>
		/// Starts a flight from fromCellCoord to this cell. State and Color must be set before
		/// CreateTrail, which picks the parent by State and tints the trail with Color; the shadow
		/// stays off until landing.
		/// </summary>
		public BlastMoveFxObject BlastMoveColor(Index2<LevelGrid> fromCellCoord, Index1<PaletteSlot> paletteIndex, Color color, Vector3 blastVector)
		{
			Color = color;
			State = StateType.Color;
			BlastMoveStartPosition = GridHelper.ToVector3Local(fromCellCoord, 1.0f);
			BlastVector = blastVector;
			
			
			CellColorGameObject.GetComponent<SpriteRenderer>().sprite = ResourceReferenceManager.GetCrystalSprite(paletteIndex);
			BlastMoveAnimator.Start();
			CellColorGameObject.SetActive(true);
			CellColorShadowGameObject.SetActive(false);
			
			CellDotGameObject.SetActive(false);
			CellDotEmptyGameObject.SetActive(false);
			CellMistakeGameObject.SetActive(false);
			
			CreateTrail();
			OnUpdate(0, 0, Vector2.zero, false);
			return new BlastMoveFxObject(this);
		}

		/// <summary>
		/// Dot flight: the flying empty tile goes along and the trail is tinted white.
		/// </summary>
		public BlastMoveFxObject BlastMoveDot(Index2<LevelGrid> fromCellCoord, Vector3 blastVector)
		{
			Color = new Color(1, 1, 1, 1);
			State = StateType.Dot;
			BlastMoveStartPosition = GridHelper.ToVector3Local(fromCellCoord, 1.0f);
			BlastMoveAnimator.Start();
			BlastVector = blastVector;
			
			CellColorGameObject.SetActive(false);
			CellDotGameObject.SetActive(true);
			CellDotEmptyGameObject.SetActive(true);
			CellMistakeGameObject.SetActive(false);
			
			CreateTrail();
			OnUpdate(0, 0, Vector2.zero, false);
			return new BlastMoveFxObject(this);
		}

		/// <summary>
		/// While a group-completion pulse runs it overrides the caller's alpha with Impulse of its
		/// progress, which advances only through OnUpdate; the renderer is written only on change.
		/// </summary>
		public void SetColorSpecularAlpha(float colorSpecularAlpha)
		{
			if (GroupCompletionAnimator.InProgress)
			{
				ColorSpecularAlpha.Set(Helper.Impulse(GroupCompletionAnimator.Progress));
			}
			else
			{
				ColorSpecularAlpha.Set(colorSpecularAlpha);
			}
			
			if (ColorSpecularAlpha.Changed)
			{
				CellColorSpecularSpriteRenderer.color = RenderHelper.WhiteColor(ColorSpecularAlpha.CurrentValue);
			}
		}

		/// <summary>
		/// Detaches the trail so it stays in the world after landing, and arms a one-second timer
		/// that OnUpdate counts down before destroying it.
		/// </summary>
		private void DestroyTrail()
		{
			TrailDestroyTimer = 1.0f;
			NeedDestroyTrail = true;
			if (TrailGameObject != null)
			{
				TrailGameObject.transform.parent = null;
			}
		}

		/// <summary>
		/// Creates a trail only if none is held; its local z of 1.1 is relative to the crystal or
		/// dot it is parented to.
		/// </summary>
		private void CreateTrail()
		{
			if (TrailGameObject == null)
			{
				TrailGameObject = RenderHelper.CreateGameObject("Forge3d/trail_017_instance");
				if (State == StateType.Color)
				{
					TrailGameObject.transform.parent = CellColorGameObject.transform;
				}
				else
				{
					TrailGameObject.transform.parent = CellDotGameObject.transform;
				}

				TrailGameObject.transform.localPosition = new Vector3(0, 0, 1.1f);
				TrailGameObject.transform.localRotation = Quaternion.identity;

				TrailGameObject.GetComponent<TrailRenderer>().material.SetColor("_TintColor", Color);
			}
		}

		/// <summary>
		/// Starts the specular pulse that SetColorSpecularAlpha reads.
		/// </summary>
		public void StartGroupCompletionSpecular()
		{
			GroupCompletionAnimator.Start();
		}

		private enum StateType
		{
			Unknown,
			Color,
			Dot,
			DotMistake
		}

		/// <summary>
		/// After timeout the empty tile flies in from shift and Visible is set true so it fades in.
		/// </summary>
		public void ShowEmptyCell(Vector2 shift, float timeout)
		{
			ShowEmptyTimeoutAnimator.Start(timeout);
			ShowEmptyShift = shift;
		}
	}
}
