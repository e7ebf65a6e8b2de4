// Stand-in for the player's finger on the engine's UI: a typed line names a public handler method
// (with its arguments), and it is invoked as a button's onClick would, on the open popup's script or
// the active scene's script that has it; a script's dropdown, input field or toggle by its field
// name with a value ("CharacterDropdown 2"). "Handler#N" taps the N-th of several rows with that
// handler. "Escape" presses the back key; "type text" types into the last popup's input field.
// "OnPointerClick Script [n]" (or OnPointerEnter, ...) puts the finger on the n-th object holding that
// script, for the rows and toggles whose buttons the code wires up itself.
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
            if (parts[0].StartsWith("OnPointer", StringComparison.Ordinal) && parts.Length > 1)
                return Pointer(parts[0], parts[1], parts.Length > 2 ? int.Parse(parts[2], CultureInfo.InvariantCulture) : 0);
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
                    .FirstOrDefault(m => m.Name == name[0] && m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
                if (method == null || skip-- > 0) continue;
                // Parameters left out take their defaults, as a button's call in the scene does.
                var values = method.GetParameters().Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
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
            return Choose(parts[0], args);
        }

        /// <summary>"Field [index] value": picks an option of the dropdown, types into the field (ending the
        /// edit) or switches the toggle that a script's field of that name holds.</summary>
        static string Choose(string name, string[] args)
        {
            if (args.Length == 0) return null;
            foreach (var target in Targets())
            {
                var field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field == null) continue;
                object control = field.GetValue(target);
                if (control is Array array && args.Length > 1) control = array.GetValue(int.Parse(args[0], CultureInfo.InvariantCulture));
                string value = args[args.Length - 1];
                if (control is UnityEngine.UI.Dropdown dropdown) dropdown.value = int.Parse(value, CultureInfo.InvariantCulture);
                else if (control is UnityEngine.UI.InputField input) { input.text = value; input.DeactivateInputField(); }
                else if (control is UnityEngine.UI.Toggle toggle) toggle.isOn = (bool)Convert(value, typeof(bool));
                else continue;
                return target.GetType().Name + "." + name + " " + string.Join(" ", args);
            }
            return null;
        }

        /// <summary>
        /// "OnPointerClick Script [n]" (or another pointer event): the finger on the n-th active object
        /// holding that script; the event goes to the first part of it that handles it (its button,
        /// toggle or the script itself), as the event system sends it.
        /// </summary>
        static string Pointer(string handler, string script, int index)
        {
            var target = Targets().Where(mb => mb.GetType().Name == script).Distinct().Skip(index).FirstOrDefault();
            if (target == null) return null;
            foreach (var mb in target.GetComponentsInChildren<MonoBehaviour>())
            {
                var method = mb.GetType().GetMethod(handler, new[] { typeof(UnityEngine.EventSystems.PointerEventData) });
                if (method == null || !mb.isActiveAndEnabled) continue;
                try
                {
                    method.Invoke(mb, new object[] { new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                return mb.GetType().Name + "." + handler + " on " + target.name;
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
