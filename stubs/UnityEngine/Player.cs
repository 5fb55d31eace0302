// Stand-in for the player's hands and eyes on a headless Unity: typed lines become pointer clicks, drags, holds,
// hovers, keys and wheel turns (delivered as Unity's event system and raycasters would), inspector-style calls,
// waits, and a text print of the shown UI. Any other line goes to the Opencoding console commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class HeadlessPlayer
    {
        /// <summary>Runs one typed line; returns false when it could not be done (the reason is printed).</summary>
        public static bool Execute(string line)
        {
            string[] words = Split(line);
            if (words.Length == 0) return true;
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "click": return Click(Find(words[1]), 0f);
                    case "hold": return Click(Find(words[1]), float.Parse(words[2], CultureInfo.InvariantCulture));
                    case "drag":
                        return words.Length >= 4 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                            ? Drag(Find(words[1]), new Vector2(x, float.Parse(words[3], CultureInfo.InvariantCulture)), null)
                            : Drag(Find(words[1]), null, Find(words[2]));
                    case "send": return Send(Find(words[1]), words[2], words.Skip(3).ToArray());
                    case "wait": Headless.Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); return true;
                    case "screen": Console.Write(Screen()); return true;
                    case "key": return Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    case "scroll": return Scroll(float.Parse(words[1], CultureInfo.InvariantCulture), words.Length > 2 ? Find(words[2]) : null);
                    case "hover": return Hover(words.Length > 1 ? Find(words[1]) : null);
                    default: return Opencoding.CommandHandlerSystem.CommandHandlers.Execute(line);
                }
            }
            catch (PlayerLineException e) { Console.WriteLine(e.Message); return false; }
            catch (IndexOutOfRangeException) { Console.WriteLine("Missing argument: " + line); return false; }
            catch (FormatException) { Console.WriteLine("Not a number: " + line); return false; }
            catch (Exception e) when (e is InvalidCastException || e is ArgumentException || e is OverflowException) { Console.WriteLine("Not a valid value: " + line); return false; }
        }

        /// <summary>
        /// Runs frames, paced in real time, reading one typed line at a time from standard input between them,
        /// until Application.Quit or the end of input.
        /// </summary>
        public static void Play()
        {
            var lines = new System.Collections.Concurrent.BlockingCollection<string>();
            new System.Threading.Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var clock = System.Diagnostics.Stopwatch.StartNew();
            double nextFrame = 0;
            while (!Headless.QuitRequested)
            {
                if (lines.TryTake(out string line))
                {
                    Console.WriteLine("> " + line);
                    Execute(line);
                    continue;
                }
                if (lines.IsCompleted) break;
                double wait = nextFrame - clock.Elapsed.TotalSeconds;
                if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Math.Min(wait, 0.05)));
                if (clock.Elapsed.TotalSeconds >= nextFrame)
                {
                    Headless.Step();
                    nextFrame += Headless.FrameStep;
                }
            }
        }

        class PlayerLineException : Exception { public PlayerLineException(string m) : base(m) { } }

        static string[] Split(string line)
        {
            var words = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line.Trim())
            {
                if (c == '"') { quoted = !quoted; any = true; continue; }
                if (char.IsWhiteSpace(c) && !quoted) { if (any) words.Add(current.ToString()); current.Clear(); any = false; continue; }
                current.Append(c); any = true;
            }
            if (any) words.Add(current.ToString());
            return words.ToArray();
        }

        static GameObject Find(string path)
        {
            GameObject go = Headless.FindByPath(path);
            if (go == null) throw new PlayerLineException("No object at " + path);
            return go;
        }

        /// <summary>Active and not in a hidden (transparent) canvas group.</summary>
        public static bool IsShown(GameObject go)
        {
            if (!go.activeInHierarchy) return false;
            // Alpha at or below zero counts as hidden here, and a click on such an object is
            // refused. In Unity, a transparent canvas group still takes raycasts while
            // blocksRaycasts is on. This loop also ignores CanvasGroup.ignoreParentGroups, which
            // in Unity stops parent groups from applying.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.alpha <= 0f) return false;
            }
            return true;
        }

        static bool BlocksRaycasts(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts) return false;
            }
            return true;
        }

        static bool IsUI(GameObject go) => go.GetComponentInParent<Canvas>() != null;

        public static Vector2 ScreenPosition(GameObject go)
        {
            // A UI object's world position is taken as its screen position, which in Unity holds
            // only for a screen-space overlay canvas.
            if (IsUI(go)) return new Vector2(go.transform.position.x, go.transform.position.y);
            Camera cam = Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : Vector2.zero;
        }

        /// <summary>The first object up the hierarchy with an active component handling T, as ExecuteEvents finds it.</summary>
        static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }
        static IEnumerable<T> Handlers<T>(GameObject go) =>
            go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToList();

        static void Run<T>(GameObject go, Action<T> call)
        {
            if (go == null) return;
            foreach (T handler in Handlers<T>(go))
            {
                try { call(handler); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static PointerEventData NewPointer(GameObject over, Vector2 position) => new PointerEventData(EventSystem.current)
        {
            button = PointerEventData.InputButton.Left, position = position, pointerEnter = over,
        };

        /// <summary>The object the pointer rests over between lines (set by hover).</summary>
        static GameObject hovered;

        static void Over(GameObject go, Vector2 position)
        {
            Input.mousePosition = new Vector3(position.x, position.y, 0);
            if (EventSystem.current != null) EventSystem.current.PointerOverObject = go != null && IsUI(go) ? go : null;
        }

        static Rect WorldRect(RectTransform rt)
        {
            Rect r = rt.rect;
            Vector3 a = rt.TransformPoint(new Vector3(r.xMin, r.yMin)), b = rt.TransformPoint(new Vector3(r.xMax, r.yMax));
            return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
        }

        /// <summary>
        /// The active raycast-target image drawn above a UI object (later in its canvas's order, not a child of it) that
        /// covers it, as Unity's raycaster finds it first. Widgets are not laid out headless, so only an image that
        /// covers the whole screen, as an overlay does, is taken to cover what is drawn below it.
        /// </summary>
        static Image CoveredBy(GameObject go)
        {
            if (!IsUI(go)) return null;
            bool above = false;
            foreach (GameObject other in Headless.AllObjects())
            {
                above |= other == go;
                Image image = other.GetComponent<Image>();
                if (!above || image == null || !image.enabled || !image.raycastTarget || other.transform.root != go.transform.root
                    || other.transform.IsChildOf(go.transform) || !IsShown(other) || !BlocksRaycasts(other)) continue;
                Rect r = WorldRect((RectTransform)other.transform);
                if (r.xMin <= 0 && r.yMin <= 0 && r.xMax >= UnityEngine.Screen.width && r.yMax >= UnityEngine.Screen.height) return image;
            }
            return null;
        }

        static void CheckPointable(GameObject go)
        {
            if (!IsShown(go) || !BlocksRaycasts(go)) throw new PlayerLineException("Not shown: " + Headless.PathOf(go));
            Image cover = CoveredBy(go);
            if (cover != null) throw new PlayerLineException("Covered: " + Headless.PathOf(go) + " by " + Headless.PathOf(cover.gameObject));
        }

        /// <summary>A click, or with a hold time a long press: pressed, frames run for that long, released.</summary>
        static bool Click(GameObject go, float hold)
        {
            CheckPointable(go);
            Vector2 position = ScreenPosition(go);
            // The pointer is moved onto the object without any pointer enter or exit events, which
            // Unity's input module sends when the pointer moves over a new object.
            Over(go, position);
            Input.SetMouseButton(0, true);
            var data = NewPointer(go, position);
            if (IsUI(go))
            {
                GameObject press = Handler<IPointerDownHandler>(go);
                Run<IPointerDownHandler>(press, h => h.OnPointerDown(data));
                press = press ?? Handler<IPointerClickHandler>(go);
                data.pointerPress = press;
                Press(hold);
                Input.SetMouseButton(0, false);
                Run<IPointerUpHandler>(press, h => h.OnPointerUp(data));
                if (press != null && press == Handler<IPointerClickHandler>(go))
                    Run<IPointerClickHandler>(press, h => h.OnPointerClick(data));
            }
            else
            {
                Collider collider = go.GetComponentInChildren<Collider>();
                if (collider == null || !collider.enabled) throw new PlayerLineException("Nothing to click on " + Headless.PathOf(go));
                CallMouse(collider.gameObject, "OnMouseDown");
                // Between press and release no OnMouseDrag is sent here, whereas Unity calls it
                // each frame while the button stays down. No camera ray is cast either, so the
                // collider need not be under the pointer.
                Press(hold);
                Input.SetMouseButton(0, false);
                CallMouse(collider.gameObject, "OnMouseUp");
                CallMouse(collider.gameObject, "OnMouseUpAsButton");
            }
            Headless.Step();
            Over(hovered, position);
            return true;
        }

        static void Press(float hold)
        {
            if (hold > 0) Headless.Wait(hold);
            else Headless.Step();
        }

        static void CallMouse(GameObject go, string message)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>().Where(m => m.isActiveAndEnabled)) Headless.CallMessage(mb, message);
        }

        static bool Drag(GameObject go, Vector2? to, GameObject target)
        {
            CheckPointable(go);
            Vector2 from = ScreenPosition(go);
            Vector2 end = to ?? ScreenPosition(target);
            Over(go, from);
            Input.SetMouseButton(0, true);
            var data = NewPointer(go, from);
            GameObject press = Handler<IPointerDownHandler>(go);
            Run<IPointerDownHandler>(press, h => h.OnPointerDown(data));
            data.pointerPress = press ?? Handler<IPointerClickHandler>(go);
            GameObject dragged = Handler<IDragHandler>(go) ?? Handler<IBeginDragHandler>(go);
            data.pointerDrag = dragged;
            Headless.Step();
            data.dragging = true;
            data.eligibleForClick = false;
            // The drag begins after one frame, whatever the distance moved. Unity's input module
            // begins it only once the pointer passes EventSystem.pixelDragThreshold, and it sends
            // OnInitializePotentialDrag on the press, which is not sent here.
            Run<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
            const int steps = 5;
            for (int i = 1; i <= steps; i++)
            {
                Vector2 p = Vector2.Lerp(from, end, (float)i / steps);
                data.delta = p - data.position;
                data.position = p;
                Over(i == steps ? target : go, p);
                data.pointerEnter = i == steps ? target : go;
                Run<IDragHandler>(dragged, h => h.OnDrag(data));
                Headless.Step();
            }
            Input.SetMouseButton(0, false);
            // Drop, end drag and then pointer up come in this order here, while Unity's input
            // module sends pointer up first, then drop, then end drag. A drag to coordinates drops
            // on nothing here, where Unity drops on whatever its raycast finds under the release
            // point.
            if (target != null) Run<IDropHandler>(Handler<IDropHandler>(target), h => h.OnDrop(data));
            Run<IEndDragHandler>(dragged, h => h.OnEndDrag(data));
            Run<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            Headless.Step();
            Over(hovered, end);
            return true;
        }

        /// <summary>A key pressed for one frame, then released.</summary>
        static bool Key(KeyCode key)
        {
            Input.SetKey(key, true);
            Headless.Step();
            Input.SetKey(key, false);
            Headless.Step();
            return true;
        }

        /// <summary>The mouse wheel turned for one frame, with the pointer over that object (or where it is).</summary>
        static bool Scroll(float delta, GameObject over)
        {
            Vector2 position = over != null ? ScreenPosition(over) : (Vector2)Input.mousePosition;
            Over(over, position);
            // Only the input axis is set. No IScrollHandler receives OnScroll, which Unity's input
            // module sends to the object under the pointer when the wheel turns.
            Input.SetAxis("Mouse ScrollWheel", delta);
            Headless.Step();
            Over(hovered, position);
            return true;
        }

        /// <summary>The pointer leaves the object it was over and enters this one (or none).</summary>
        static bool Hover(GameObject go)
        {
            Vector2 position = go != null ? ScreenPosition(go) : (Vector2)Input.mousePosition;
            var data = NewPointer(go, position);
            // Exit and enter reach only the nearest object with a handler. Unity sends them to
            // each object from the target up to the common parent of the old and new targets.
            if (hovered != null && hovered != go) Run<IPointerExitHandler>(Handler<IPointerExitHandler>(hovered), h => h.OnPointerExit(data));
            if (go != null && go != hovered) Run<IPointerEnterHandler>(Handler<IPointerEnterHandler>(go), h => h.OnPointerEnter(data));
            hovered = go;
            Over(go, position);
            Headless.Step();
            return true;
        }

        /// <summary>
        /// Calls that method, or sets that field or property, on the object's component that has it; with no argument
        /// and no such method, prints the field or property.
        /// </summary>
        static bool Send(GameObject go, string member, string[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (Component c in go.GetComponents<Component>())
            {
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                {
                    MethodInfo m = t.GetMethods(flags | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == member && x.GetParameters().Length == args.Length && !x.IsGenericMethod);
                    if (m != null)
                    {
                        object[] values = m.GetParameters().Select((p, i) => Events.UnityEventBase.ConvertArg(args[i], p.ParameterType)).ToArray();
                        object result;
                        try { result = m.Invoke(c, values); }
                        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return false; }
                        if (m.ReturnType != typeof(void)) Console.WriteLine(result);
                        Headless.Step();
                        return true;
                    }
                    if (args.Length == 1)
                    {
                        FieldInfo f = t.GetField(member, flags | BindingFlags.DeclaredOnly);
                        PropertyInfo p = t.GetProperty(member, flags | BindingFlags.DeclaredOnly);
                        if (f != null) { f.SetValue(c, Events.UnityEventBase.ConvertArg(args[0], f.FieldType)); Headless.Step(); return true; }
                        if (p != null && p.CanWrite) { p.SetValue(c, Events.UnityEventBase.ConvertArg(args[0], p.PropertyType)); Headless.Step(); return true; }
                    }
                }
                if (args.Length == 0 && TryRead(c, member, out object value))
                {
                    Console.WriteLine(value is System.Collections.IEnumerable items && !(value is string) ? string.Join(", ", items.Cast<object>()) : value);
                    return true;
                }
            }
            throw new PlayerLineException("No " + member + " with " + args.Length + " argument(s) on " + Headless.PathOf(go));
        }

        /// <summary>Reads a field or property, or one inside it ("colors.normalColor").</summary>
        static bool TryRead(object target, string path, out object value)
        {
            value = target;
            try { foreach (string part in path.Split('.')) value = value == null ? null : Inspector.Get(value, part); return true; }
            catch (MissingFieldException) { return false; }
        }

        /// <summary>The shown UI: each text with its path, each button and toggle with its state.</summary>
        public static string Screen()
        {
            var text = new StringBuilder();
            foreach (GameObject go in Headless.AllObjects())
            {
                if (!IsUI(go) || !IsShown(go)) continue;
                string path = Headless.PathOf(go);
                Text label = go.GetComponent<Text>();
                if (label != null && label.enabled && label.text != "") text.AppendLine(path + ": " + label.text.Replace("\n", " / "));
                Image image = go.GetComponent<Image>();
                if (image != null && image.enabled && image.sprite != null) text.AppendLine("[image] " + path + ": " + image.sprite.name);
                Animator animator = go.GetComponent<Animator>();
                var states = animator == null ? new List<string>() : animator.Parameters.Where(p => p.Value is bool b && b).Select(p => p.Key).ToList();
                if (states.Count > 0) text.AppendLine("[state] " + path + ": " + string.Join(", ", states));
                Button button = go.GetComponent<Button>();
                if (button != null) text.AppendLine("[button] " + path + (button.IsInteractable() ? "" : " (disabled)"));
                Toggle toggle = go.GetComponent<Toggle>();
                if (toggle != null) text.AppendLine("[toggle] " + path + (toggle.isOn ? " on" : " off") + (toggle.IsInteractable() ? "" : " (disabled)"));
            }
            return text.ToString();
        }
    }
}
