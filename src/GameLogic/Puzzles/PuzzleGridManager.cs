/*
 * Places the puzzle grid in the scene and maps the mouse onto its tiles. The constructor builds a
 * root object, scaled and moved so that the grid, at one local unit per cell, fills part of the
 * screen around its centre. Tiles and the background are children of that root, so all their
 * positions are in cell units. Subclasses supply the per-frame update and the tiles through
 * TraversePuzzleTile, which mouse picking walks. Destroy removes the root together with everything
 * under it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;

namespace GameLogic
{
    public interface IPuzzleGridManager {
        void OnUpdate(float elapse);
        void Destroy();
    }

    public abstract class PuzzleGridManager<TProgress, TTile> : IPuzzleGridManager where TProgress : class, IPuzzleProgress where TTile : class, IPuzzleTileRender {
        /// <summary>
        /// The share of the screen's smaller world side that the grid's longer side takes.
        /// </summary>
        const float ScreenPart = 0.7f;
        /// <summary>
        /// The background's local depth, behind the tiles, which PuzzleTileRender places at 0.5.
        /// </summary>
        const float BackgroundZ = 2f;

        protected readonly TProgress PuzzleProgress;
        protected readonly GameObject PuzzleGameObject;
        readonly AssetBundleManager AssetBundleManager;

        // The grid is centred on the screen and fills ScreenPart of its smaller side.
        protected PuzzleGridManager(TProgress puzzleProgress, AssetBundleManager assetBundleManager) {
            PuzzleProgress = puzzleProgress;
            AssetBundleManager = assetBundleManager;
            StartSettings startSettings = puzzleProgress.StartSettings;
            Camera camera = Camera.main;
            // The screen corners are projected 10 units in front of the camera to measure the
            // visible world area.
            Vector3 screenMin = camera.ScreenToWorldPoint(new Vector3(0f, 0f, 10f));
            Vector3 screenMax = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 10f));
            // Example: a world screen 16 by 10 and a grid of 3 rows by 4 columns give a scale of
            // 10 * 0.7 / 4 = 1.75 per cell.
            float scale = Mathf.Min(screenMax.x - screenMin.x, screenMax.y - screenMin.y) * ScreenPart / Mathf.Max(startSettings.Row, startSettings.Column);
            // The centre of the cells in local units. Cell (r, c) sits at (c, -r), so 3 rows by 4
            // columns have their centre at (1.5, -1, 0).
            Vector3 gridCenter = new Vector3((startSettings.Column - 1) / 2f, -(startSettings.Row - 1) / 2f, 0f);
            Vector3 screenCenter = (screenMin + screenMax) / 2f;
            PuzzleGameObject = new GameObject("Puzzle");
            PuzzleGameObject.transform.localScale = RenderHelper.FloatToScale(scale);
            // Subtracting the scaled grid centre puts it on the screen's centre; z is set to 0
            // instead of the projected depth.
            PuzzleGameObject.transform.localPosition = new Vector3(screenCenter.x, screenCenter.y, 0f) - gridCenter * scale;
        }

        public abstract void OnUpdate(float elapse);

        protected abstract IEnumerable<TTile> TraversePuzzleTile();

        public void Destroy() {
            RenderHelper.DestroyGameObject(PuzzleGameObject);
        }

        // The whole picture behind the grid.
        protected PuzzleTileRender CreateBackground<T>(T setInfo, PuzzleTileRender.MaterialType materialType, Index1<LevelSet> levelIndex) where T : SetInfo2<T> {
            var background = new PuzzleTileRender(PuzzleGameObject, new Index2<RightCoord>(0, 0), levelIndex, PuzzleTileRender.PrefabType.Background, materialType, AssetBundleManager);
            // Centred on the cells in the same way as gridCenter, with one unit per cell, so it
            // covers the whole grid.
            background.SetCurrentPosition(new Vector3((setInfo.ColumnCount - 1) / 2f, -(setInfo.RowCount - 1) / 2f, BackgroundZ));
            background.SetCurrentScale(new Vector3(setInfo.ColumnCount, setInfo.RowCount, 1f));
            return background;
        }

        // The tile shows its own piece of the picture.
        protected void SetScaleOffset(PuzzleTileRender tile) {
            StartSettings startSettings = PuzzleProgress.StartSettings;
            // The texture scale is one cell of the picture, and the offset counts rows from the
            // bottom, hence 1 - (row + 1) / rows. Example: row 0 of 3 and column 2 of 4 give a
            // scale of (0.25, 0.33) and an offset of (0.5, 0.67).
            tile.SetTextureScaleOffset(
                new Vector2(1f / startSettings.Column, 1f / startSettings.Row),
                new Vector2((float)tile.RightCoord.Value2 / startSettings.Column, 1f - (tile.RightCoord.Value1 + 1f) / startSettings.Row));
        }

        // The nearest tile under the mouse (the camera looks along +z).
        public TTile GetSelectedPuzzleTile(Camera camera) {
            Vector3 mousePosition = GetMousePosition(camera, 0f);
            // Only active tiles count, and the smallest z, the one closest to the camera, wins;
            // the result is null when no tile contains the point.
            return TraversePuzzleTile()
                .Where(tile => tile.GameObject.activeInHierarchy && Contains(tile, mousePosition))
                .OrderBy(tile => tile.CurrentPosition.z)
                .FirstOrDefault();
        }

        static bool Contains(IPuzzleTileRender tile, Vector3 positionLocal) {
            // The bounds test compares x and y against the tile's centre and half its scale, with
            // edges included; depth is ignored.
            return Mathf.Abs(positionLocal.x - tile.CurrentPosition.x) <= tile.CurrentScale.x / 2f
                && Mathf.Abs(positionLocal.y - tile.CurrentPosition.y) <= tile.CurrentScale.y / 2f;
        }

        // The mouse in the puzzle's local space, at depth z.
        public Vector3 GetMousePosition(Camera camera, float z) {
            // The point is converted into the root's local space, so its x and y are in cell
            // units.
            Vector3 positionLocal = PuzzleGameObject.transform.InverseTransformPoint(camera.ScreenToWorldPoint(Input.mousePosition));
            positionLocal.z = z;
            return positionLocal;
        }
    }
}
