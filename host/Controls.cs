using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Crosstales.FB;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace VirtualStudio3.Host
{
    /// <summary>
    /// The mouse, keyboard and screen of the program: one typed command a line, applied between frames.
    /// show | click PATH | type PATH TEXT | key KEYCODE[+KEYCODE] | file [PATH] | quit
    /// </summary>
    public static class Controls
    {
        public static string Run(string line)
        {
            string[] parts = line.Trim().Split(' ', 2);
            string argument = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "": return "";
                case "show": return Show();
                case "click": return Click(argument);
                case "type":
                    string[] pathAndText = argument.Split(' ', 2);
                    return Type(pathAndText[0], pathAndText.Length > 1 ? pathAndText[1] : "");
                case "key": return Key(argument);
                case "file": return File(argument);
                case "quit":
                    Application.Quit();
                    return "";
                default: return "Unknown command: " + parts[0] + " (show, click, type, key, file, quit)";
            }
        }

        public static string Show()
        {
            var text = new StringBuilder();
            foreach (GameObject root in Engine.RootObjects())
            {
                if (root.activeInHierarchy) Describe(root, root.name, text);
            }
            if (FileBrowser.Pending != null)
            {
                FileDialogRequest dialog = FileBrowser.Pending;
                text.AppendLine("[file dialog] " + dialog.Kind + " \"" + dialog.Title + "\" in " + dialog.Directory +
                                " (" + string.Join(", ", dialog.Extensions) + "): answer with file PATH");
            }
            return text.ToString().TrimEnd();
        }

        public static string Click(string path)
        {
            GameObject target = Find(path);
            if (target == null) return "No active control at " + path;
            var button = target.GetComponent<Button>();
            var toggle = target.GetComponent<Toggle>();
            for (Transform parent = target.transform; parent != null; parent = parent.parent)
            {
                var group = parent.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable) return "Not interactable: " + path;
            }
            if (button != null && button.enabled && button.interactable)
            {
                Guard(button.onClick.Invoke);
            }
            else if (toggle != null && toggle.enabled && toggle.interactable)
            {
                Guard(() => toggle.isOn = !toggle.isOn);
            }
            else
            {
                return "Not clickable: " + path;
            }
            return "";
        }

        public static string Type(string path, string value)
        {
            TMP_InputField input = Find(path)?.GetComponent<TMP_InputField>();
            if (input == null || !input.enabled) return "No active input at " + path;
            EventSystem.current?.SetSelectedGameObject(input.gameObject);
            Guard(() =>
            {
                input.text = value;
                input.onEndEdit.Invoke(input.text);
            });
            EventSystem.current?.SetSelectedGameObject(null);
            return "";
        }

        public static string Key(string keys)
        {
            var codes = new List<KeyCode>();
            foreach (string name in keys.Split('+'))
            {
                if (!Enum.TryParse(name.Trim(), true, out KeyCode code)) return "Unknown key: " + name;
                codes.Add(code);
            }
            Engine.PressKeys(codes.ToArray());
            return "";
        }

        public static string File(string path)
        {
            return FileBrowser.Answer(path) ? "" : "No file dialog is open.";
        }

        private static void Describe(GameObject go, string path, StringBuilder text)
        {
            var input = go.GetComponent<TMP_InputField>();
            var label = go.GetComponent<TMP_Text>();
            var toggle = go.GetComponent<Toggle>();
            var slider = go.GetComponent<Slider>();
            if (input != null) text.AppendLine("[input]  " + path + ": " + input.text);
            else if (go.GetComponent<Button>() != null) text.AppendLine("[button] " + path);
            else if (toggle != null) text.AppendLine("[toggle] " + path + ": " + (toggle.isOn ? "on" : "off"));
            else if (slider != null) text.AppendLine("[slider] " + path + ": " + slider.value);
            if (label != null && label.text.Length > 0) text.AppendLine("[text]   " + path + ": " + label.text.Replace("\n", "\n         "));

            foreach (Transform child in ChildrenOf(go))
            {
                if (child.gameObject.activeSelf) Describe(child.gameObject, path + "/" + NameOf(child), text);
            }
        }

        private static GameObject Find(string path)
        {
            if (path.Length == 0) return null;
            var matches = new List<GameObject>();
            foreach (GameObject root in Engine.RootObjects())
            {
                if (root.name == path.Split('/')[0])
                {
                    Transform found = path.Contains("/") ? root.transform.Find(path.Substring(path.IndexOf('/') + 1)) : root.transform;
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                Collect(root, root.name, path, matches);
            }
            return matches.Count == 1 ? matches[0] : null;
        }

        private static void Collect(GameObject go, string goPath, string suffix, List<GameObject> matches)
        {
            if (!go.activeInHierarchy) return;
            if (("/" + goPath).EndsWith("/" + suffix)) matches.Add(go);
            foreach (Transform child in ChildrenOf(go)) Collect(child.gameObject, goPath + "/" + NameOf(child), suffix, matches);
        }

        /// <summary>
        /// The child's name, with "#2", "#3"... for the later ones of siblings that share it (as list items do).
        /// </summary>
        private static string NameOf(Transform child)
        {
            int same = ChildrenOf(child.parent.gameObject).TakeWhile(sibling => sibling != child).Count(sibling => sibling.name == child.name);
            return same == 0 ? child.name : child.name + "#" + (same + 1);
        }

        private static IEnumerable<Transform> ChildrenOf(GameObject go)
        {
            return Enumerable.Range(0, go.transform.childCount).Select(go.transform.GetChild).ToList();
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
