/*
 * A paged help panel. The constructor binds child objects of the scene object found by name and
 * creates one page view and one clickable dot for each index of HelpPageSet. It then assigns
 * localized text keys to each page's numbered slots. The arrow buttons and the dots change
 * CurrentPageIndex and call Refresh, which shows only the matching page and marks the matching
 * dot. Refresh then calls RefreshPanel, which shows or hides the arrow panels. SetListener must be
 * called before any button reacts to clicks. OnUpdate must run every frame to advance the fade and
 * the children, because Show and Hide only set the target visibility.
 */
using System;
using UnityEngine;
using Utils;
using DataBaseLib;

namespace GameLogic
{
    public class HelpPanelGui : GameObjectGui
    {
        private readonly ILocalizer Localizer;

        private readonly GameObjectGui InfoPanel;
        private readonly GameObjectGui CenterPanel;

        private readonly AnimGameObjectGui LeftPanel;
        private readonly AnimGameObjectGui RightPanel;

        private readonly TooltipAnimButtonGui LeftButton;
        private readonly TooltipAnimButtonGui RightButton;

        private readonly GameObjectGui CaptionFrame;
        private readonly TextGui Caption;

        private readonly TooltipAnimButtonGui OkButton;

        private readonly Array1<HelpPageSet, PageGui> PageGui;

        private readonly Array1<HelpPageSet, PageDotGui> PageDot;

        /// <summary>
        /// These hold the last computed arrow visibility. RefreshPanel sets them and then acts on
        /// BecomeTrue and BecomeFalse to show or hide the arrow panels.
        /// </summary>
        private VersionBool LeftVisible = new VersionBool(false);
        private VersionBool RightVisible = new VersionBool(false);

        /// <summary>
        /// This drives the whole panel's canvas alpha in OnUpdate and is faded at speed 3. Its bool
        /// value also gates both arrows, so no arrow shows while the panel is hidden.
        /// </summary>
        private readonly MoveableBool VisibleValue = new MoveableBool(false);
        /// <summary>
        /// Refresh moves this toward the current page number over a constant time of 1, using
        /// Helper.Cos as the curve.
        /// </summary>
        private readonly MoveableFloat CurrentPageFloat = new MoveableFloat(1f);
        /// <summary>
        /// The panel starts on page 1, the first page filled in the constructor.
        /// </summary>
        private Index1<HelpPageSet> CurrentPageIndex = new Index1<HelpPageSet>(1);

        /// <summary>
        /// This constructor is private, so instances come from Find, which supplies the scene
        /// object named HelpPanelGui.
        /// </summary>
        private HelpPanelGui(
            IStateMachineShowTooltipPanel stateMachine,
            GameObject gameObject,
            ILocalizer localizer)
            :
            base(gameObject)
        {
            Localizer = localizer;

            InfoPanel = new GameObjectGui(GetChild("InfoPanel"));
            CenterPanel = new GameObjectGui(InfoPanel.GetChild("CenterPanel"));

            LeftPanel = new AnimGameObjectGui(GetChild("LeftPanel"));
            LeftButton = new TooltipAnimButtonGui(
                LocalizedTextType.FrameToolTip13,
                stateMachine,
                LeftPanel.GetChild("LeftButton"));

            RightPanel = new AnimGameObjectGui(GetChild("RightPanel"));
            RightButton = new TooltipAnimButtonGui(
                LocalizedTextType.FrameToolTip12,
                stateMachine,
                RightPanel.GetChild("RightButton"));

            CaptionFrame = new TextGui(CenterPanel.GetChild("CaptionFrame"));
            Caption = new TextGui(CaptionFrame.GetChild("Caption"));

            OkButton = new TooltipAnimButtonGui(
                LocalizedTextType.FrameToolTip11,
                stateMachine,
                InfoPanel.GetChild("OkButton"));

            // Dots use the same set info as the pages, so every page index has a dot. The scene
            // must contain a child named "PageDot_" plus each index.
            PageDot = new Array1<HelpPageSet, PageDotGui>(SetInfoHelper.HelpPageSet);
            foreach (var index in PageDot.TraverseIndex())
            {
                PageDot[index] = new PageDotGui(InfoPanel.GetChild("PageDot_" + index));
            }

            // Each page view looks up a child named "Page_" plus its index under InfoPanel and
            // receives the localizer so it can resolve its own texts.
            PageGui = new Array1<HelpPageSet, PageGui>(SetInfoHelper.HelpPageSet);
            foreach (var index in PageGui.TraverseIndex())
            {
                PageGui[index] = new PageGui(
                    localizer,
                    InfoPanel.GetChild("Page_" + index));
            }

            {
                // Each block fills the numbered text slots of one page, starting at slot 1. Pages
                // hold from one slot (page 5) to four, and the keys are not in numeric order
                // across pages (for example, HelpPanel27 sits in page 2's fourth slot).
                var pageGui = PageGui[new Index1<HelpPageSet>(1)];
                pageGui.SetPanelText(1, LocalizedTextType.HelpPanel07);
                pageGui.SetPanelText(2, LocalizedTextType.HelpPanel08);
                pageGui.SetPanelText(3, LocalizedTextType.HelpPanel09);
            }

            {
                var pageGui = PageGui[new Index1<HelpPageSet>(2)];
                pageGui.SetPanelText(1, LocalizedTextType.HelpPanel10);
                pageGui.SetPanelText(2, LocalizedTextType.HelpPanel11);
                pageGui.SetPanelText(3, LocalizedTextType.HelpPanel12);
                pageGui.SetPanelText(4, LocalizedTextType.HelpPanel27);
            }

            {
                var pageGui = PageGui[new Index1<HelpPageSet>(3)];
                pageGui.SetPanelText(1, LocalizedTextType.HelpPanel13);
                pageGui.SetPanelText(2, LocalizedTextType.HelpPanel14);
                pageGui.SetPanelText(3, LocalizedTextType.HelpPanel15);
                pageGui.SetPanelText(4, LocalizedTextType.HelpPanel16);
            }

            {
                var pageGui = PageGui[new Index1<HelpPageSet>(4)];
                pageGui.SetPanelText(1, LocalizedTextType.HelpPanel17);
                pageGui.SetPanelText(2, LocalizedTextType.HelpPanel18);
                pageGui.SetPanelText(3, LocalizedTextType.HelpPanel19);
                pageGui.SetPanelText(4, LocalizedTextType.HelpPanel20);
            }

            {
                var pageGui = PageGui[new Index1<HelpPageSet>(5)];
                pageGui.SetPanelText(1, LocalizedTextType.HelpPanel21);
            }

            {
                var pageGui = PageGui[new Index1<HelpPageSet>(6)];
                pageGui.SetPanelText(1, LocalizedTextType.HelpPanel22);
                pageGui.SetPanelText(2, LocalizedTextType.HelpPanel23);
                pageGui.SetPanelText(3, LocalizedTextType.HelpPanel24);
                pageGui.SetPanelText(4, LocalizedTextType.HelpPanel25);
            }

            {
                var pageGui = PageGui[new Index1<HelpPageSet>(7)];
                pageGui.SetPanelText(1, LocalizedTextType.HelpPanel26);
                pageGui.SetPanelText(2, LocalizedTextType.HelpPanel28);
            }

            {
                var pageGui = PageGui[new Index1<HelpPageSet>(8)];
                pageGui.SetPanelText(1, LocalizedTextType.HelpPanel29);
                pageGui.SetPanelText(2, LocalizedTextType.HelpPanel30);
                pageGui.SetPanelText(3, LocalizedTextType.HelpPanel31);
                pageGui.SetPanelText(4, LocalizedTextType.HelpPanel32);
            }

            {
                var pageGui = PageGui[new Index1<HelpPageSet>(9)];
                pageGui.SetPanelText(1, LocalizedTextType.HelpPanel33);
                pageGui.SetPanelText(2, LocalizedTextType.HelpPanel34);
                pageGui.SetPanelText(3, LocalizedTextType.HelpPanel35);
            }

            // This sets the fade speed used when Show or Hide changes the visibility target.
            VisibleValue.SetSpeed(3f);

            // This selects page 1 and dot 1. Because VisibleValue starts false, both arrow checks
            // come out false here.
            Refresh();
        }

        /// <summary>
        /// This sets the caption from the current language and asks every page to reload its slot
        /// texts.
        /// </summary>
        public void RefreshLocalization()
        {
            Caption.SetText(Localizer.GetLocalizedText(LocalizedTextType.HelpSceneCaption));
            foreach (var pageGui in PageGui)
            {
                pageGui.RefreshLocalization();
            }
        }

        public static HelpPanelGui Find(IStateMachineShowTooltipPanel stateMachine, ILocalizer localizer)
        {
            return new HelpPanelGui(
                stateMachine,
                RenderHelper.Find("HelpPanelGui"),
                localizer);
        }

        /// <summary>
        /// The arrows and dots are handled inside this class, and only the OK button is forwarded
        /// to the listener.
        /// </summary>
        public void SetListener(HelpPanelGui.IListener listener)
        {
            LeftButton.SetClickAction(
                OnLeftButtonClick,
                SoundType.Select2);

            RightButton.SetClickAction(
                OnRightButtonClick,
                SoundType.Select2);

            OkButton.SetClickAction(
                listener.OnHelpOkButtonClick,
                SoundType.Select2);

            foreach (var pair in PageDot.TraverseWithIndex())
            {
                // The index is copied into a local so each dot's lambda keeps its own page index.
                var index = pair.Index;
                pair.Object.SetClickAction(
                    () => OnDotButtonClick(index),
                    SoundType.Select2);
            }
        }

        /// <summary>
        /// The movable values are advanced before the alpha is applied, so the alpha reflects this
        /// frame. InfoPanel is deactivated once the fade reaches zero, which disables the pages and
        /// buttons inside it.
        /// </summary>
        public void OnUpdate(float elapse)
        {
            VisibleValue.OnUpdate(elapse);
            CurrentPageFloat.OnUpdate(elapse);

            LeftButton.OnUpdate(elapse);
            RightButton.OnUpdate(elapse);
            OkButton.OnUpdate(elapse);

            foreach (var pageDot in PageDot)
            {
                pageDot.OnUpdate(elapse);
            }

            foreach (var pageGui in PageGui)
            {
                pageGui.OnUpdate(elapse);
            }

            SetCanvasGroupAlpha(VisibleValue.ValueFloat);
            InfoPanel.SetActive(VisibleValue.NoZero());
        }

        /// <summary>
        /// This only sets the fade target. RefreshPanel then recomputes the arrows from
        /// VisibleValue.ValueBool.
        /// </summary>
        public void Show()
        {
            VisibleValue.Set(true);
            RefreshPanel();
        }

        public void Hide()
        {
            VisibleValue.Set(false);
            RefreshPanel();
        }

        /// <summary>
        /// Paging stops at the first page with no wraparound. For example, page 3 goes to page 2,
        /// while on MinIndex nothing changes and Refresh is skipped.
        /// </summary>
        public void OnLeftButtonClick()
        {
            if (CompareHelper.Greater(CurrentPageIndex, PageGui.SetInfo.MinIndex))
            {
                CurrentPageIndex = CurrentPageIndex.Plus(-1);
                Refresh();
            }
        }

        /// <summary>
        /// This mirrors OnLeftButtonClick, stopping at MaxIndex.
        /// </summary>
        public void OnRightButtonClick()
        {
            if (CompareHelper.Less(CurrentPageIndex, PageGui.SetInfo.MaxIndex))
            {
                CurrentPageIndex = CurrentPageIndex.Plus(1);
                Refresh();
            }
        }

        /// <summary>
        /// The index comes from the PageDot traversal in SetListener, so it is within the page set.
        /// </summary>
        public void OnDotButtonClick(Index1<HelpPageSet> index)
        {
            CurrentPageIndex = index;
            Refresh();
        }

        /// <summary>
        /// The left arrow shows while the panel is visible and not on the first page, and the right
        /// arrow while it is not on the last. For example, on page 1 of 9 only the right arrow
        /// shows, and on page 9 only the left one does. Show and Hide run only when a value
        /// changes.
        /// </summary>
        public void RefreshPanel()
        {
            LeftVisible.Set(LeftArrowPanelVisible());
            RightVisible.Set(RightArrowPanelVisible());

            if (LeftVisible.BecomeTrue())
            {
                LeftPanel.Show();
                LeftButton.ShowAnimation();
            }

            if (LeftVisible.BecomeFalse())
            {
                LeftPanel.Hide();
            }

            if (RightVisible.BecomeTrue())
            {
                RightPanel.Show();
                RightButton.ShowAnimation();
            }

            if (RightVisible.BecomeFalse())
            {
                RightPanel.Hide();
            }
        }

        /// <summary>
        /// Exactly one page is made visible and one dot gets true as its second argument: those
        /// whose index equals CurrentPageIndex.
        /// </summary>
        public void Refresh()
        {
            foreach (var pair in PageGui.TraverseWithIndex())
            {
                pair.Object.SetVisible(pair.Index == CurrentPageIndex);
            }

            foreach (var pair in PageDot.TraverseWithIndex())
            {
                pair.Object.SetCurrent(true, pair.Index == CurrentPageIndex, false);
            }

            CurrentPageFloat.MoveToWithConstTime(CurrentPageIndex.Value, 1f, Helper.Cos);
            RefreshPanel();
        }

        /// <summary>
        /// This is false while the panel is hidden or when the current page equals MinIndex.
        /// </summary>
        private bool LeftArrowPanelVisible()
        {
            return VisibleValue.ValueBool &&
                   CompareHelper.NotEqual(CurrentPageIndex, PageGui.SetInfo.MinIndex);
        }

        /// <summary>
        /// This is false while the panel is hidden or when the current page equals MaxIndex.
        /// </summary>
        private bool RightArrowPanelVisible()
        {
            return VisibleValue.ValueBool &&
                   CompareHelper.NotEqual(CurrentPageIndex, PageGui.SetInfo.MaxIndex);
        }

        /// <summary>
        /// This is implemented by the owner to react to the OK button, since closing the panel is
        /// left to the owner.
        /// </summary>
        public interface IListener
        {
            void OnHelpOkButtonClick();
        }
    }
}
