// The start: the Unity player's part. Runs frames and carries out the typed commands; the tests
// drive the game through it too.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public class PlayerSession
    {
        private readonly TextWriter _out;
        private bool _quit;

        public PlayerSession(TextWriter output)
        {
            _out = output;
        }

        /// <summary>Registers the scenes, loads "Loading" and runs frames until the screen settles.</summary>
        public void Start()
        {
            EngineLoop.Reset();
            Scenes.SceneBuilder.Register();
            SceneManager.LoadScene(Scenes.LoadingScene.Name);
            Settle();
        }

        /// <summary>Carries out one command; false once the session has quit.</summary>
        public bool Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            string argument = line.Trim().Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "show":
                    new ScreenPrinter(_out).Print();
                    return true;
                case "click":
                    Click(argument);
                    break;
                case "type":
                    Type(argument);
                    break;
                case "tap":
                case "drag":
                    IslandCommand(words);
                    break;
                case "key":
                    KeyCode key;
                    if (Enum.TryParse(argument, true, out key))
                    {
                        Input.PressKey(key);
                    }
                    else
                    {
                        _out.WriteLine("no such key: " + argument);
                    }
                    break;
                case "wait":
                    EngineLoop.RunFor(float.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                case "pause":
                    EngineLoop.Pause(true);
                    return true;
                case "resume":
                    EngineLoop.Pause(false);
                    break;
                case "quit":
                    Quit();
                    return false;
                default:
                    _out.WriteLine("unknown command: " + words[0]);
                    return true;
            }
            Settle();
            return true;
        }

        public void Quit()
        {
            if (_quit)
            {
                return;
            }
            _quit = true;
            EngineLoop.Quit();
        }

        /// <summary>
        /// Runs frames for a moment, then on while a scene loads, input waits or a cloud call is
        /// under way, at most 15 s.
        /// </summary>
        public void Settle()
        {
            float start = Time.realtimeSinceStartup;
            EngineLoop.RunFor(0.3f);
            while ((CIG.Loader.IsLoading || Input.HasQueuedInput || IXBERO.Cloud.CloudRequestRunner.IsBusy) && Time.realtimeSinceStartup - start < 15f)
            {
                EngineLoop.RunFor(0.1f);
            }
        }

        /// <summary>Clicks the active button whose name or path ends with the given text.</summary>
        public void Click(string name)
        {
            Button button = ScreenPrinter.FindButton(name);
            if (button == null)
            {
                _out.WriteLine("no active button: " + name);
                return;
            }
            if (!button.interactable)
            {
                _out.WriteLine("not interactable: " + name);
                return;
            }
            button.onClick.Invoke();
        }

        /// <summary>
        /// "type NAME TEXT": puts the text into the active input field with that name or path, as
        /// typing it would.
        /// </summary>
        public void Type(string argument)
        {
            int space = argument.IndexOf(' ');
            string name = space < 0 ? argument : argument.Substring(0, space);
            InputField field = ScreenPrinter.FindInputField(name);
            if (field == null)
            {
                _out.WriteLine("no active input field: " + name);
                return;
            }
            if (!field.interactable)
            {
                _out.WriteLine("not interactable: " + name);
                return;
            }
            field.text = space < 0 ? string.Empty : argument.Substring(space + 1);
        }

        private void IslandCommand(string[] words)
        {
            int u, v;
            if (words.Length != 3 || !int.TryParse(words[1], out u) || !int.TryParse(words[2], out v))
            {
                _out.WriteLine("usage: " + words[0] + " U V");
                return;
            }
            string error = words[0] == "tap" ? IslandCommands.Tap(u, v) : IslandCommands.Drag(u, v);
            if (error != null)
            {
                _out.WriteLine(error);
            }
        }
    }
}
