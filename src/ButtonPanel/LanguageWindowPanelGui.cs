/*
 * A sideways-scrolling row of language buttons, one for each entry of UsedLanguageList, each with
 * a flag sprite loaded from the asset bundles. CurrentLanguageIndex is the scroll position and
 * SelectedLanguageIndex is the highlight position. Both animate in OnUpdate, which places the
 * scroll panel and the selection frame and fades each button by its distance from the scroll
 * position. Clicking a button selects it and scrolls it to within one step of the scroll position,
 * and the arrows scroll one step at a time. OK reports the selected language id to the listener,
 * and RefreshSelectedLanguage aligns the selection with SettingsManager.LanguageId.
 */
using Utils;
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using DataBaseLib;

namespace GameLogic
{
    public class LanguageWindowPanelGui : WindowPanelGui
    {
        private readonly ILocalizer Localizer;
        private readonly SettingsManager SettingsManager;

        private readonly GameObjectGui ScrollArea;
        private readonly GameObjectGui ScrollPanel;

        private readonly AnimButtonGui LeftButton;
        private readonly AnimButtonGui RightButton;

        private readonly GameObjectGui Selection;

        private readonly AnimButtonGui OkButton;

        private readonly TextGui Caption;

        /// <summary>
        /// This is the scroll position, an index of the button at the scroll centre, and is set to
        /// 1 in the constructor. It is animated by Shift, and OnUpdate reads its float form.
        /// </summary>
        private readonly MoveableInt CurrentLanguageIndex = new MoveableInt();
        /// <summary>
        /// This is the highlight position that the Selection frame follows. It is animated toward a
        /// clicked button with MoveTo, or set directly by RefreshSelectedLanguage.
        /// </summary>
        private readonly MoveableInt SelectedLanguageIndex = new MoveableInt();
        private readonly MoveableBool LeftButtonVisible = new MoveableBool(false);
        private readonly MoveableBool RightButtonVisible = new MoveableBool(false);

        private readonly List<LanguageButtonGui> LanguageButtonGuiList = new List<LanguageButtonGui>();
        private LanguageButtonGui SelectedLanguageButtonGui;
        private IListener Listener;

        public LanguageWindowPanelGui(
            ILocalizer localizer,
            ApplicationConfig applicationConfig,
            SettingsManager settingsManager,
            AssetBundleManager assetBundleManager,
            GameObject gameObject)
            : base(gameObject)
        {
            Localizer = localizer;
            SettingsManager = settingsManager;
            ScrollArea = new GameObjectGui(GetChild("ScrollArea"));
            ScrollPanel = new GameObjectGui(ScrollArea.GetChild("ScrollPanel"));
            LeftButton = new AnimButtonGui(ScrollArea.GetChild("LeftButton"));
            RightButton = new AnimButtonGui(ScrollArea.GetChild("RightButton"));

            Selection = new GameObjectGui(ScrollPanel.GetChild("Selection"));
            OkButton = new AnimButtonGui(GetChild("OkButton"));

            Caption = new TextGui(GetChild("Caption"));

            // Each button is positioned by its index through LanguageButtonGui.GetPosition, under
            // ScrollPanel, so scrolling the panel moves every button together.
            foreach (var indexObject in applicationConfig.UsedLanguageList.TraverseWithIndex())
            {
                var languageId = indexObject.Object;
                LanguageButtonGuiList.Add(LanguageButtonGui.Create(
                    indexObject.Index, 
                    languageId, 
                    LanguageButtonGui.GetPosition(indexObject.Index), 
                    ScrollPanel));
            }

            foreach (var languageButtonGui in LanguageButtonGuiList)
            {
                // Each flag is loaded from the localization flag assets by the button's language
                // id, using the asset name "flag".
                var sprite = assetBundleManager.Load<Sprite>(
                    AssetBundleManager.AssetType.LocalizationFlag,
                    languageButtonGui.LanguageId,
                    "flag");
                languageButtonGui.SetSprite(sprite);
            }

            CurrentLanguageIndex.Set(1);
        }

        public void SetListener(IListener listener)
        {
            Listener = listener;

            LeftButton.SetClickAction(
                OnLeftClick,
                SoundType.Select2);

            RightButton.SetClickAction(
                OnRightClick,
                SoundType.Select2);

            OkButton.SetClickAction(() => OnOkClick(), SoundType.Select2);

            foreach (var languageButtonGui in LanguageButtonGuiList)
            {
                // The button is copied into a local so each click lambda keeps its own button.
                var languageButtonGuiLocal = languageButtonGui;
                languageButtonGui.SetClickAction(() => OnLanguageClick(languageButtonGuiLocal), SoundType.Select2);
            }
        }

        public void RefreshLocalization()
        {
            Caption.SetText(Localizer.GetLocalizedText(LocalizedTextType.LanguageSelectSceneCaption));
            OkButton.SetText(Localizer.GetLocalizedText(LocalizedTextType.NotificationCommon01));
        }

        /// <summary>
        /// Enumerable.First throws if the settings language has no button. The scroll position is
        /// then stepped one index at a time until the selection is within one step. For example,
        /// with scroll at 1 and the selection at 5, it steps to 2, 3 and 4, then stops because 5
        /// minus 4 is 1.
        /// </summary>
        public void RefreshSelectedLanguage()
        {
            SelectedLanguageButtonGui = LanguageButtonGuiList.First(l =>
                l.LanguageId == SettingsManager.LanguageId.Value);
            SelectedLanguageIndex.Set(SelectedLanguageButtonGui.Index);
            while (SelectedLanguageIndex.CurrentInt - CurrentLanguageIndex.CurrentInt > 1)
            {
                CurrentLanguageIndex.Set(CurrentLanguageIndex.CurrentInt + 1);
            }
            while (SelectedLanguageIndex.CurrentInt - CurrentLanguageIndex.CurrentInt < -1)
            {
                CurrentLanguageIndex.Set(CurrentLanguageIndex.CurrentInt - 1);
            }
            RefreshButtonVisible();
        }

        /// <summary>
        /// The highlight animates toward the clicked button. The scroll then moves through the same
        /// bounded OnRightClick and OnLeftClick steps the arrows use, one step per call.
        /// </summary>
        private void OnLanguageClick(LanguageButtonGui languageButtonGui)
        {
            SelectedLanguageButtonGui = languageButtonGui;

            SelectedLanguageIndex.MoveTo(
                languageButtonGui.Index,
                moveSpeed: 1f,
                func: Helper.Slow,
                speedUp: true);

            while (SelectedLanguageButtonGui.Index - CurrentLanguageIndex.CurrentInt > 1)
            {
                OnRightClick();
            }
            while (SelectedLanguageButtonGui.Index - CurrentLanguageIndex.CurrentInt < -1)
            {
                OnLeftClick();
            }
        }

        private void OnOkClick()
        {
            Listener.OnSelectLanguage(SelectedLanguageButtonGui.LanguageId);
        }

        private void OnLeftClick()
        {
            if (CanMoveLeft())
            {
                CurrentLanguageIndex.Shift(-1, 1f, Helper.Slow);
                RefreshButtonVisible();
            }
        }

        private void OnRightClick()
        {
            if (CanMoveRight())
            {
                CurrentLanguageIndex.Shift(1, 1f, Helper.Slow);
                RefreshButtonVisible();
            }
        }

        /// <summary>
        /// Scrolling left is allowed only while the scroll position is above 1.
        /// </summary>
        private bool CanMoveLeft()
        {
            return CurrentLanguageIndex.CurrentInt > 1;
        }

        /// <summary>
        /// This holds while the scroll position is at most Count minus 3. For example, with 6
        /// buttons, a scroll at 3 may step to 4, but 4 minus 6 is -2, so it stops there.
        /// </summary>
        private bool CanMoveRight()
        {
            return CurrentLanguageIndex.CurrentInt - LanguageButtonGuiList.Count < -2;
        }

        /// <summary>
        /// The arrows fade and lose interactivity when their move is blocked. A language button is
        /// clickable only within 2 of the scroll position, so with scroll 3 the indices 1 to 5 are
        /// clickable.
        /// </summary>
        private void RefreshButtonVisible()
        {
            var canMoveLeft = CanMoveLeft();
            var canMoveRight = CanMoveRight();
            LeftButtonVisible.Set(canMoveLeft);
            LeftButton.SetInteractable(canMoveLeft);
            RightButtonVisible.Set(canMoveRight);
            RightButton.SetInteractable(canMoveRight);

            foreach (var languageButtonGui in LanguageButtonGuiList)
            {
                var interactable = Math.Abs(languageButtonGui.Index - CurrentLanguageIndex.CurrentInt) <= 2;
                languageButtonGui.SetInteractable(interactable);
            }
        }

        /// <summary>
        /// This returns early once the base fade is fully zero, so hidden windows skip all the
        /// carousel animation.
        /// </summary>
        public override void OnUpdate(float elapse)
        {
            base.OnUpdate(elapse);
            if (VisibleValue.IsZero())
            {
                return;
            }

            LeftButtonVisible.OnUpdate(elapse);
            RightButtonVisible.OnUpdate(elapse);
            LeftButton.OnUpdate(elapse);
            RightButton.OnUpdate(elapse);
            CurrentLanguageIndex.OnUpdate(elapse);
            SelectedLanguageIndex.OnUpdate(elapse);
            Selection.SetVirtualPosition(LanguageButtonGui.GetPosition(SelectedLanguageIndex.CurrentFloat));
            Selection.SetCanvasGroupAlpha(GetAlpha(SelectedLanguageIndex.CurrentFloat));
            // With more than three buttons the panel scrolls by the animated scroll position.
            // Otherwise it stays fixed at minus half of Count minus 1, for example -1 for three
            // buttons.
            if (LanguageButtonGuiList.Count > 3)
            {
                ScrollPanel.SetVirtualPosition(LanguageButtonGui.GetPosition(-CurrentLanguageIndex.CurrentFloat));
            }
            else
            {
                ScrollPanel.SetVirtualPosition(LanguageButtonGui.GetPosition(-(LanguageButtonGuiList.Count - 1f) / 2f));
            }
            OkButton.OnUpdate(elapse);

            LeftButton.SetCanvasGroupAlpha(LeftButtonVisible.ValueFloat);
            RightButton.SetCanvasGroupAlpha(RightButtonVisible.ValueFloat);

            foreach (var languageButtonGui in LanguageButtonGuiList)
            {
                languageButtonGui.SetCanvasGroupAlpha(GetAlpha(languageButtonGui.Index));
            }
        }

        /// <summary>
        /// The result depends on the distance from the scroll position. It is 1 below distance 1,
        /// blends from 1 toward 0.3 over distances 1 to 2, blends from 0.3 toward 0 over 2 to 2.4,
        /// and is 0 beyond that.
        /// </summary>
        public float GetAlpha(float index)
        {
            var alpha = Mathf.Abs(index - CurrentLanguageIndex.CurrentFloat);
            if (alpha < 1f)
            {
                return 1f;
            }
            else if (alpha < 2f)
            {
                return Helper.Interpolate(Helper.BackInterpolate(alpha, 1f, 2f), 1f, 0.3f);
            }
            else if (alpha < 2.4f)
            {
                return Helper.Interpolate(Helper.BackInterpolate(alpha, 2f, 2.4f), 0.3f, 0f);
            }
            return 0f;
        }

        /// <summary>
        /// This is implemented by the owner, which receives the id of the language chosen when OK
        /// is clicked.
        /// </summary>
        public interface IListener
        {
            void OnSelectLanguage(string languageId);
        }
    }
}
