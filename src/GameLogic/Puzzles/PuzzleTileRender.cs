/*
 * One textured quad of a puzzle, either a tile or the background, parented to the puzzle root. The
 * constructor loads the prefab and the level's picture from the asset bundles, tints it, and puts
 * it at its cell with unit scale. Afterwards the Set methods change the transform and the stored
 * Current values together. That lets the grid manager's picking read position and scale without
 * touching the transform.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
    public interface IPuzzleTileRender {
        GameObject GameObject { get; }
        Vector3 CurrentPosition { get; }
        Quaternion CurrentRotation { get; }
        Vector3 CurrentScale { get; }
    }

    // A quad showing one piece of the level's picture (or the whole picture as the background).
    public class PuzzleTileRender : IPuzzleTileRender {
        public enum PrefabType {
            Simple,
            Background,
        }

        public enum MaterialType {
            Unlit,
            Alpha,
            Blue,
        }

        /// <summary>
        /// The tint for MaterialType.Blue; the other material types stay white.
        /// </summary>
        static readonly Color BlueColor = new Color(0.45f, 0.6f, 1f, 1f);

        // The piece shown; the additional tile of puzzle 5 changes it.
        public Index2<RightCoord> RightCoord;

        /// <summary>
        /// The material comes from Renderer.material, which is a per-object instance, so texture
        /// scale, offset and colour changes affect this quad only.
        /// </summary>
        readonly Material TileMaterial;

        public PuzzleTileRender(GameObject puzzleGameObject, Index2<RightCoord> rightCoord, Index1<LevelSet> levelIndex, PrefabType prefabType, MaterialType materialType, AssetBundleManager assetBundleManager) {
            RightCoord = rightCoord;
            GameObject = RenderHelper.CreateGameObject(prefabType == PrefabType.Simple ? "Puzzle/PuzzleTilePref" : "Puzzle/PuzzleBackgroundPref");
            GameObject.transform.SetParent(puzzleGameObject.transform);
            // Tile names carry the row and then the column, e.g. Tile_1_2.
            GameObject.name = prefabType == PrefabType.Simple ? string.Format("Tile_{0}_{1}", rightCoord.Value1, rightCoord.Value2) : "Background";
            TileMaterial = GameObject.GetComponent<Renderer>().material;
            // The picture is chosen by the level index, formatted through Helper.Digit2.
            TileMaterial.mainTexture = assetBundleManager.Load<Texture2D>(AssetBundleManager.AssetType.PuzzleBackgrounds, string.Format("puzzle_{0}", Helper.Digit2(levelIndex.Value)));
            TileMaterial.SetColor("_Color", materialType == MaterialType.Blue ? BlueColor : Color.white);
            CurrentRotation = Quaternion.identity;
            GameObject.transform.localRotation = CurrentRotation;
            SetCurrentScale(RenderHelper.FloatToScale(1f));
            // Tiles sit at depth 0.5; CreateBackground then moves the background to depth 2.
            SetCurrentPosition(PuzzleHelper.GetPositionLocal(rightCoord, 0.5f));
        }

        public GameObject GameObject { get; private set; }
        public Vector3 CurrentPosition { get; private set; }
        public Quaternion CurrentRotation { get; private set; }
        public Vector3 CurrentScale { get; private set; }

        /// <summary>
        /// Position and scale must change only through these setters, so that the Current values
        /// always match the transform.
        /// </summary>
        public void SetCurrentPosition(Vector3 position) {
            CurrentPosition = position;
            GameObject.transform.localPosition = position;
        }

        public void SetCurrentScale(Vector3 scale) {
            CurrentScale = scale;
            GameObject.transform.localScale = scale;
        }

        public void SetColliderEnabled(bool enabled) {
            GameObject.GetComponent<Collider>().enabled = enabled;
        }

        public void SetTextureScaleOffset(Vector2 scale, Vector2 offset) {
            TileMaterial.mainTextureScale = scale;
            TileMaterial.mainTextureOffset = offset;
        }
    }
}
