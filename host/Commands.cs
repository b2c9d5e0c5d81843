// The host's typed commands: what a user's mouse and keyboard would do.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Commands
    {
        /// <summary>
        /// The first word picks the command and later words are its operands; the caller must pass
        /// a line with at least one word, since w[0] is read unchecked.
        /// </summary>
        public static void Execute(string line)
        {
            string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Returns the line from word i on with its inner spaces kept, by splitting into at
            // most i+1 parts and dropping the first i; for "click Canvas/Ok Button", rest(1) is
            // "Canvas/Ok Button".
            string rest(int i) => string.Join(" ", line.Split(new[] { ' ' }, i + 1, StringSplitOptions.RemoveEmptyEntries).Skip(i));
            switch (w[0])
            {
                // Sends only a click, with left-button data at the current mouse position, and no
                // down or up events.
                case "click": ExecuteEvents.Execute(Find(rest(1)), Pointer(0), ExecuteEvents.pointerClickHandler); break;
                case "type":
                    var field = Find(w[1]).GetComponent<InputField>();
                    field.Select();
                    // With no third word the field is cleared; onEndEdit then reports the new text
                    // as a finished edit would.
                    field.text = w.Length > 2 ? rest(2) : string.Empty;
                    field.onEndEdit.Invoke(field.text);
                    break;
                case "select": Find(w[1]).GetComponent<Dropdown>().value = int.Parse(w[2]); break;
                case "toggle": Find(w[1]).GetComponent<Toggle>().isOn = w[2] == "on"; break;
                case "call": Call(Find(w[1]), w[2], w[3], w.Skip(4).ToArray()); break;
                case "pointer": PointerCommand(Find(w[1]), w[2], w.Length > 3 ? w[3] : "left"); break;
                case "mouse": Input.mousePosition = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0); break;
                case "key":
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1]);
                    Input.PressKey(key);
                    var focused = EventSystem.current.currentSelectedGameObject;
                    // Return in a focused InputField also commits its text through onEndEdit, as
                    // type does.
                    if (key == KeyCode.Return && focused != null && focused.GetComponent<InputField>() != null)
                        focused.GetComponent<InputField>().onEndEdit.Invoke(focused.GetComponent<InputField>().text);
                    break;
                case "choose": WindowDll.Choice = rest(1); break;
                // Advances virtual time by the given seconds, on top of the step the host runs
                // after each command.
                case "wait": Engine.Run(float.Parse(w[1])); break;
                case "show": Show(Find(rest(1)).transform, rest(1), 0); break;
                default: throw new ArgumentException("unknown command " + w[0]);
            }
        }

        /// <summary>
        /// A path that resolves to nothing becomes an ArgumentException naming it, so callers never
        /// receive null.
        /// </summary>
        static GameObject Find(string path) => Engine.FindPath(path) ?? throw new ArgumentException("no object " + path);

        /// <summary>
        /// pointerId is -1, -2 or -3 for the left, right or middle button, matching the ids Unity
        /// gives mouse buttons.
        /// </summary>
        static PointerEventData Pointer(int button) =>
            new PointerEventData(EventSystem.current) { button = (PointerEventData.InputButton)button, pointerId = -1 - button, position = Input.mousePosition };

        static void PointerCommand(GameObject go, string what, string buttonName)
        {
            // The index order left, right, middle is the order of PointerEventData.InputButton, so
            // the index is the button value.
            int button = Array.IndexOf(new[] { "left", "right", "middle" }, buttonName);
            var data = Pointer(button);
            switch (what)
            {
                case "down":
                    Input.PressMouse(button);
                    EventSystem.current.hovered = go;
                    EventSystem.current.SetSelectedGameObject(null); // a press deselects; a Selectable selects itself again
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
                    break;
                case "up":
                    Input.ReleaseMouse(button);
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
                    break;
                case "enter":
                    EventSystem.current.hovered = go;
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
                    break;
                case "exit":
                    EventSystem.current.hovered = null;
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
                    break;
                case "drag": ExecuteEvents.Execute(go, data, ExecuteEvents.dragHandler); break;
                default: throw new ArgumentException("pointer " + what);
            }
        }

        /// <summary>Calls a method a scene would wire to a button; arguments are values or object paths.</summary>
        static void Call(GameObject go, string componentName, string methodName, string[] args)
        {
            // Components match by short type name and the first match wins; the method is the
            // first public instance or static one with that name and argument count, and First
            // throws when none exists.
            var component = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == componentName)
                ?? throw new ArgumentException("no component " + componentName);
            var method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
                .First(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            var values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
            // Static methods get a null target; anything the method throws arrives wrapped in
            // TargetInvocationException.
            method.Invoke(method.IsStatic ? null : component, values);
        }

        static object Convert(string arg, Type type)
        {
            // GameObject arguments accept the word null; component arguments take that type's
            // component from the found object; other text converts with the invariant culture, so
            // "1.5" is 1.5 in any locale.
            if (type == typeof(GameObject)) return arg == "null" ? null : Find(arg);
            if (typeof(Component).IsAssignableFrom(type)) return Find(arg).GetComponent(type);
            return System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        static void Show(Transform t, string path, int depth)
        {
            var go = t.gameObject;
            // Indent is two spaces per level; for an inactive child named Toggle at depth 1
            // holding a Toggle that is off, the line is "  Toggle (inactive) Toggle=off".
            string line = new string(' ', depth * 2) + (depth == 0 ? path : go.name) + (go.activeSelf ? "" : " (inactive)");
            foreach (var c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case Text x: line += " Text=\"" + x.text + "\""; break;
                    case InputField x: line += " InputField=\"" + x.text + "\""; break;
                    case Toggle x: line += " Toggle=" + (x.isOn ? "on" : "off"); break;
                    case Dropdown x: line += " Dropdown=" + x.value; break;
                    case Slider x: line += " Slider=" + x.value; break;
                    case Button x: line += x.interactable ? " Button" : " Button(disabled)"; break;
                    case RawImage x: line += " RawImage=" + (x.texture == null ? "none" : x.texture.width + "x" + x.texture.height); break;
                    case Image x when x.sprite != null: line += " Image=" + x.sprite.texture.width + "x" + x.sprite.texture.height; break;
                }
            }
            Console.WriteLine(line);
            // Children are walked whether active or not; path is passed down unchanged but printed
            // only at depth 0.
            foreach (Transform child in t) Show(child, path, depth + 1);
        }
    }
}
