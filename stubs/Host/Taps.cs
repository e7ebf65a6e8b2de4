// Stand-in for the player's finger on the engine's UI: a typed line names a public handler method
// (with its arguments), and it is invoked as a button's onClick would, on the open popup's script or
// the active scene's script that has it. "Escape" presses the back key.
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
            var args = parts.Skip(1).ToArray();
            foreach (var target in Targets())
            {
                var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(m => m.Name == parts[0] && m.GetParameters().Length == args.Length);
                if (method == null) continue;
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

        static object Convert(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(bool)) return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
