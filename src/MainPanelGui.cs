/*
 * Wraps the scene object named MainPanelGui, which holds five tooltip buttons found by child name
 * and an attention icon nested under the store button. SetListener binds each button's click to
 * the matching IListener method with the ToggleButton sound. Show runs the base show and then each
 * button's show animation, and OnUpdate advances the buttons.
 */
using DataBaseLib;
using Utils;

namespace GameLogic {
    public class MainPanelGui: AnimGameObjectGui {
        private readonly IListener Listener;

        private readonly TooltipAnimButtonGui ProfileButton;

        private readonly TooltipAnimButtonGui StoreButton;

        private readonly TooltipAnimButtonGui PlayButton;

        private readonly TooltipAnimButtonGui HelpButton;

        private readonly TooltipAnimButtonGui SettingsButton;

        private readonly ImageGui AttentionIcon;


        /// <summary>
        /// Implemented by MainMenuController, which receives each click.
        /// </summary>
        public interface IListener {
            void OnProfileButtonClick();
            void OnStoreButtonClick();
            void OnPlayButtonClick();
            void OnHelpButtonClick();
            void OnSettingsButtonClick();
        }

        /// <summary>
        /// Each child name must exist under the panel object. AttentionIcon is looked up under
        /// StoreButton rather than under the panel itself.
        /// </summary>
        private MainPanelGui(IStateMachineShowTooltipPanel stateMachine, UnityEngine.GameObject gameObject) : base(gameObject) {
            ProfileButton = new TooltipAnimButtonGui(LocalizedTextType.ProfileButton, stateMachine, GetChild("ProfileButton"));
            StoreButton = new TooltipAnimButtonGui(LocalizedTextType.StoreButton, stateMachine, GetChild("StoreButton"));
            PlayButton = new TooltipAnimButtonGui(LocalizedTextType.PlayButton, stateMachine, GetChild("PlayButton"));
            HelpButton = new TooltipAnimButtonGui(LocalizedTextType.HelpButton, stateMachine, GetChild("HelpButton"));
            SettingsButton = new TooltipAnimButtonGui(LocalizedTextType.SettingsButton, stateMachine, GetChild("SettingsButton"));
            AttentionIcon = new ImageGui(StoreButton.GetChild("AttentionIcon"));
        }

        /// <summary>
        /// The constructor is private, so this lookup by the fixed object name is the only way to
        /// create the panel.
        /// </summary>
        public static MainPanelGui Find(IStateMachineShowTooltipPanel stateMachine) {
            return new MainPanelGui(stateMachine, RenderHelper.Find("MainPanelGui"));
        }

        /// <summary>
        /// The listener's methods are bound as the click actions, and every button uses the same
        /// ToggleButton sound.
        /// </summary>
        public void SetListener(IListener listener) {
            ProfileButton.SetClickAction(listener.OnProfileButtonClick, SoundType.ToggleButton);
            StoreButton.SetClickAction(listener.OnStoreButtonClick, SoundType.ToggleButton);
            PlayButton.SetClickAction(listener.OnPlayButtonClick, SoundType.ToggleButton);
            HelpButton.SetClickAction(listener.OnHelpButtonClick, SoundType.ToggleButton);
            SettingsButton.SetClickAction(listener.OnSettingsButtonClick, SoundType.ToggleButton);
        }

        /// <summary>
        /// Only the five buttons receive frame time, and the attention icon does not.
        /// </summary>
        public void OnUpdate(float elapse) {
            ProfileButton.OnUpdate(elapse);
            StoreButton.OnUpdate(elapse);
            PlayButton.OnUpdate(elapse);
            HelpButton.OnUpdate(elapse);
            SettingsButton.OnUpdate(elapse);
        }

        /// <summary>
        /// The base show runs first so the panel object is active before the button animations are
        /// triggered.
        /// </summary>
        public override void Show() {
            base.Show();
            ProfileButton.ShowAnimation();
            StoreButton.ShowAnimation();
            PlayButton.ShowAnimation();
            HelpButton.ShowAnimation();
            SettingsButton.ShowAnimation();
        }

        /// <summary>
        /// MainMenuController.RefreshAttention decides the visibility from the current profile's
        /// bonuses and buyable items.
        /// </summary>
        public void SetAttentionVisible(bool visible) {
            AttentionIcon.SetActive(visible);
        }
    }
}
