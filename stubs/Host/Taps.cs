// Stand-in for the player's finger on the engine's UI: a typed line names a public handler method
// (with its arguments), and it is invoked as a button's onClick would, on the open popup's script or
// the active scene's script that has it. "Escape" presses the back key; "type text" types into the last popup's input field.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static class Taps
    {
        /// <summary>Runs one typed line; returns what was tapped, or null when nothing has that handler.</summary>
        public static string Tap(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            if (parts[0].Equals("Escape", StringComparison.OrdinalIgnoreCase))
            {
                Input.PressKey(KeyCode.Escape);
                return "Escape";
            }
            if (parts[0].Equals("type", StringComparison.OrdinalIgnoreCase))
                return Type(line.Trim().Substring(4).Trim());
            var args = parts.Skip(1).ToArray();
            // "Handler#N": the N-th (from 1) of the scripts that have it, in the order they sit in the
            // scene, e.g. one of a list's rows that all have the same button.
            var name = parts[0].Split('#');
            int skip = name.Length > 1 ? int.Parse(name[1], CultureInfo.InvariantCulture) - 1 : 0;
            var targets = Targets().Distinct().ToList();
            foreach (var target in name.Length > 1 ? targets.OrderBy(t => targets.FindIndex(o => o.transform.root == t.transform.root)).ThenBy(Place, new PlaceOrder()).ToList() : targets)
            {
                var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(m => m.Name == name[0] && m.GetParameters().Length == args.Length);
                if (method == null || skip-- > 0) continue;
                var values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
                try
                {
                    method.Invoke(target, values);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                return target.GetType().Name + "." + method.Name;
            }
            return null;
        }

        /// <summary>The open popups (last opened first), the tutorial, then every active script of the loaded scenes.</summary>
        static IEnumerable<MonoBehaviour> Targets()
        {
            var manager = G.ActivePopupManager;
            if (manager != null && manager.GetLastOpenPopup() != null)
            {
                var box = manager.GetLastOpenPopup().transform.parent;
                for (int i = box.childCount - 1; i >= 0; i--)
                {
                    var popup = box.GetChild(i).gameObject;
                    if (!popup.activeSelf) continue;
                    foreach (var mb in popup.GetComponentsInChildren<MonoBehaviour>()) yield return mb;
                }
            }
            if (G.Tutorial != null) yield return G.Tutorial;
            foreach (var mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
                if (mb.isActiveAndEnabled) yield return mb;
        }

        /// <summary>"type text": the player types the text into the input field of the last open popup.</summary>
        static string Type(string text)
        {
            var popup = G.ActivePopupManager == null ? null : G.ActivePopupManager.GetLastOpenPopup();
            var field = popup == null ? null : popup.GetComponentsInChildren<UnityEngine.UI.InputField>().FirstOrDefault();
            if (field == null) return null;
            field.text = text;
            return "InputField.text";
        }

        /// <summary>The sibling indices from the script's root down to it.</summary>
        static int[] Place(MonoBehaviour script)
        {
            var place = new List<int>();
            for (var t = script.transform; t.parent != null; t = t.parent) place.Insert(0, t.GetSiblingIndex());
            return place.ToArray();
        }

        sealed class PlaceOrder : IComparer<int[]>
        {
            public int Compare(int[] a, int[] b)
            {
                for (int i = 0; i < a.Length && i < b.Length; i++)
                    if (a[i] != b[i]) return a[i].CompareTo(b[i]);
                return a.Length.CompareTo(b.Length);
            }
        }

        static object Convert(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(bool)) return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
