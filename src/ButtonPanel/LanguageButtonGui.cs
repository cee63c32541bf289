/*
 * Builds a language button that keeps its language id and index, attaches it to a parent and
 * spaces such buttons along one horizontal row.
 */
using UnityEngine;

namespace GameLogic
{
    public class LanguageButtonGui : ButtonGui
    {
        public readonly string LanguageId;
        public readonly int Index;

        public LanguageButtonGui(int index, string languageId, Vector2 position, GameObject gameObject)
            : base(gameObject)
        {
            Index = index;
            LanguageId = languageId;
            SetVirtualPosition(position);
        }

        public static LanguageButtonGui Create(int index, string languageId, Vector2 position, GameObjectGui parent)
        {
            var renderObject = RenderHelper.CreateGameObject("Gui/LanguageButtonGui");
            var languageButtonGui = new LanguageButtonGui(index, languageId, position, renderObject);
            languageButtonGui.SetParent(parent);
            return languageButtonGui;
        }

        /// <summary>
        /// Buttons sit 230 units apart on the x axis with y at zero, so index 2 gives (460, 0); the
        /// float parameter also allows fractional steps.
        /// </summary>
        public static Vector2 GetPosition(float index)
        {
            return new Vector2(230f * index, 0f);
        }
    }
}
