using CIG.Translation;
using Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// The pieces every popup is made of: its view under the canvas (a black overlay behind a
    /// window), its state under the machine, and labelled buttons, images and containers.
    /// </summary>
    internal static class PopupParts
    {
        /// <summary>
        /// The view's root under the canvas. With an overlay, its first child is the full-screen
        /// "BlackOverlay" button wired to the view's OnBlackOverlayClicked; popups that leave the
        /// island usable behind them (placing a building, laying roads) have none.
        /// </summary>
        public static T View<T>(GameSceneContext context, string name, bool overlay = true) where T : PopupBaseView
        {
            GameObject root = SceneBuilder.Child(context.Canvas, name);
            T view = root.AddComponent<T>();
            if (overlay)
            {
                Button blackOverlay = SceneBuilder.Button(root, "BlackOverlay", view.OnBlackOverlayClicked);
                blackOverlay.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.6f);
            }
            return view;
        }

        /// <summary>
        /// The popup's window, in front of the overlay, with the tweener of the view's open and
        /// close animation (short, as nothing is drawn).
        /// </summary>
        public static GameObject Window(PopupBaseView view)
        {
            GameObject window = SceneBuilder.Child(view.gameObject, "Window");
            SceneBuilder.SetField(view, "_tweener", Tweener(window, 0.1f));
            return window;
        }

        /// <summary>
        /// The state as a child of the machine, pointing at its view.
        /// </summary>
        public static T State<T>(GameSceneContext context, GUIView view) where T : State
        {
            GameObject stateObject = new GameObject(typeof(T).Name);
            stateObject.transform.SetParent(context.Machine.transform, false);
            T state = stateObject.AddComponent<T>();
            SceneBuilder.SetField(state, "_view", view);
            return state;
        }

        /// <summary>
        /// A label showing the translation of a key (none when key is null).
        /// </summary>
        public static LocalizedText Label(GameObject parent, string name, string key = null)
        {
            LocalizedText label = SceneBuilder.Label(parent, name);
            if (key != null)
            {
                label.LocalizedString = Localization.Key(key);
            }
            return label;
        }

        /// <summary>
        /// A button with a "Text" label child showing the key's translation.
        /// </summary>
        public static Button Button(GameObject parent, string name, UnityAction onClick, string key)
        {
            Button button = SceneBuilder.Button(parent, name, onClick);
            button.GetComponent<Image>().sprite = SceneBuilder.Sprite(name);
            Label(button.gameObject, "Text", key);
            return button;
        }

        /// <summary>
        /// The popup's close button, wired to the view's OnCloseClicked.
        /// </summary>
        public static Button CloseButton(GameObject window, PopupBaseView view)
        {
            Button button = SceneBuilder.Button(window, "CloseButton", view.OnCloseClicked);
            button.GetComponent<Image>().sprite = SceneBuilder.Sprite("close_button");
            return button;
        }

        public static Image Image(GameObject parent, string name)
        {
            Image image = SceneBuilder.Child(parent, name).AddComponent<Image>();
            image.sprite = SceneBuilder.Sprite(name);
            return image;
        }

        public static GameObject Container(GameObject parent, string name, bool active = true)
        {
            GameObject container = SceneBuilder.Child(parent, name);
            container.SetActive(active);
            return container;
        }

        /// <summary>
        /// A "*" mark, such as the selected look of a tab or tool.
        /// </summary>
        public static GameObject Mark(GameObject parent, string name, bool active)
        {
            LocalizedText mark = SceneBuilder.Label(parent, name);
            mark.LocalizedString = Localization.Literal("*");
            mark.gameObject.SetActive(active);
            return mark.gameObject;
        }

        public static Tweener Tweener(GameObject target, float seconds)
        {
            Tweener tweener = target.AddComponent<Tweener>();
            SceneBuilder.SetField(tweener, "_animationTime", seconds);
            return tweener;
        }

        /// <summary>
        /// The root of a prefab (built inside EngineLoop.BuildPrefab) with its component.
        /// </summary>
        public static T PrefabRoot<T>(string name) where T : Component
        {
            GameObject root = new GameObject(name, typeof(RectTransform));
            return root.AddComponent<T>();
        }

        /// <summary>
        /// Makes an object a button: an image and a Button wired to the handler.
        /// </summary>
        public static Button MakeButton(GameObject go, UnityAction onClick)
        {
            Image image = go.GetComponent<Image>();
            if (image == null)
            {
                image = go.AddComponent<Image>();
            }
            image.sprite = SceneBuilder.Sprite(go.name);
            Button button = go.AddComponent<Button>();
            button.onClick.AddPersistentListener(onClick);
            return button;
        }
    }
}
