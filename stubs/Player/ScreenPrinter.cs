// The start: the Unity player's part. Prints what is on screen: the active UI's texts, buttons and
// sliders, in the order of the scene's hierarchy.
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

        public static Button FindButton(string name)
        {
            foreach (Button button in Object.FindObjectsOfType<Button>())
            {
                string path = PathOf(button.transform);
                if (button.gameObject.activeInHierarchy && (button.name == name || path == name || path.EndsWith("/" + name)))
                {
                    return button;
                }
            }
            return null;
        }
    }
}
