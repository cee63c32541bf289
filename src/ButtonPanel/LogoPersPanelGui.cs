/*
 * Controls a logo screen made of three images, a character panel, a logo panel and a title text.
 * Each image is found by name across the scene, paired with its Animator and given a sprite from
 * the logo asset bundle. SetTrigger fires the same trigger on all three animators. Visibility
 * fades at speed 5 and is applied as canvas alpha in OnUpdate, which must run every frame.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
    public class LogoPersPanelGui : GameObjectGui
    {
        private readonly ImageGui PersPanel;
        private readonly Animator PersPanelAnimator;
        private readonly ImageGui LogoPanel;
        private readonly Animator LogoPanelAnimator;
        private readonly ImageGui LogoText;
        private readonly Animator LogoTextAnimator;

        private readonly MoveableBool Visible = new MoveableBool(false);

        public LogoPersPanelGui(
            AssetBundleManager assetBundleManager,
            GameObject gameObject)
            :
            base(gameObject)
        {
            // The three images are looked up by name across the scene with RenderHelper.Find
            // rather than as children of this object.
            PersPanel = new ImageGui(RenderHelper.Find("PersPanel"));
            PersPanelAnimator = RenderHelper.GetComponentReliable<Animator>(PersPanel.GameObject);

            LogoPanel = new ImageGui(RenderHelper.Find("LogoPanel"));
            LogoPanelAnimator = RenderHelper.GetComponentReliable<Animator>(LogoPanel.GameObject);

            LogoText = new ImageGui(RenderHelper.Find("LogoText"));
            LogoTextAnimator = RenderHelper.GetComponentReliable<Animator>(LogoText.GameObject);

            PersPanel.SetSprite(assetBundleManager.Load<Sprite>(AssetBundleManager.AssetType.Logo, "01_characters"));
            LogoText.SetSprite(assetBundleManager.Load<Sprite>(AssetBundleManager.AssetType.Logo, "01_title"));
            LogoPanel.SetSprite(assetBundleManager.Load<Sprite>(AssetBundleManager.AssetType.Logo, "01_logo"));

            Visible.SetSpeed(5f);
        }

        public static LogoPersPanelGui Find(AssetBundleManager assetBundleManager)
        {
            return new LogoPersPanelGui(
                assetBundleManager,
                RenderHelper.Find("LogoPersPanelGui"));
        }

        /// <summary>
        /// The same trigger goes to all three animators so they play together.
        /// </summary>
        public void SetTrigger(AnimationTriggerType type)
        {
            AnimatorHelper.SetTrigger(PersPanelAnimator, type);
            AnimatorHelper.SetTrigger(LogoPanelAnimator, type);
            AnimatorHelper.SetTrigger(LogoTextAnimator, type);
        }

        public void OnUpdate(float elapse)
        {
            Visible.OnUpdate(elapse);
            SetCanvasGroupAlpha(Visible.ValueFloat);
        }

        /// <summary>
        /// This only sets the fade target, which OnUpdate then applies over time.
        /// </summary>
        public void SetVisible(bool visible)
        {
            Visible.Set(visible);
        }
    }
}
