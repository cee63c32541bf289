/*
 * Each subclass of FxProcess records in readonly fields what the mosaic screen needs for one
 * effect, while the order of effects comes from StartAfter on the base class. Constructors that
 * take a GroupType hand it to the base, so MoveResult.TraverseFxProcess(group) can select those
 * processes. The others stay in GroupType.None. Classes with no fields carry nothing but their
 * runtime type and their dependencies.
 */
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic
{
	// The effects that LevelProgress asks of the mosaic screen; each keeps the values of its arguments that the screen reads.

	public class StartMosaicFxProcess : FxProcess
	{
	}

	/// <summary>
	/// Carries no fields; like every empty class here, it holds only its runtime type and the
	/// dependencies set through StartAfter.
	/// </summary>
	public class RestartMosaicFxProcess : FxProcess
	{
	}

	public class MosaicSetStateFxProcess : FxProcess
	{
		/// <summary>
		/// An enum value, so it is copied at construction, and a later change of state in
		/// LevelProgress leaves it as it was.
		/// </summary>
		public readonly LevelProgress.StateType State;

		public MosaicSetStateFxProcess(LevelProgress.StateType state)
		{
			State = state;
		}
	}

	public class MosaicSetStarCountFxProcess : FxProcess
	{
		/// <summary>
		/// The star count is an int copied at creation, so it does not follow later changes.
		/// </summary>
		public readonly int StarCount;

		public MosaicSetStarCountFxProcess(int starCount)
		{
			StarCount = starCount;
		}
	}

	public class ShowCellFxProcess : FxProcess
	{
	}

	public class ShowGridFxProcess : FxProcess
	{
	}

	public class ShowMessageFxProcess : FxProcess
	{
		public enum MessageType
		{
			MessageBox,
			Text
		}

		public readonly MessageType Type;
		/// <summary>
		/// The text is named by a LocalizedTextType value rather than held as a string.
		/// </summary>
		public readonly LocalizedTextType LocalizedTextType;

		public ShowMessageFxProcess(MessageType type, LocalizedTextType localizedTextType)
		{
			Type = type;
			LocalizedTextType = localizedTextType;
		}
	}

	public class SwitchColorFxProcess : FxProcess
	{
		public readonly Index1<LevelColorSlot> ColorIndex;

		/// <summary>
		/// The group goes to the FxProcess constructor, so MoveResult.TraverseFxProcess(group) can
		/// pick this process out; processes built without a group stay in GroupType.None.
		/// </summary>
		public SwitchColorFxProcess(Index1<LevelColorSlot> colorIndex, bool instantly, GroupType group) : base(group)
		{
			ColorIndex = colorIndex;
		}
	}

	public class SetColorButtonFlashFxProcess : FxProcess
	{
		// Nothing: no colour button flashes.
		public readonly Maybe<Index1<LevelColorSlot>> ColorIndex;

		/// <summary>
		/// A Just value names the one colour slot whose button should flash.
		/// </summary>
		public SetColorButtonFlashFxProcess(Maybe<Index1<LevelColorSlot>> colorIndex)
		{
			ColorIndex = colorIndex;
		}
	}

	public class ColorCompleteFxProcess : FxProcess
	{
		public readonly Index1<LevelColorSlot> ColorIndex;

		/// <summary>
		/// Passes its group on to the base in the same way as SwitchColorFxProcess.
		/// </summary>
		public ColorCompleteFxProcess(Index1<LevelColorSlot> colorIndex, GroupType group) : base(group)
		{
			ColorIndex = colorIndex;
		}
	}

	public class RefreshCellFxProcess : FxProcess
	{
		public readonly Index2<LevelGrid> CellCoord;
		public readonly bool Animation;
		public readonly bool PlaySound;

		/// <summary>
		/// Animation and PlaySound are independent flags, so any of their four combinations can be
		/// asked for; the group goes to the base.
		/// </summary>
		public RefreshCellFxProcess(Index2<LevelGrid> cellCoord, bool animation, bool playSound, GroupType group) : base(group)
		{
			CellCoord = cellCoord;
			Animation = animation;
			PlaySound = playSound;
		}
	}

	public class UseEyeBonusFxProcess : FxProcess
	{
		public readonly Index2<LevelGrid> CellCoord;

		public UseEyeBonusFxProcess(Index2<LevelGrid> cellCoord)
		{
			CellCoord = cellCoord;
		}
	}

	public class AddWaveFxProcess : FxProcess
	{
		public readonly Index2<LevelGrid> CellCoord;
		public readonly float Amplitude;
		public readonly PositionModificatorType PositionModificatorType;

		public AddWaveFxProcess(Index2<LevelGrid> cellCoord, float amplitude, PositionModificatorType positionModificatorType)
		{
			CellCoord = cellCoord;
			Amplitude = amplitude;
			PositionModificatorType = positionModificatorType;
		}
	}

	public class AddExplosionFxProcess : FxProcess
	{
		public readonly Index2<LevelGrid> CellCoord;
		public readonly ExplosionType ExplosionType;

		public AddExplosionFxProcess(Index2<LevelGrid> cellCoord, ExplosionType explosionType)
		{
			CellCoord = cellCoord;
			ExplosionType = explosionType;
		}
	}

	public class AddGridShakeFxProcess : FxProcess
	{
	}

	// The Fill bonus: an arc from the previous cell to the newly opened one.
	public class AddElectroFxProcess : FxProcess
	{
		public readonly Index2<LevelGrid> FromCellCoord;
		public readonly Index2<LevelGrid> ToCellCoord;

		public AddElectroFxProcess(Index2<LevelGrid> fromCellCoord, Index2<LevelGrid> toCellCoord)
		{
			FromCellCoord = fromCellCoord;
			ToCellCoord = toCellCoord;
		}
	}

	public class BlastMoveFxProcess : FxProcess
	{
		/// <summary>
		/// FromCellCoord may equal ToCellCoord, since BlastMove sends a crystal or dot back to its
		/// own cell when there is nowhere else to go.
		/// </summary>
		public readonly Index2<LevelGrid> FromCellCoord;
		public readonly Index2<LevelGrid> ToCellCoord;
		/// <summary>
		/// True for a dot and false for a crystal, as with the dot flag of BlastMove.
		/// </summary>
		public readonly bool Dot;
		/// <summary>
		/// Vector3 is a struct, so the vector is copied here, and later changes to the caller's
		/// value do not reach it.
		/// </summary>
		public readonly Vector3 BlastVector;

		public BlastMoveFxProcess(Index2<LevelGrid> fromCellCoord, Index2<LevelGrid> toCellCoord, bool dot, Vector3 blastVector, GroupType group) : base(group)
		{
			FromCellCoord = fromCellCoord;
			ToCellCoord = toCellCoord;
			Dot = dot;
			BlastVector = blastVector;
		}
	}

	public class GroupCompleteFxProcess : FxProcess
	{
		/// <summary>
		/// GroupProgress is a class, so this holds a reference to the live clue, not a copy; its
		/// own Completed may change after this process is built, while the Completed field below
		/// keeps the value given here.
		/// </summary>
		public readonly GroupProgress GroupProgress;
		public readonly bool Completed;

		public GroupCompleteFxProcess(GroupProgress groupProgress, bool completed)
		{
			GroupProgress = groupProgress;
			Completed = completed;
		}
	}

	public class FigureCompleteFxProcess : FxProcess
	{
		/// <summary>
		/// Also a reference, so the figure's CellCoordList and FigureCircuitList boundary loops are
		/// reachable through it.
		/// </summary>
		public readonly FigureProgress FigureProgress;

		public FigureCompleteFxProcess(FigureProgress figureProgress, bool completed)
		{
			FigureProgress = figureProgress;
		}
	}

	public class RefreshBonusFxProcess : FxProcess
	{
		public readonly BonusType BonusType;
		public readonly BonusState BonusState;

		/// <summary>
		/// The group goes to the base, as in the other constructors that take one.
		/// </summary>
		public RefreshBonusFxProcess(BonusType bonusType, BonusState bonusState, bool animated, GroupType group) : base(group)
		{
			BonusType = bonusType;
			BonusState = bonusState;
		}
	}

	public class RefreshBonusSelectionFxProcess : FxProcess
	{
		public readonly BonusType BonusType;

		public RefreshBonusSelectionFxProcess(BonusType bonusType)
		{
			BonusType = bonusType;
		}
	}

	// A counter of the top panel: Heart (lives) or Money.
	public class RefreshPanelFxProcess : FxProcess
	{
		public readonly BonusType BonusType;
		/// <summary>
		/// The counter value to show, such as the number of lives when BonusType is Heart.
		/// </summary>
		public readonly int Value;

		public RefreshPanelFxProcess(BonusType bonusType, int value, bool animated, GroupType group) : base(group)
		{
			BonusType = bonusType;
			Value = value;
		}
	}

	// A bonus flies from the opened cell to its panel.
	public class PickBonusFxProcess : FxProcess
	{
		public readonly Index2<LevelGrid> CellCoord;
		public readonly BonusType BonusType;

		public PickBonusFxProcess(Index2<LevelGrid> cellCoord, BonusType bonusType, int money)
		{
			CellCoord = cellCoord;
			BonusType = bonusType;
		}
	}

	public class ShowGridResultFxProcess : FxProcess
	{
		public readonly int Phase;

		public ShowGridResultFxProcess(int phase)
		{
			Phase = phase;
		}
	}

	public class PlayMusicFxProcess : FxProcess
	{
		public readonly MusicType MusicType;

		public PlayMusicFxProcess(MusicType musicType)
		{
			MusicType = musicType;
		}
	}

	public class GameWinFxProcess : FxProcess
	{
		public readonly int StarCount;
		/// <summary>
		/// Both totals are kept rather than their difference; with MoneyBefore 120 and MoneyAfter
		/// 170, the gain is 50.
		/// </summary>
		public readonly int MoneyBefore;
		public readonly int MoneyAfter;
		public readonly bool ExistMoneyReward;

		public GameWinFxProcess(int starCount, int moneyBefore, int moneyAfter, bool existMoneyReward)
		{
			StarCount = starCount;
			MoneyBefore = moneyBefore;
			MoneyAfter = moneyAfter;
			ExistMoneyReward = existMoneyReward;
		}
	}

	public class GameLoseFxProcess : FxProcess
	{
	}

	public class FireworksFxProcess : FxProcess
	{
	}

	public class ShowQuestionPreDialogFxProcess : FxProcess
	{
	}

	public class ShowQuestionFxProcess : FxProcess
	{
		public readonly QuestionNumber QuestionNumber;

		public ShowQuestionFxProcess(QuestionNumber questionNumber)
		{
			QuestionNumber = questionNumber;
		}
	}

	public class QuestionSetButtonSelectedFxProcess : FxProcess
	{
		/// <summary>
		/// Indexes the answer buttons of the question panel, each of them an AnswerGui.
		/// </summary>
		public readonly Index1<AnswerSet> AnswerIndex;

		public QuestionSetButtonSelectedFxProcess(Index1<AnswerSet> answerIndex)
		{
			AnswerIndex = answerIndex;
		}
	}

	public class QuestionSetButtonStateFxProcess : FxProcess
	{
		public readonly Index1<AnswerSet> AnswerIndex;
		/// <summary>
		/// One of AnswerGui.StateType; AnswerGui.SetState turns on the Correct or Incorrect child,
		/// or neither for Normal.
		/// </summary>
		public readonly AnswerGui.StateType State;

		public QuestionSetButtonStateFxProcess(Index1<AnswerSet> answerIndex, AnswerGui.StateType state)
		{
			AnswerIndex = answerIndex;
			State = state;
		}
	}

	// Shows the OK button; whether the answer was right is told by QuestionResultMessageFxProcess.
	public class QuestionResultFxProcess : FxProcess
	{
		public QuestionResultFxProcess(bool correct)
		{
		}
	}

	public class QuestionResultMessageFxProcess : FxProcess
	{
		public readonly bool Correct;

		public QuestionResultMessageFxProcess(bool correct)
		{
			Correct = correct;
		}
	}

	/// <summary>
	/// Empty like the other marker classes, so only its type and its dependencies are carried.
	/// </summary>
	public class HideQuestionFxProcess : FxProcess
	{
	}
}
