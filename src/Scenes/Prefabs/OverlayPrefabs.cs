/*
 * Builds the three overlay prefabs, each through EngineLoop.BuildPrefab, and returns the overlay
 * component on the new root. Each root is a RectTransform object whose children are placed in
 * local units above the root's origin. Their references go into the overlay components' private
 * fields by name through SceneBuilder.SetField. Buttons and Title also get a Tweener; Progress
 * does not. The Button and Label helpers give every button and label in these overlays the same
 * size and pointer settings.
 */
using CIG.Translation;
using Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Prefabs
{
    /// <summary>
    /// The overlays OverlayManager floats over a building, on the island's world-space overlay
    /// canvas, placed at the building's front corner: the buttons of a tapped building (info,
    /// move, upgrade, demolish; Building wires their clicks), its title, and the progress bar of a
    /// construction, upgrade or demolition. Only the buttons catch the pointer.
    /// </summary>
    public static class OverlayPrefabs
    {
        /// <summary>
        /// Each overlay button is a square of this size, in the canvas's local units.
        /// </summary>
        private const float ButtonSize = 70f;

        public static OverlayButtons Buttons()
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                GameObject go = new GameObject("OverlayButtons", typeof(RectTransform));
                OverlayButtons buttons = go.AddComponent<OverlayButtons>();
                // The four buttons form an arc: the outer pair sits at x ±120, y 150, and the
                // inner pair at x ±40, a bit higher at y 180.
                SceneBuilder.SetField(buttons, "_infoButton", Button(go, "InfoButton", new Vector2(-120f, 150f)));
                SceneBuilder.SetField(buttons, "_moveButton", Button(go, "MoveButton", new Vector2(-40f, 180f)));
                SceneBuilder.SetField(buttons, "_upgradeButton", Button(go, "UpgradeButton", new Vector2(40f, 180f)));
                SceneBuilder.SetField(buttons, "_demolishButton", Button(go, "DemolishButton", new Vector2(120f, 150f)));
                SceneBuilder.SetField(buttons, "_tweener", go.AddComponent<Tweener>());
                return go;
            });
            return prefab.GetComponent<OverlayButtons>();
        }

        public static OverlayTitle Title()
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                GameObject go = new GameObject("OverlayTitle", typeof(RectTransform));
                OverlayTitle title = go.AddComponent<OverlayTitle>();
                // The subtitle sits 25 below the title, just over the 24-unit height that Label
                // gives each line.
                SceneBuilder.SetField(title, "_title", Label(go, "Title", new Vector2(0f, 260f)));
                SceneBuilder.SetField(title, "_subtitle", Label(go, "Subtitle", new Vector2(0f, 235f)));
                SceneBuilder.SetField(title, "_tweener", go.AddComponent<Tweener>());
                return go;
            });
            return prefab.GetComponent<OverlayTitle>();
        }

        public static OverlayProgress Progress()
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                GameObject go = new GameObject("OverlayProgress", typeof(RectTransform));
                OverlayProgress progress = go.AddComponent<OverlayProgress>();
                GameObject bar = SceneBuilder.Child(go, "ProgressBar");
                bar.transform.localPosition = new Vector3(0f, 110f, 0f);
                ((RectTransform)bar.transform).sizeDelta = new Vector2(120f, 16f);
                SceneBuilder.SetField(progress, "_progressBar", bar.AddComponent<Slider>());
                SceneBuilder.SetField(progress, "_timeLeftLabel", Label(go, "TimeLeft", new Vector2(0f, 130f)));
                return go;
            });
            return prefab.GetComponent<OverlayProgress>();
        }

        private static OverlayButton Button(GameObject parent, string name, Vector2 position)
        {
            Button button = SceneBuilder.Button(parent, name, null);
            RectTransform rect = (RectTransform)button.transform;
            rect.localPosition = position;
            rect.sizeDelta = new Vector2(ButtonSize, ButtonSize);
            // The OverlayButton is added on the Button's own object, and that component, not the
            // Button, is what the overlay keeps.
            return button.gameObject.AddComponent<OverlayButton>();
        }

        private static LocalizedText Label(GameObject parent, string name, Vector2 position)
        {
            LocalizedText label = SceneBuilder.Label(parent, name);
            label.transform.localPosition = position;
            ((RectTransform)label.transform).sizeDelta = new Vector2(200f, 24f);
            // The labels are not raycast targets, so a tap on text passes through to whatever lies
            // under it.
            label.GetComponent<Text>().raycastTarget = false;
            return label;
        }
    }
}
