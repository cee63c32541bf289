/*
 * Builds the visual grid for a level and animates it each frame. The constructor creates one
 * render per cell, a frame for each row and column, a progress render for each color slot, a
 * background render, and the decorative frame, crosses and border lines. The Refresh methods read
 * LevelProgress and LevelData to decide what each cell shows and which color tints the eye
 * controller. OnUpdate adds up elapsed time and moves everything forward. Each cell is offset by
 * the sum of the active wave and impact modifiers, and the whole grid can shake. ShowResult later
 * zooms and moves the grid center in phases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;




namespace GameLogic
{
public class MosaicGridManager
	: IRender
{
	readonly ResourceReferenceManager ResourceReferenceManager;
	readonly SettingsManager SettingsManager;
	readonly MosaicSceneHierarchy MosaicSceneHierarchy;
	readonly MosaicEyeController MosaicEyeController;
	readonly LevelData LevelData;
	readonly LevelProgress LevelProgress;
	/// <summary>
	/// One render per grid coordinate, all created in the constructor; Destroy releases only these.
	/// </summary>
	readonly Array2<LevelGrid, MosaicCellRender> CellRender;
	readonly Array1<LevelRow, LineFrame> RowFrame;
	readonly Array1<LevelColumn, LineFrame> ColumnFrame;
	readonly PaletteData PaletteData;
	/// <summary>
	/// Holds only the outer frame's renderer, recolored from TotalVersionColor.
	/// </summary>
	readonly List<SpriteRenderer> TotalSpriteRendererList = new List<SpriteRenderer>();
	readonly List<SpriteRenderer> BorderSpriteRendererList = new List<SpriteRenderer>();
	/// <summary>
	/// Receives both the Bright and Dark renderer of every cross, so a line color change reaches
	/// whichever variant the theme shows.
	/// </summary>
	public readonly List<SpriteRenderer> CrossSpriteRendererList = new List<SpriteRenderer>();
	/// <summary>
	/// RefreshDarkTheme toggles this list and DarkGameObjectList in opposite directions.
	/// </summary>
	public readonly List<GameObject> BrightGameObjectList = new List<GameObject>();
	public readonly List<GameObject> DarkGameObjectList = new List<GameObject>();

	/// <summary>
	/// The grid center's x scale as read from the scene at construction; ShowResult computes its
	/// zoom targets from it.
	/// </summary>
	readonly float CenterStartScale;
	/// <summary>
	/// CenterPosition and CenterScale are animated values that OnUpdate writes to the grid center
	/// transform every frame.
	/// </summary>
	readonly MoveableVector3 CenterPosition = new MoveableVector3();
	readonly MoveableFloat CenterScale = new MoveableFloat(0);
	readonly LineSpecular LineSpecular;
	readonly MosaicFonRender MosaicFonRender;
	/// <summary>
	/// Active wave and impact modifiers. Their shifts are summed per cell, and expired ones are
	/// dropped at the end of OnUpdate.
	/// </summary>
	public readonly List<PositionModificator> PositionModificatorList = new List<PositionModificator>();
	readonly Array1<LevelColorSlot, ColorProgressRender> ColorProgressRender;

	readonly SimpleAnimator GridShakeAnimator = new SimpleAnimator(1);
	/// <summary>
	/// Cells flagged as shaken, passed to each cell render. The set is rebuilt only when the shake
	/// center changes.
	/// </summary>
	readonly HashSet<Index2<LevelGrid>> ShakedCellCoordList = new HashSet<Index2<LevelGrid>>();
	Index2<LevelGrid> ShakeCenterCellCoord;

	public readonly MosaicGridCanvas MosaicGridCanvas;

	/// <summary>
	/// The grid is divided into 5-cell blocks; crosses and main border lines fall on block
	/// boundaries.
	/// </summary>
	const int CrossStep = 5;

	public MosaicGridManager(ResourceReferenceManager resourceReferenceManager, IStateMachineShowTooltipPanel stateMachine, SettingsManager settingsManager, MosaicSceneHierarchy mosaicSceneHierarchy, LevelData levelData, LevelProgress levelProgress, PaletteData paletteData, MosaicEyeController mosaicEyeController)
	{
		SettingsManager = settingsManager;
		ResourceReferenceManager = resourceReferenceManager;
		MosaicEyeController = mosaicEyeController;
		MosaicSceneHierarchy = mosaicSceneHierarchy;
		PaletteData = paletteData;
		LevelData = levelData;
		LevelProgress = levelProgress;

		// Captures the scene's starting center position and scale before anything animates them,
		// so the animated values begin where the scene already is.
		CenterPosition.Set(MosaicSceneHierarchy.GridCenterGameObject.transform.localPosition);
		CenterStartScale = MosaicSceneHierarchy.GridCenterGameObject.transform.localScale.x;
		CenterScale.Set(CenterStartScale);

		LineSpecular = new LineSpecular(MosaicSceneHierarchy, LevelData);

		MosaicGridCanvas = MosaicGridCanvas.Create(stateMachine, MosaicEyeController, MosaicSceneHierarchy.GridGameObject);
		MosaicGridCanvas.SetMode(LevelProgress.ClickMode);

		CellRender = new Array2<LevelGrid, MosaicCellRender>(LevelData.LevelGrid);
		foreach (var cellCoord in CellRender.TraverseIndex())
		{
			CellRender[cellCoord] = new MosaicCellRender(resourceReferenceManager, cellCoord, mosaicEyeController, MosaicSceneHierarchy.GridGameObject);
		}

		RowFrame = new Array1<LevelRow, LineFrame>(LevelData.LevelGrid.LevelRow);
		foreach (var index in RowFrame.TraverseIndex())
		{
			RowFrame[index] = new LineFrame(LineType.Row, index.Value, MosaicSceneHierarchy.GridGameObject, MosaicEyeController);
		}

		ColumnFrame = new Array1<LevelColumn, LineFrame>(LevelData.LevelGrid.LevelColumn);
		foreach (var index in ColumnFrame.TraverseIndex())
		{
			ColumnFrame[index] = new LineFrame(LineType.Column, index.Value, MosaicSceneHierarchy.GridGameObject, MosaicEyeController);
		}

		// One progress render per color slot, tinted with the palette color that ColorCrystalArray
		// maps that slot to.
		ColorProgressRender = new Array1<LevelColorSlot, ColorProgressRender>(LevelProgress.ColorProgressList.SetInfo);
		foreach (var index in this.ColorProgressRender.TraverseIndex())
		{
			var paletteIndex = LevelData.ColorCrystalArray[index];
			var color = PaletteData.GetColor(paletteIndex);
			ColorProgressRender[index] = new ColorProgressRender(MosaicEyeController, levelProgress.ColorProgressList[index], MosaicSceneHierarchy.GridGameObject, color);
		}

		MosaicFonRender = new MosaicFonRender(MosaicSceneHierarchy.GridGameObject, levelData);

		// Runs last, once every cell and line render exists.
		GenerateCross();
	}

	public bool Destroyed
	{
		get;
		private set;
	}

	public void GenerateGroupRender()
	{
		foreach (var colorProgressRender in ColorProgressRender)
		{
			colorProgressRender.GenerateGroupRender();
		}
	}

	public void SetListener(MosaicGridCanvas.IListener listener)
	{
		MosaicGridCanvas.SetListener(listener);
	}

	/// <summary>
	/// Instantiates a cross prefab under the grid, which must have children named Bright and Dark.
	/// Both are recorded for theme switching, and both renderers are recorded for recoloring.
	/// </summary>
	void CreateCross(string prefabName, Vector3 position, Vector3 scale)
	{
		var go = RenderHelper.CreateGameObject(prefabName);
		go.transform.SetParent(MosaicSceneHierarchy.GridGameObject.transform);
		go.transform.localPosition = position;
		go.transform.localScale = scale;
		var bright = RenderHelper.GetChild(go, "Bright");
		var dark = RenderHelper.GetChild(go, "Dark");
		BrightGameObjectList.Add(bright);
		DarkGameObjectList.Add(dark);
		CrossSpriteRendererList.Add(bright.GetComponent<SpriteRenderer>());
		CrossSpriteRendererList.Add(dark.GetComponent<SpriteRenderer>());
	}

	void GenerateCross()
	{
		{
			var frame = RenderHelper.CreateGameObject("Gameplay/GridFramePref");
			frame.transform.SetParent(MosaicSceneHierarchy.GridGameObject.transform);
			// Centers the frame on the grid: for 10 rows the row coordinate is (10 - 1) / 2 = 4.5,
			// midway between cells 0 and 9.
			frame.transform.localPosition = GridHelper.ToVector3Local((LevelData.LevelGrid.RowCount - 1) / 2f, (LevelData.LevelGrid.ColumnCount - 1) / 2f, 4.1f);
			frame.transform.localScale = RenderHelper.FloatToScale(1);
			var frameSpriteRenderer = frame.GetComponent<SpriteRenderer>();
			// Sizes the frame 1.2 cells larger than the grid in each direction; AbsVector3 keeps
			// the size components positive whatever sign the axis conversion gives.
			frameSpriteRenderer.size = GridHelper.AbsVector3(GridHelper.CellCoordShiftToVector3Local(new Vector2(LevelData.LevelGrid.RowCount + 1.2f, LevelData.LevelGrid.ColumnCount + 1.2f)));
			TotalSpriteRendererList.Add(frameSpriteRenderer);
		}

		// Number of whole 5-cell blocks: 15 rows give 3, and 17 rows also give 3 because the
		// division truncates.
		int horizontalCrossCount = LevelData.LevelGrid.RowCount / CrossStep;
		int verticalCrossCount = LevelData.LevelGrid.ColumnCount / CrossStep;

		foreach (var row in Helper.Traverse(horizontalCrossCount - 1))
		{
			// (row + 1) * CrossStep - 1 is the last cell of a block: row 0 gives 4 and row 1 gives
			// 9. The piece sits at column -0.5, on the grid's edge.
			CreateCross("Gameplay/CrossHorisontalPref", GridHelper.ToVector3Local((row + 1) * CrossStep - 1, -0.5f, 0.1f), new Vector3(4.5f, 1, 1));
		}

		foreach (var column in Helper.Traverse(verticalCrossCount - 1))
		{
			CreateCross("Gameplay/CrossVerticalPref", GridHelper.ToVector3Local(-0.5f, (column + 1) * CrossStep - 1, 0.1f), new Vector3(1, 4.5f, 1));
		}

		foreach (var row in Helper.Traverse(horizontalCrossCount - 1))
		{
			foreach (var column in Helper.Traverse(verticalCrossCount - 1))
			{
				CreateCross("Gameplay/CrossCenterPref", GridHelper.ToVector3Local((row + 1) * CrossStep - 1, (column + 1) * CrossStep - 1, 0.1f), RenderHelper.FloatToScale(1));

				// The segment with column == verticalCrossCount - 2 gets the longer 4.5 scale,
				// like the edge pieces; the other segments get 4.
				var horizontalScaleX = column == verticalCrossCount - 2 ? 4.5f : 4;
				var horizontalScale = new Vector3(horizontalScaleX, 1, 1);
				CreateCross("Gameplay/CrossHorisontalPref", GridHelper.ToVector3Local((row + 1) * CrossStep - 1, (column + 1) * CrossStep, 0.1f), horizontalScale);

				var verticalScaleY = row == horizontalCrossCount - 2 ? 4.5f : 4;
				var verticalScale = new Vector3(1, verticalScaleY, 1);
				CreateCross("Gameplay/CrossVerticalPref", GridHelper.ToVector3Local((row + 1) * CrossStep, (column + 1) * CrossStep - 1, 0.1f), verticalScale);
			}
		}

		foreach (var rowLine in Helper.Traverse(LevelData.LevelGrid.RowCount + 1))
		{
			var go = rowLine % CrossStep == 0 ? RenderHelper.CreateGameObject("Gameplay/BorderLineMainHorisontalPref") : RenderHelper.CreateGameObject("Gameplay/BorderLineHorisontalPref");
			go.transform.SetParent(MosaicSceneHierarchy.GridGameObject.transform);
			go.transform.localPosition = GridHelper.ToVector3Local(rowLine - 0.5f, -0.5f, 4.0f);
			go.transform.localScale = RenderHelper.FloatToScale(1);
			BorderSpriteRendererList.Add(go.GetComponent<SpriteRenderer>());
		}

		foreach (var columnLine in Helper.Traverse(LevelData.LevelGrid.ColumnCount + 1))
		{
			var go = columnLine % CrossStep == 0 ? RenderHelper.CreateGameObject("Gameplay/BorderLineMainVerticalPref") : RenderHelper.CreateGameObject("Gameplay/BorderLineVerticalPref");
			go.transform.SetParent(MosaicSceneHierarchy.GridGameObject.transform);
			go.transform.localPosition = GridHelper.ToVector3Local(-0.5f, -0.5f + columnLine, 4.0f);
			go.transform.localScale = RenderHelper.FloatToScale(1);
			BorderSpriteRendererList.Add(go.GetComponent<SpriteRenderer>());
		}
	}

	public const float ColorSpecularPeriod = 20;
	const float SpecularCoordTimeShift = 0.2f;
	const float SpecularLength = 1.0f;

	/// <summary>
	/// Sweeps a diagonal highlight across the cells. Each step in row + column delays a cell by
	/// 0.2, and within each 20-unit period the highlight lasts only the first 1.0. For cell (3, 2)
	/// at Time 1.5, the shift is 1.0 and the phase is 0.5, giving Impulse(0.5). At Time 3 the phase
	/// is 2, which is past 1, so the result is 0.
	/// </summary>
	float GetColorSpecularAlpha(Index2<LevelGrid> coord)
	{
		var timeShift = (coord.Value1 + coord.Value2) * SpecularCoordTimeShift;
		var repeatTime = Helper.Mod(Time - timeShift, ColorSpecularPeriod);
		var normRepeatTime = repeatTime / SpecularLength;
		if (normRepeatTime > 1)
		{
			return 0;
		}
		return Helper.Impulse(normRepeatTime);
	}

	/// <summary>
	/// Time is advanced first because the specular and shake below read it. Colors are pushed to
	/// sprites only when the eye controller reports a change, not on every frame.
	/// </summary>
	public void OnUpdate(float elapse)
	{
		Time += elapse;

		MosaicGridCanvas.OnUpdate(elapse);

		CenterPosition.OnUpdate(elapse);
		CenterScale.OnUpdate(elapse);

		LineSpecular.OnUpdate(elapse);

		MosaicFonRender.OnUpdate(elapse);



		MosaicSceneHierarchy.GridCenterGameObject.transform.localPosition = CenterPosition.Current;
		MosaicSceneHierarchy.GridCenterGameObject.transform.localScale = RenderHelper.FloatToScale(CenterScale.Current);

		if (MosaicEyeController.LineColorVersion.Changed)
		{
			var color = MosaicEyeController.LineColorVersion.CurrentValue;
			foreach (var spriteRenderer in CrossSpriteRendererList)
			{
				spriteRenderer.color = color;
			}
		}

		if (MosaicEyeController.TotalVersionColor.Changed)
		{
			var color = MosaicEyeController.TotalVersionColor.CurrentValue;
			foreach (var spriteRenderer in TotalSpriteRendererList)
			{
				spriteRenderer.color = color;
			}
		}

		if (MosaicEyeController.BorderVersionColor.Changed)
		{
			var color = MosaicEyeController.BorderVersionColor.CurrentValue;
			foreach (var spriteRenderer in BorderSpriteRendererList)
			{
				spriteRenderer.color = color;
			}
		}

		GridShakeAnimator.OnUpdate(elapse);
		if (GridShakeAnimator.InProgress)
		{
			var shake = GetShakeShift(Time, GridShakeAnimator.Progress);
			// When the shake finishes, the grid goes back exactly to GridCorner so no leftover
			// offset remains; until then the offset fades with progress.
			if (GridShakeAnimator.Finished)
			{
				MosaicSceneHierarchy.GridGameObject.transform.localPosition = MosaicSceneHierarchy.GridCorner;
			}
			else
			{
				MosaicSceneHierarchy.GridGameObject.transform.localPosition = MosaicSceneHierarchy.GridCorner + shake;
			}
		}

		foreach (var pair in CellRender.TraverseWithIndex())
		{
			var cellRender = pair.Object;
			cellRender.OnUpdate(Time, elapse, GetCellPositionShift(cellRender.CellCoord), ShakedCellCoordList.Contains(cellRender.CellCoord));
			// The color specular is applied only while the grid is fully visible.
			if (MosaicEyeController.TotalVisible.IsOne())
			{
				cellRender.SetColorSpecularAlpha(GetColorSpecularAlpha(pair.Index));
			}
		}

		foreach (var frame in RowFrame)
		{
			frame.OnUpdate(elapse);
		}

		foreach (var frame in ColumnFrame)
		{
			frame.OnUpdate(elapse);
		}

		foreach (var progress in ColorProgressRender)
		{
			progress.OnUpdate(elapse);
		}

		foreach (var modificator in PositionModificatorList)
		{
			modificator.OnUpdate(elapse);
		}
		// Removal comes after every modifier has been updated for this frame.
		PositionModificatorList.RemoveAll(p => p.TimeExpired());
	}

	/// <summary>
	/// Running sum of every elapse passed to OnUpdate; it drives the specular sweep and the shake's
	/// sine waves.
	/// </summary>
	float Time;

	/// <summary>
	/// Sums the shifts of all active modifiers for one cell; with no modifiers the result is zero.
	/// </summary>
	Vector2 GetCellPositionShift(Index2<LevelGrid> cellCoord)
	{
		var result = new Vector2(0, 0);
		foreach (var modificator in PositionModificatorList)
		{
			result += modificator.GetShift(cellCoord);
		}
		return result;
	}

	/// <summary>
	/// The Destroyed flag makes repeated calls do nothing after the first.
	/// </summary>
	public void Destroy()
	{
		if (!Destroyed)
		{
			foreach (var cellRender in CellRender)
			{
				cellRender.Destroy();
			}

			Destroyed = true;
		}
	}

	/// <summary>
	/// Same order as RefreshColorProgressRender, except that every cell is forced empty instead of
	/// being read from progress.
	/// </summary>
	public void RefreshClear()
	{
		RefreshLine();

		RefreshCellsClear();

		RefreshColor();
	}

	public void RefreshColorProgressRender()
	{
		RefreshLine();

		RefreshCells();

		RefreshColor();
	}

	/// <summary>
	/// Easy mode shows monochrome; other modes tint with the palette color of the selected color
	/// slot.
	/// </summary>
	void RefreshColor()
	{
		if (LevelProgress.GameplayMode == GameplayMode.Easy)
		{
			MosaicEyeController.SetMonochrome();
		}
		else
		{
			var paletteIndex = LevelData.ColorCrystalArray.Get(LevelProgress.SelectedColorIndex);
			var color = PaletteData.GetColor(paletteIndex);
			MosaicEyeController.SetColor(color);
		}
	}

	/// <summary>
	/// Only the progress render for the selected color slot stays visible.
	/// </summary>
	void RefreshLine()
	{
		foreach (var progress in ColorProgressRender)
		{
			progress.SetVisible(progress.ColorProgress.ColorIndex.IsEqual(LevelProgress.SelectedColorIndex));
		}
	}

	void RefreshCellClear(Index2<LevelGrid> cellCoord)
	{
		CellRender.Get(cellCoord).SetEmpty();
	}

	/// <summary>
	/// Precedence is opened color, then mistake, then dot, then empty. Mistakes and dots come from
	/// the selected color's progress only. An opened cell's color comes from
	/// LevelDataFilter.GetColorVisual, not from LevelData.CellColor.
	/// </summary>
	public void RefreshCell(Index2<LevelGrid> cellCoord, bool animation, bool playSound)
	{
		MosaicCellRender render = CellRender.Get(cellCoord);
		if (LevelProgress.CellOpened.Get(cellCoord))
		{
			Index1<LevelColorSlot> colorIndex = LevelProgress.LevelDataFilter.GetColorVisual(cellCoord);
			Index1<PaletteSlot> paletteIndex = LevelData.ColorCrystalArray.Get(colorIndex);
			render.SetColor(paletteIndex, animation, playSound, PaletteData.GetColor(paletteIndex));
			return;
		}

		if (LevelProgress.ColorProgressList.Get(LevelProgress.SelectedColorIndex).CellMistake.Get(cellCoord))
		{
			render.SetDotMistake(animation);
			return;
		}

		if (LevelProgress.ColorProgressList.Get(LevelProgress.SelectedColorIndex).CellDot.Get(cellCoord))
		{
			render.SetDot(animation, playSound);
			return;
		}

		render.SetEmpty();
	}

	/// <summary>
	/// Redraws the old cell from its progress without animation or sound, then plays the move on
	/// the new cell's render. In the color case the color comes from LevelData.CellColor at the new
	/// coordinate.
	/// </summary>
	public BlastMoveFxObject BlastMove(Index2<LevelGrid> oldCellCoord, Index2<LevelGrid> newCellCoord, bool dot, Vector3 blastVector)
	{
		var render = CellRender.Get(newCellCoord);
		RefreshCell(oldCellCoord, false, false);
		if (dot)
		{
			return render.BlastMoveDot(oldCellCoord, blastVector);
		}
		else
		{
			var colorIndex = LevelData.CellColor.Get(newCellCoord);
			var paletteIndex = LevelData.ColorCrystalArray.Get(colorIndex);
			return render.BlastMoveColor(oldCellCoord, paletteIndex, PaletteData.GetColor(paletteIndex), blastVector);
		}
	}

	void RefreshCellsClear()
	{
		foreach (var cell in CellRender)
		{
			RefreshCellClear(cell.CellCoord);
		}
		RefreshColorProgress();
	}

	/// <summary>
	/// After the cells, every row and column progress render is refreshed as well.
	/// </summary>
	public void RefreshCells()
	{
		foreach (var cell in CellRender)
		{
			RefreshCell(cell.CellCoord, false, false);
		}
		RefreshColorProgress();
	}

	public void RefreshColorProgress()
	{
		foreach (var progress in ColorProgressRender)
		{
			Refresh(progress);
		}
	}

	public void Refresh(ColorProgressRender colorProgressRender)
	{
		foreach (var render in colorProgressRender.RowProgressRender)
		{
			render.Refresh();
		}
		foreach (var render in colorProgressRender.ColumnProgressRender)
		{
			render.Refresh();
		}
	}

	/// <summary>
	/// Any type other than Wave or Impact throws.
	/// </summary>
	public void AddWave(Index2<LevelGrid> cellCoord, float amplitude, PositionModificatorType positionModificatorType)
	{
		switch (positionModificatorType)
		{
		case PositionModificatorType.Wave:
			PositionModificatorList.Add(new WavePositionModificator(amplitude, cellCoord));
			break;
		case PositionModificatorType.Impact:
			PositionModificatorList.Add(new ImpactPositionModificator(amplitude, cellCoord));
			break;
		default:
			throw new Exception();
		}
	}

	public void ResetShakedCell()
	{
		// The negative center makes sure the next SetShakedCell call with a real coordinate
		// rebuilds the set.
		ShakeCenterCellCoord = new Index2<LevelGrid>(-10, -10);
		ShakedCellCoordList.Clear();
	}

	/// <summary>
	/// Calls with the same center as last time ignore shiftCellCoordList entirely. Only shifted
	/// cells that BonusAffectOnCell accepts are kept.
	/// </summary>
	public void SetShakedCell(Index2<LevelGrid> centerCellCoord, IEnumerable<IndexDelta2<LevelGrid>> shiftCellCoordList)
	{
		if (!ShakeCenterCellCoord.IsEqual(centerCellCoord))
		{
			ShakeCenterCellCoord = centerCellCoord;

			ShakedCellCoordList.Clear();
			foreach (var shift in shiftCellCoordList)
			{
				var cellCoord = centerCellCoord.Plus(shift);
				if (LevelProgress.BonusAffectOnCell(cellCoord))
				{
					ShakedCellCoordList.Add(cellCoord);
				}
			}
		}
	}

	public void AddGridShake()
	{
		GridShakeAnimator.Start();
	}

	/// <summary>
	/// Two sines of amplitude 0.03 at different frequencies, scaled by 1 - progress: at progress
	/// 0.5 the peak offset on each axis is 0.015, and at 1 it is zero.
	/// </summary>
	static Vector3 GetShakeShift(float time, float progress)
	{
		return new Vector3(0.03f * Mathf.Sin(time * 45), 0.03f * Mathf.Sin(time * 60), 0) * (1 - progress);
	}

	public void ShowGrid()
	{
		MosaicEyeController.TotalVisible.Set(true);
		MosaicEyeController.BorderVisible.Set(true);
	}

	/// <summary>
	/// Phase 1 plays a sound, reveals each cell's true color or hides dots on empty cells, zooms to
	/// CenterStartScale * 18 / RowCount at the origin over 0.5, and shows the background. For a
	/// start scale of 1 and 36 rows the target is 0.5. Phase 2 zooms to * 7 / RowCount and raises
	/// the center by 4.4 over 1. Any other phase only hides the line specular.
	/// </summary>
	public void ShowResult(int phase)
	{
		LineSpecular.SetVisible(false);

		switch (phase)
		{
		case 1:
			SoundManager.Instance.Play(DataBaseLib.SoundType.ResultFigureSound);
			foreach (var cellRender in CellRender)
			{
				var colorIndex = LevelData.CellColor[cellRender.CellCoord];

				if (GameplayHelper.IsEmptyColor(colorIndex))
				{
					cellRender.HideDotIfNeed();
				}
				else
				{
					var paletteIndex = LevelData.ColorCrystalArray[colorIndex];
					cellRender.ShowColorIfNeed(paletteIndex, PaletteData.GetColor(paletteIndex));
				}
			}
			{
				var scale = CenterStartScale * 18 / LevelProgress.LevelData.LevelGrid.RowCount;
				CenterScale.MoveToWithConstTime(scale, 0.5f, Helper.Cos);
				CenterPosition.MoveWithConstTime(new Vector3(0, 0, 0), 0.5f, Helper.Cos);
			}
			MosaicEyeController.BorderVisible.Set(false);
			MosaicFonRender.Show();
			break;
		case 2:
			var shiftY = 4.4f;
			{
				var scale = CenterStartScale * 7 / LevelProgress.LevelData.LevelGrid.RowCount;
				CenterScale.MoveToWithConstTime(scale, 1f, Helper.Cos);
				CenterPosition.MoveWithConstTime(new Vector3(0, shiftY, 0), 1f, Helper.Cos);
			}
			MosaicEyeController.BorderVisible.Set(false);
			break;
		}
	}

	/// <summary>
	/// Refreshes the group's render, then maps Count consecutive line positions starting at
	/// TruePosition to cell coordinates for the selected color and starts a specular on each. It
	/// returns the render's wave explosion.
	/// </summary>
	public IFxObject SetGroupCompletion(GroupProgress groupProgress)
	{
		var progressRender = Find(groupProgress);
		progressRender.Refresh();

		LineCellInfo lineCellInfo;
		if (groupProgress.LineType == LineType.Row)
		{
			lineCellInfo = new RowCellInfo(new Index1<LevelRow>(groupProgress.LineIndex), LevelProgress.SelectedColorIndex, LevelProgress);
		}
		else
		{
			lineCellInfo = new ColumnCellInfo(new Index1<LevelColumn>(groupProgress.LineIndex), LevelProgress.SelectedColorIndex, LevelProgress);
		}
		foreach (var index in Helper.Traverse(groupProgress.Count))
		{
			var cellCoord = lineCellInfo.GetCellCoord(groupProgress.TruePosition + index);
			var cellRender = CellRender[cellCoord];
			cellRender.StartGroupCompletionSpecular();
		}

		return progressRender.CreateWaveExplosion();
	}

	public void RemoveGroupCompletion(GroupProgress groupProgress)
	{
		Find(groupProgress).Refresh();
	}

	/// <summary>
	/// Returns the first match across the color slots and throws if no slot has one.
	/// </summary>
	public GroupProgressRender Find(GroupProgress groupProgress)
	{
		foreach (var colorProgressRender in ColorProgressRender)
		{
			var render = colorProgressRender.Find(groupProgress);
			if (render != null)
			{
				return render;
			}
		}
		throw new Exception();
	}

	public FigureFxObject SetFigureCompletion(FigureProgress figureProgress)
	{
		return new FigureFxObject(figureProgress, MosaicSceneHierarchy.GridGameObject);
	}

	public void ShowEmptyCell(Index2<LevelGrid> cellCoord, Vector2 shift, float timeout)
	{
		CellRender[cellCoord].ShowEmptyCell(shift, timeout);
	}

	public void HideAllExceptPicture()
	{
		LineSpecular.SetVisible(false);
	}

	public void ShowAll()
	{
		LineSpecular.SetVisible(true);
	}

	public void ShowLineSpecular()
	{
		LineSpecular.SetVisible(true);
	}

	/// <summary>
	/// Each cross shows exactly one of its Bright and Dark children, following the DarkTheme
	/// setting.
	/// </summary>
	public void RefreshDarkTheme()
	{
		foreach (var cellRender in CellRender)
		{
			cellRender.SetTheme(SettingsManager.DarkTheme.Value);
		}
		foreach (var go in BrightGameObjectList)
		{
			go.SetActive(!SettingsManager.DarkTheme.Value);
		}
		foreach (var go in DarkGameObjectList)
		{
			go.SetActive(SettingsManager.DarkTheme.Value);
		}
	}
}

}
