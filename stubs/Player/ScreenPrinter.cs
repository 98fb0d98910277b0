// The start: the Unity player's part. Prints what is on screen: the active UI's texts, buttons and
// sliders, and the sources playing sound, in the order of the scene's hierarchy.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public class ScreenPrinter
    {
        private readonly TextWriter _out;

        public ScreenPrinter(TextWriter output)
        {
            _out = output;
        }

        public void Print()
        {
            _out.WriteLine("scene " + SceneManager.GetActiveScene().name);
            foreach (GameObject root in Roots())
            {
                PrintTree(root.transform);
            }
            PopupPrinter.Print(_out);
            if (SceneManager.GetActiveScene().name == Scenes.GameScene.Name)
            {
                IslandCommands.Print(_out);
            }
        }

        private void PrintTree(Transform t)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            string path = PathOf(t);
            foreach (Component c in t.GetComponents<Component>())
            {
                Text text = c as Text;
                if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                {
                    _out.WriteLine("text " + path + ": " + text.text.Replace("\n", " / "));
                }
                Button button = c as Button;
                if (button != null)
                {
                    _out.WriteLine("button " + path + (button.interactable ? "" : " (not interactable)"));
                }
                Slider slider = c as Slider;
                if (slider != null)
                {
                    _out.WriteLine("slider " + path + ": " + slider.value + " of " + slider.maxValue);
                }
                InputField input = c as InputField;
                if (input != null)
                {
                    _out.WriteLine("input " + path + ": " + input.shownText + (input.interactable ? "" : " (not interactable)"));
                }
                AudioSource audio = c as AudioSource;
                if (audio != null && audio.isPlaying)
                {
                    _out.WriteLine("audio " + path + ": " + audio.clip.name + " playing, volume " + audio.volume);
                }
            }
            foreach (Transform child in t)
            {
                PrintTree(child);
            }
        }

        public static IEnumerable<GameObject> Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (Transform t in Object.FindObjectsOfType<Transform>())
            {
                if (t.parent == null)
                {
                    roots.Add(t.gameObject);
                }
            }
            return roots;
        }

        public static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>The first active button with that name or path, in the order show lists them.</summary>
        public static Button FindButton(string name)
        {
            foreach (GameObject root in Roots())
            {
                Button button = FindButton(root.transform, name);
                if (button != null)
                {
                    return button;
                }
            }
            return null;
        }

        /// <summary>The first active input field with that name or path.</summary>
        public static InputField FindInputField(string name)
        {
            foreach (InputField field in Object.FindObjectsOfType<InputField>())
            {
                string path = PathOf(field.transform);
                if (field.gameObject.activeInHierarchy && (field.name == name || path == name || path.EndsWith("/" + name)))
                {
                    return field;
                }
            }
            return null;
        }

        private static Button FindButton(Transform t, string name)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return null;
            }
            Button button = t.GetComponent<Button>();
            string path = PathOf(t);
            if (button != null && (t.name == name || path == name || path.EndsWith("/" + name)))
            {
                return button;
            }
            foreach (Transform child in t)
            {
                button = FindButton(child, name);
                if (button != null)
                {
                    return button;
                }
            }
            return null;
        }
    }
}
