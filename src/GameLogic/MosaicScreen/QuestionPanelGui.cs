/*
 * Has four parts, of which ShowPart makes exactly one active: the pre-dialog offer, the question,
 * and the good and bad result messages. ShowQuestion loads the question from the database and
 * deals its answers to the answer buttons in random order. AnswerGuiMap records which button shows
 * which answer, so later calls can address answers by their data index rather than by button. The
 * Closed flag lets the OK and close buttons end a shown question only once. SetListener has to be
 * called before any answer is clicked, because answer clicks read the Listener field.
 */
using System.Collections.Generic;
using System.Linq;
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic
{
	// After the last life: the offer of a question (PreDialog), the question with its answers in shuffled order, and the result message.
	public class QuestionPanelGui : WindowPanelGui
	{
		public interface IListener
		{
			void OnAnswerClick(Index1<AnswerSet> index);
			void OnQuestionOkButtonClick();
			void OnQuestionPreDialogCancel();
			void OnQuestionPreDialogOk();
			void OnQuestionGoodResultClose();
			void OnQuestionBadResultClose();
		}

		private readonly ILocalizer Localizer;
		private readonly DataBase DataBase;
		/// <summary>
		/// One generator for the panel's lifetime, used only to shuffle answers.
		/// </summary>
		private readonly System.Random Random = new System.Random();

		private readonly GameObjectGui PreDialog;
		private readonly ButtonGui PreDialogOkButton;
		private readonly ButtonGui PreDialogCancelButton;
		private readonly GameObjectGui Question;
		private readonly TextGui QuestionText;
		private readonly List<AnswerGui> AnswerGuiList;
		private readonly ButtonGui OkButton;
		private readonly GameObjectGui GoodResult;
		private readonly GameObjectGui BadResult;
		private readonly ButtonGui GoodResultCloseButton;
		private readonly ButtonGui BadResultCloseButton;

		// the answer of the data that each button shows
		private readonly Dictionary<Index1<AnswerSet>, AnswerGui> AnswerGuiMap = new Dictionary<Index1<AnswerSet>, AnswerGui>();
		/// <summary>
		/// Read when an answer is clicked, not when the answer's click action is set.
		/// </summary>
		private IListener Listener;
		/// <summary>
		/// Cleared by each ShowQuestion and set by the first Close.
		/// </summary>
		private bool Closed;

		private QuestionPanelGui(ILocalizer localizer, DataBase dataBase, GameObject gameObject)
			: base(gameObject)
		{
			Localizer = localizer;
			DataBase = dataBase;
			PreDialog = new GameObjectGui(GetChild("PreDialog"));
			PreDialogOkButton = new ButtonGui(PreDialog.GetChild("OkButton"));
			PreDialogCancelButton = new ButtonGui(PreDialog.GetChild("CancelButton"));
			Question = new GameObjectGui(GetChild("Question"));
			QuestionText = new TextGui(Question.GetChild("Text"));
			// Creates one button wrapper per member of AnswerSet, bound to the child Answer_
			// followed by the member's value.
			AnswerGuiList = SetInfoHelper.AnswerSet.Select(index => new AnswerGui(Question.GetChild("Answer_" + index.Value))).ToList();
			OkButton = new ButtonGui(Question.GetChild("OkButton"));
			GoodResult = new GameObjectGui(GetChild("GoodResult"));
			BadResult = new GameObjectGui(GetChild("BadResult"));
			GoodResultCloseButton = new ButtonGui(GoodResult.GetChild("CloseButton"));
			BadResultCloseButton = new ButtonGui(BadResult.GetChild("CloseButton"));
		}

		public static QuestionPanelGui Find(ILocalizer localizer, DataBase dataBase)
		{
			return new QuestionPanelGui(localizer, dataBase, RenderHelper.Find("QuestionPanelGui"));
		}

		public void SetListener(IListener listener)
		{
			Listener = listener;
			PreDialogOkButton.SetClickAction(() =>
			{
				// Only the pre-dialog part is hidden, and the panel itself stays visible for the
				// question that follows.
				PreDialog.SetActive(false);
				listener.OnQuestionPreDialogOk();
			});
			PreDialogCancelButton.SetClickAction(() =>
			{
				// Cancel hides the whole panel.
				Hide();
				listener.OnQuestionPreDialogCancel();
			});
			OkButton.SetClickAction(() => Close(listener.OnQuestionOkButtonClick));
			GoodResultCloseButton.SetClickAction(() => Close(listener.OnQuestionGoodResultClose));
			BadResultCloseButton.SetClickAction(() => Close(listener.OnQuestionBadResultClose));
		}

		// The OK button and the result message both end the question: only the first click counts.
		private void Close(System.Action action)
		{
			if (!Closed)
			{
				Closed = true;
				action();
			}
		}

		// On every show, so that a language chosen during the game applies.
		private void RefreshLocalization()
		{
			new TextGui(PreDialog.GetChild("Text")).SetText(Localizer.GetLocalizedText(LocalizedTextType.QuestionPreDialog));
			new TextGui(GoodResult.GetChild("Text")).SetText(Localizer.GetLocalizedText(LocalizedTextType.QuestionGoodResult));
			new TextGui(BadResult.GetChild("Text")).SetText(Localizer.GetLocalizedText(LocalizedTextType.QuestionBadResult));
		}

		public void ShowPreDialog()
		{
			ShowPart(PreDialog);
		}

		public void ShowQuestion(QuestionNumber questionNumber)
		{
			var questionTable = DataBase.GetLevel(questionNumber.LevelIndex).GetQuestion(questionNumber.QuestionIndex);
			QuestionText.SetText(questionTable.Question);

			// Sorting by a fresh random key for each answer shuffles the answers.
			var answerIndexList = SetInfoHelper.AnswerSet.OrderBy(index => Random.Next()).ToList();
			AnswerGuiMap.Clear();
			// Zip pairs the shuffled answer indexes with the buttons in their fixed order, so
			// button i gets the i-th shuffled answer.
			foreach (var pair in answerIndexList.Zip(AnswerGuiList, (index, gui) => new { index, gui }))
			{
				var answerIndex = pair.index;
				AnswerGuiMap[answerIndex] = pair.gui;
				pair.gui.Set(questionTable.GetAnswer(answerIndex));
				// The lambda captures the per-iteration local answerIndex, so each button reports
				// its own answer.
				pair.gui.SetClickAction(() => Listener.OnAnswerClick(answerIndex));
			}
			OkButton.SetActive(false);
			// Reopens the question to Close, so the first OK or close click after this call is
			// handled.
			Closed = false;
			ShowPart(Question);
		}

		public void SetAnswerSelected(Index1<AnswerSet> answerIndex)
		{
			// Throws KeyNotFoundException if ShowQuestion has not filled the map for this answer.
			AnswerGuiMap[answerIndex].SetSelected(true);
		}

		public void SetAnswerState(Index1<AnswerSet> answerIndex, AnswerGui.StateType stateType)
		{
			AnswerGuiMap[answerIndex].SetState(stateType);
		}

		public void ShowResult()
		{
			// The OK button is hidden by ShowQuestion and appears only here.
			OkButton.SetActive(true);
		}

		public void ShowResultMessage(bool correct)
		{
			// This does not go through ShowPart, so the question part stays active under the
			// message.
			GoodResult.SetActive(correct);
			BadResult.SetActive(!correct);
		}

		public void Hide()
		{
			SetVisible(false);
		}

		private void ShowPart(GameObjectGui part)
		{
			RefreshLocalization();
			// Every part other than the requested one is deactivated.
			foreach (var gui in new[] { PreDialog, Question, GoodResult, BadResult })
			{
				gui.SetActive(gui == part);
			}
			SetVisible(true);
		}
	}
}
