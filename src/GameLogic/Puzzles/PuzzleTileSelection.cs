/*
 * Creates the frame from a prefab under the puzzle object and fades it with a MoveableBool at
 * speed 5. Show and Hide only set the fade's target. OnUpdate advances the fade and copies the
 * tile's current position, rotation and scale, with z replaced. It then tints the material with
 * the alpha scaled by the fade and keeps the object active only while Visible.NoZero() holds.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
    // A frame that follows the selected tile.
    public class PuzzleTileSelection {
        public static readonly Color GreenColor = new Color(0.3f, 0.9f, 0.3f, 1f);

        readonly GameObject GameObject;
        readonly Material Material;
        readonly MoveableBool Visible = new MoveableBool(false);
        /// <summary>
        /// Hide leaves the tile in place, so the frame keeps following it while it fades out.
        /// </summary>
        IPuzzleTileRender Tile;
        float Z;

        public PuzzleTileSelection(GameObject puzzleGameObject) {
            GameObject = RenderHelper.CreateGameObject("Puzzle/PuzzleTileSelectionPref");
            GameObject.transform.SetParent(puzzleGameObject.transform);
            GameObject.name = "Selection";
            // Renderer.material returns this renderer's own material instance, so the tint touches
            // only this frame.
            Material = GameObject.GetComponent<Renderer>().material;
            Visible.SetSpeed(5f);
            GameObject.SetActive(false);
            // White is the default; both grid managers set it to green.
            Color = Color.white;
        }

        public Color Color { get; set; }

        public void Show(IPuzzleTileRender tile, float z) {
            Tile = tile;
            Z = z;
            Visible.Set(true);
        }

        public void Hide() {
            Visible.Set(false);
        }

        public void OnUpdate(float elapse) {
            Visible.OnUpdate(elapse);
            if (Tile != null) {
                Vector3 position = Tile.CurrentPosition;
                position.z = Z;
                GameObject.transform.localPosition = position;
                GameObject.transform.localRotation = Tile.CurrentRotation;
                GameObject.transform.localScale = Tile.CurrentScale;
            }
            Material.SetColor("_Color", new Color(Color.r, Color.g, Color.b, Color.a * Visible.ValueFloat));
            GameObject.SetActive(Visible.NoZero());
        }
    }
}
