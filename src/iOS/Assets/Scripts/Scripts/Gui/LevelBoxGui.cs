/*
 * Draws one level button: the frame for its sublevel type, a number text, a lock, state icons, a
 * ribbon with up to three stars, and a mini picture of the level or a puzzle thumbnail. Set fills
 * it from the sublevel's data, and SetStateType and ShowStar can later change the state or star
 * count with or without animation. Lock and icon visibility are MoveableBool values that OnUpdate
 * advances each frame and turns into alpha and active flags. Ribbon and star visibility are
 * VersionBool values that trigger Animator states and switch alpha between 0 and 1. SetLevelData
 * and SetPuzzleImage choose which picture the PictureCenter shows.
 */
using DataBaseLib;
using System.Collections.Generic;
using UnityEngine;
using Utils;

namespace GameLogic
{
	public class LevelBoxGui : TooltipAnimButtonGui
	{
		readonly Animator LentaAnimator;
		readonly Animator Star1Animator;
		readonly Animator Star2Animator;
		readonly Animator Star3Animator;

		readonly GameObjectGui Star1Position;
		readonly GameObjectGui Star2Position;
		readonly GameObjectGui Star3Position;

		VersionBool LentaVisible = new VersionBool ();
		VersionBool Star1Visible = new VersionBool (false);
		VersionBool Star2Visible = new VersionBool (false);
		VersionBool Star3Visible = new VersionBool (false);

		readonly MoveableBool LockVisible = new MoveableBool (false);
		readonly MoveableBool IconSimpleCurrentVisible = new MoveableBool (false);
		readonly MoveableBool IconSimpleLockedVisible = new MoveableBool (false);
		readonly MoveableBool IconBonusCurrentVisible = new MoveableBool (false);
		readonly MoveableBool IconBonusLockedVisible = new MoveableBool (false);
		readonly MoveableBool IconPuzzleCurrentVisible = new MoveableBool (false);
		readonly MoveableBool IconPuzzleLockedVisible = new MoveableBool (false);

		readonly ILocalizer Localizer;

		readonly TextGui SublevelIndexCurrent;
		readonly TextGui SublevelIndexLocked;
		readonly ImageGui Lenta;
		readonly ImageGui Star1;
		readonly ImageGui Star2;
		readonly ImageGui Star3;
		readonly ImageGui IconSimpleCurrent;
		readonly ImageGui IconSimpleLocked;
		readonly ImageGui IconBonusCurrent;
		readonly ImageGui IconBonusLocked;
		readonly ImageGui IconPuzzleCurrent;
		readonly ImageGui IconPuzzleLocked;
		readonly GameObjectGui Frame1;
		readonly GameObjectGui Frame2;
		readonly GameObjectGui Frame3;
		readonly GameObjectGui PictureCenter;
		readonly GameObjectGui PictureCorner;
		readonly ImageGui PuzzleImage;
		readonly ImageGui Lock;

		readonly SpriteReferenceMono SpriteReferenceMono;
		readonly List<PictureColorGui> PictureColorGuiList = new List<PictureColorGui> ();

		readonly AssetBundleManager AssetBundleManager;

		SublevelType SublevelType;
		public LevelNumber LevelNumber;
		float Time;

		/// <summary>
		/// Wraps the prefab's named children, animators and SpriteReferenceMono. It then places the
		/// box at vposition under parent.
		/// </summary>
		LevelBoxGui (GameObjectGui parent, Vector2 vposition, ILocalizer localizer, IStateMachineShowTooltipPanel stateMachine, AssetBundleManager assetBundleManager, GameObject gameObject)
			: base (LocalizedTextType.LevelButton, stateMachine, gameObject)
		{
			AssetBundleManager = assetBundleManager;
			Localizer = localizer;
			Lenta = new ImageGui (GetChild ("Lenta"));
			Star1 = new ImageGui (Lenta.GetChild ("Star1"));
			Star2 = new ImageGui (Lenta.GetChild ("Star2"));
			Star3 = new ImageGui (Lenta.GetChild ("Star3"));

			IconSimpleCurrent = new ImageGui (GetChild ("IconSimpleCurrent"));
			SublevelIndexCurrent = new TextGui (IconSimpleCurrent.GetChild ("SublevelIndex"));
			IconSimpleLocked = new ImageGui (GetChild ("IconSimpleLocked"));
			SublevelIndexLocked = new TextGui (IconSimpleLocked.GetChild ("SublevelIndex"));

			IconBonusCurrent = new ImageGui (GetChild ("IconBonusCurrent"));
			IconBonusLocked = new ImageGui (GetChild ("IconBonusLocked"));

			IconPuzzleCurrent = new ImageGui (GetChild ("IconPuzzleCurrent"));
			IconPuzzleLocked = new ImageGui (GetChild ("IconPuzzleLocked"));


			Frame1 = new GameObjectGui (GetChild ("Frame1"));
			Frame2 = new GameObjectGui (GetChild ("Frame2"));
			Frame3 = new GameObjectGui (GetChild ("Frame3"));

			Lock = new ImageGui (GetChild ("Lock"));

			PictureCenter = new GameObjectGui (GetChild ("PictureCenter"));
			PictureCorner = new GameObjectGui (PictureCenter.GetChild ("PictureCorner"));
			PuzzleImage = new ImageGui (PictureCenter.GetChild ("PuzzleImage"));

			SpriteReferenceMono = GameObject.GetComponent<SpriteReferenceMono> ();


			LentaAnimator = RenderHelper.GetComponentReliable<Animator> (Lenta.GameObject);
			Star1Animator = RenderHelper.GetComponentReliable<Animator> (Star1.GameObject);
			Star2Animator = RenderHelper.GetComponentReliable<Animator> (Star2.GameObject);
			Star3Animator = RenderHelper.GetComponentReliable<Animator> (Star3.GameObject);

			Star1Position = new GameObjectGui (GetChild ("Star1Position"));
			Star2Position = new GameObjectGui (GetChild ("Star2Position"));
			Star3Position = new GameObjectGui (GetChild ("Star3Position"));

			SetVirtualPosition (vposition);
			SetParent (parent);
		}
		public static LevelBoxGui Create(ILocalizer localizer, IStateMachineShowTooltipPanel stateMachine, GameObjectGui parent, Index1<SublevelSet> index, AssetBundleManager assetBundleManager)
		{
			var gameObject = RenderHelper.CreateGameObject ("Gui/LevelBoxGui");
			var position = GetPosition (index);
			return new LevelBoxGui (parent, position, localizer, stateMachine, assetBundleManager, gameObject);
		}

		/// <summary>
		/// Splits the box's internal index into a row (index / 4) and a column (index % 4). For
		/// example, internal index 5 gives row 1, column 1. The column is interpolated across
		/// -710..710, which is half of ReferenceResolution with zero margins. The row is
		/// interpolated between TopMargin 172 and -BottomMargin -360 over RowCount 2.
		/// </summary>
		static Vector2 GetPosition (Index1<SublevelSet> index)
		{
			int verticalIndex = SetInfoHelper.SublevelSet.GetInternalIndex (index) / PositionsPerRow;
			int horizontalIndex = SetInfoHelper.SublevelSet.GetInternalIndex (index) % PositionsPerRow;

			return new Vector2 (Helper.Interpolate (horizontalIndex, PositionsPerRow, -ReferenceResolution / 2f - LeftMargin, ReferenceResolution / 2f + RightMargin), Helper.Interpolate (verticalIndex, RowCount, TopMargin, -BottomMargin)); 
		}
		const float BottomMargin = 360f;
		const float TopMargin = 172f;
		const float ReferenceResolution = 1420f;
		const float LeftMargin = 0;
		const float RightMargin = 0;
		const int PositionsPerRow = 4;
		const int RowCount = 2;
		/// <summary>
		/// Virtual size that SetLevelData fits the cell picture into, through the PictureCenter
		/// scale.
		/// </summary>
		const float PictureMaxVirtualWidth = 29f;
		const float PictureMaxVirtualHeight = 23.2f;


		/// <summary>
		/// LevelNumber and SublevelType are assigned first because ShowStar reads LevelNumber and
		/// SetStateType reads SublevelType. Exactly one of the three frames is active for the Main,
		/// Bonus and Puzzle types. Stars and state are applied with skipProcess true, so they
		/// appear without the Show animation.
		/// </summary>
		public void Set(SublevelStateType stateType, int starCount, SublevelType type, LevelNumber levelNumber)
		{
			LevelNumber = levelNumber;
			SublevelType = type;

			Frame1.SetActive (type == SublevelType.Main);
			Frame2.SetActive (type == SublevelType.Bonus);
			Frame3.SetActive (type == SublevelType.Puzzle);

			var totalLevelText = GameplayHelper.GetSublevelTotalNumber (levelNumber);
			SublevelIndexCurrent.SetText (totalLevelText);
			SublevelIndexLocked.SetText (totalLevelText);

			ShowStar (starCount, true);

			SetStateType (stateType, true);

			var tooltipText = Localizer.GetLocalizedText (LocalizedTextType.OpenLevelButton);
			// The localized template holds a {level_number} placeholder, which is replaced with
			// the same total number shown on the icons.
			tooltipText = tooltipText.Replace ("{level_number}", totalLevelText);

			SetTooltipText (tooltipText);
		}
		/// <summary>
		/// Advances every MoveableBool before reading it, so that active flags and alphas use this
		/// frame's values. Each icon object is active only while NoZero holds for its value. The
		/// ribbon and stars use their VersionBool's current value directly, as alpha 1 or 0.
		/// </summary>
		public override void OnUpdate(float elapse)
		{
			base.OnUpdate (elapse);

			LockVisible.OnUpdate (elapse);
			IconSimpleCurrentVisible.OnUpdate (elapse);
			IconSimpleLockedVisible.OnUpdate (elapse);
			IconBonusCurrentVisible.OnUpdate (elapse);
			IconBonusLockedVisible.OnUpdate (elapse);
			IconPuzzleCurrentVisible.OnUpdate (elapse);
			IconPuzzleLockedVisible.OnUpdate (elapse);

			OnUpdatePictureColorGui (elapse);

			Lock.SetActive (LockVisible.NoZero ());
			IconSimpleCurrent.SetActive (IconSimpleCurrentVisible.NoZero ());
			IconSimpleLocked.SetActive (IconSimpleLockedVisible.NoZero ());
			IconBonusCurrent.SetActive (IconBonusCurrentVisible.NoZero ());
			IconBonusLocked.SetActive (IconBonusLockedVisible.NoZero ());
			IconPuzzleCurrent.SetActive (IconPuzzleCurrentVisible.NoZero ());
			IconPuzzleLocked.SetActive (IconPuzzleLockedVisible.NoZero ());

			Lenta.SetCanvasGroupAlpha (LentaVisible.CurrentValue ? 1 : 0);
			Star1.SetCanvasGroupAlpha (Star1Visible.CurrentValue ? 1 : 0);
			Star2.SetCanvasGroupAlpha (Star2Visible.CurrentValue ? 1 : 0);
			Star3.SetCanvasGroupAlpha (Star3Visible.CurrentValue ? 1 : 0);

			// Lock and the bonus and puzzle icons are faded through a white colour with that
			// alpha. The simple icons use canvas-group alpha instead.
			Lock.SetColor (RenderHelper.WhiteColor (LockVisible.ValueFloat));
			IconSimpleCurrent.SetCanvasGroupAlpha (IconSimpleCurrentVisible.ValueFloat);
			IconSimpleLocked.SetCanvasGroupAlpha (IconSimpleLockedVisible.ValueFloat);
			IconBonusCurrent.SetColor (RenderHelper.WhiteColor (IconBonusCurrentVisible.ValueFloat));
			IconBonusLocked.SetColor (RenderHelper.WhiteColor (IconBonusLockedVisible.ValueFloat));
			IconPuzzleCurrent.SetColor (RenderHelper.WhiteColor (IconPuzzleCurrentVisible.ValueFloat));
			IconPuzzleLocked.SetColor (RenderHelper.WhiteColor (IconPuzzleLockedVisible.ValueFloat));
		}

		/// <summary>
		/// Time only accumulates from elapse and is never reset here. Each PictureColorGui receives
		/// the running total together with Over.
		/// </summary>
		void OnUpdatePictureColorGui(float elapse)
		{
			Time += elapse;

			foreach (var pictureColorGui in PictureColorGuiList) {
				pictureColorGui.OnUpdate (Time, Over);
			}
		}
			
		/// <summary>
		/// The puzzle sublevel (Sublevel == PuzzleSublevelIndex) never shows the ribbon or stars.
		/// Otherwise star 2 turns on Lenta, Star1 and Star2 and leaves Star3 off, and star 0 turns
		/// all of them off. With skipProcess, every visible part gets ShowInstantly. Without it,
		/// only parts whose value has just become true get Show, so stars already on screen do not
		/// replay.
		/// </summary>
		public void ShowStar(int star, bool skipProcess)
		{
			var isRegularSublevel = LevelNumber.Sublevel != GameplayHelper.PuzzleSublevelIndex;

			LentaVisible.Set (isRegularSublevel && star > 0);
			Star1Visible.Set (isRegularSublevel && star >= 1);
			Star2Visible.Set (isRegularSublevel && star >= 2);
			Star3Visible.Set (isRegularSublevel && star >= 3);

			if (skipProcess) {
				if (LentaVisible.CurrentValue) {
					AnimatorHelper.SetTrigger (LentaAnimator, AnimationTriggerType.ShowInstantly);
				}
				if (Star1Visible.CurrentValue) {
					AnimatorHelper.SetTrigger (Star1Animator, AnimationTriggerType.ShowInstantly);
				}
				if (Star2Visible.CurrentValue) {
					AnimatorHelper.SetTrigger (Star2Animator, AnimationTriggerType.ShowInstantly);
				}
				if (Star3Visible.CurrentValue) {
					AnimatorHelper.SetTrigger (Star3Animator, AnimationTriggerType.ShowInstantly);
				}
			} else {
				if (LentaVisible.BecomeTrue()) {
					AnimatorHelper.SetTrigger (LentaAnimator, AnimationTriggerType.Show);
				}
				if (Star1Visible.BecomeTrue()) {
					AnimatorHelper.SetTrigger (Star1Animator, AnimationTriggerType.Show);
				}
				if (Star2Visible.BecomeTrue()) {
					AnimatorHelper.SetTrigger (Star2Animator, AnimationTriggerType.Show);
				}
				if (Star3Visible.BecomeTrue()) {
					AnimatorHelper.SetTrigger (Star3Animator, AnimationTriggerType.Show);
				}
			}
		}
		/// <summary>
		/// Turns on at most one of the six icons, the one matching SublevelType and the Locked or
		/// Unlocked state. A stateType that is neither Locked nor Unlocked turns all six off. Every
		/// state except Locked makes the button available.
		/// </summary>
		public void SetStateType(SublevelStateType stateType, bool skipProcess)
		{
			LockVisible.Set (stateType == SublevelStateType.Locked, skipProcess);
			IconSimpleCurrentVisible.Set (SublevelType == SublevelType.Main && stateType == SublevelStateType.Unlocked, skipProcess);
			IconSimpleLockedVisible.Set (SublevelType == SublevelType.Main && stateType == SublevelStateType.Locked, skipProcess);
			IconBonusCurrentVisible.Set (SublevelType == SublevelType.Bonus && stateType == SublevelStateType.Unlocked, skipProcess);
			IconBonusLockedVisible.Set (SublevelType == SublevelType.Bonus && stateType == SublevelStateType.Locked, skipProcess);
			IconPuzzleCurrentVisible.Set (SublevelType == SublevelType.Puzzle && stateType == SublevelStateType.Unlocked, skipProcess);
			IconPuzzleLockedVisible.Set (SublevelType == SublevelType.Puzzle && stateType == SublevelStateType.Locked, skipProcess);

			SetAvailable (stateType != SublevelStateType.Locked);
		}
		/// <summary>
		/// Accepts only 1, 2 or 3. Any other value throws.
		/// </summary>
		public Vector3 GetStarPosition(int star)
		{
			switch (star)
			{
			case 1:
				return Star1Position.GetWorldPosition ();
			case 2:
				return Star2Position.GetWorldPosition ();
			case 3:
				return Star3Position.GetWorldPosition ();
			default:
				throw new System.Exception ();
			}
		}

		/// <summary>
		/// Loads the small puzzle background whose name is built from Helper.Digit2 of the level
		/// value, then shows it over the cell picture.
		/// </summary>
		public void SetPuzzleImage()
		{
			var sprite = AssetBundleManager.Load<Sprite> (AssetBundleManager.AssetType.PuzzleBackgroundsSmall, string.Format ("puzzle_{0}_small", Helper.Digit2 (LevelNumber.Level.Value)));
			PuzzleImage.SetSprite (sprite);

			PuzzleImage.SetActive(true);
		}

		/// <summary>
		/// Hides the puzzle thumbnail. It then adds one PictureColorGui under PictureCorner for
		/// each cell whose colour is not empty, taking the colour from ColorCrystalArray by the
		/// cell's colour index.
		/// </summary>
		public void SetLevelData(LevelData levelData)
		{
			PuzzleImage.SetActive(false);

			foreach (var cellIndex in levelData.CellColor.TraverseIndex()) 
			{
				if (GameplayHelper.NotEmptyColor (levelData.CellColor [cellIndex])) 
				{
					var cellColor = levelData.ColorCrystalArray [levelData.CellColor [cellIndex]];
					var gui = PictureColorGui.Create (SpriteReferenceMono, cellColor, PictureCorner, cellIndex);
					PictureColorGuiList.Add (gui);
				}
			}

			// Offsets the corner by half the grid minus one cell, times 10. For example, 5 columns
			// and 3 rows give (-20, 10). Then PictureCenter is scaled so the grid fits 29 by 23.2;
			// the same grid gives scale 5.8 by about 7.73.
			PictureCorner.SetVirtualPosition (new Vector2 (-(levelData.LevelGrid.ColumnCount - 1) / 2f, (levelData.LevelGrid.RowCount - 1) / 2f) * 10f);
			PictureCenter.SetScale (PictureMaxVirtualWidth / levelData.LevelGrid.ColumnCount, PictureMaxVirtualHeight / levelData.LevelGrid.RowCount);
		}
	}
}
