// Stand-in for the screen and the hand: text commands that show the NGUI widgets of the live scene
// and click, press, drag, type and key on them the way NGUI's UICamera would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class EngineConsole
{
    const string Usage = "usage: show [PATH] | click PATH | press PATH | release PATH | drag PATH DX DY"
        + " | type PATH TEXT | key NAME[+NAME...] | gui TEXT | set PATH FIELD VALUE | focus true|false | wait SECONDS | quit";
    const int DragSteps = 10;

    public static bool QuitRequested;

    /// <summary>Runs one command line; returns its output (no trailing newline).</summary>
    public static string Execute(string line)
    {
        try
        {
            return Run(line);
        }
        catch (Exception e)
        {
            // A game handler threw: logged as the engine logs it, and the console goes on.
            Console.Error.WriteLine(e);
            return "error: " + e.Message;
        }
    }

    static string Run(string line)
    {
        string rest = (line ?? "").Trim();
        string cmd = NextToken(ref rest);
        switch (cmd)
        {
            case "":
                return "";
            case "show":
                return Show(NextToken(ref rest));
            case "click":
            case "press":
            case "release":
            case "drag":
            case "type":
                return Act(cmd, NextToken(ref rest), rest);
            case "key":
                return Key(rest);
            case "gui":
                if (rest.Length == 0) return Usage;
                GUI.QueuePress(Unquote(rest));
                EngineHost.Frame();
                return "";
            case "set":
                return Set(NextToken(ref rest), NextToken(ref rest), rest);
            case "focus":
                // The app leaving (false) or coming back to (true) the front, as the phone tells it.
                if (rest != "true" && rest != "false") return Usage;
                foreach (GameObject root in new List<GameObject>(EngineHost.Roots))
                {
                    if (root != null && root.activeSelf) SendFocus(root, rest == "true");
                }
                EngineHost.Frame();
                return "";
            case "wait":
                float seconds;
                if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f)
                {
                    return Usage;
                }
                EngineHost.RunFor(seconds);
                return "";
            case "quit":
                QuitRequested = true;
                return "";
            default:
                return Usage;
        }
    }

    static string Act(string cmd, string path, string rest)
    {
        if (path.Length == 0)
        {
            return Usage;
        }
        GameObject go = FindActive(path);
        if (go == null)
        {
            return "error: no active object at " + path;
        }
        if (!ColliderEnabled(go))
        {
            return "error: " + path + " does not take input (its collider is disabled)";
        }
        UICamera.hoveredObject = go;
        UICamera.selectedObject = go;
        // NGUI's UICamera finds the object by raycasting at the touch's screen point. Here the
        // object is made hovered and selected directly, and every touch sits at the screen centre
        // wherever the object is.
        Vector2 pointer = new Vector2(Screen.width / 2f, Screen.height / 2f);
        int n;
        switch (cmd)
        {
            case "click":
                // The button goes down in one frame and the click comes with its release.
                Input.SimulateTouch(pointer, TouchPhase.Began);
                EngineHost.Frame();
                Input.EndTouch();
                n = SendToComponents(go, "OnClick");
                break;
            case "press":
                Input.SimulateTouch(pointer, TouchPhase.Began);
                n = SendToComponents(go, "OnPress", true);
                break;
            case "release":
                Input.EndTouch();
                n = SendToComponents(go, "OnPress", false);
                break;
            case "drag":
                return Drag(go, pointer, path, rest);
            default:
                UIInput[] inputs = go.GetComponents<UIInput>();
                UIProgressBar[] bars = go.GetComponents<UIProgressBar>();
                float v;
                if (inputs.Length > 0)
                {
                    inputs[0].isSelected = true;
                    inputs[0].value = Unquote(rest);
                }
                else if (bars.Length > 0 && float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                {
                    // A slider takes the value typed, as dragging its thumb there would.
                    bars[0].value = v;
                }
                else
                {
                    return "error: no input at " + path;
                }
                n = 1;
                break;
        }
        EngineHost.Frame();
        return n > 0 ? "" : "note: nothing at " + path + " takes " + cmd;
    }

    /// <summary>
    /// Drag start, a touch that moves by dx,dy over several frames, then drag end; a scroll view at
    /// or above the object scrolls by the same amount and reports the end of its drag.
    /// </summary>
    static string Drag(GameObject go, Vector2 from, string path, string rest)
    {
        string sx = NextToken(ref rest);
        string sy = NextToken(ref rest);
        float dx, dy;
        if (!float.TryParse(sx, NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
            || !float.TryParse(sy, NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
        {
            return Usage;
        }
        // NGUI sends OnDrag with each move's delta between OnDragStart and OnDragEnd. Here the
        // moves only feed touch positions to Input, and a scroll view above the object gets the
        // whole delta in one step after the touch ends.
        Input.SimulateTouch(from, TouchPhase.Began);
        int n = SendToComponents(go, "OnDragStart");
        EngineHost.Frame();
        for (int i = 1; i <= DragSteps; i++)
        {
            Input.SimulateTouch(new Vector2(from.x + dx * i / DragSteps, from.y + dy * i / DragSteps), TouchPhase.Moved);
            EngineHost.Frame();
        }
        Input.EndTouch();
        UIScrollView view = null;
        for (Transform t = go.transform; t != null && view == null; t = t.parent)
        {
            UIScrollView[] found = t.GetComponents<UIScrollView>();
            view = found.Length > 0 ? found[0] : null;
        }
        if (view != null)
        {
            view.Drag(new Vector2(dx, dy));
            n++;
        }
        n += SendToComponents(go, "OnDragEnd");
        if (view != null && view.onDragFinished != null)
        {
            view.onDragFinished();
        }
        EngineHost.Frame();
        return n > 0 ? "" : "note: nothing at " + path + " takes drag";
    }

    static string Key(string rest)
    {
        if (rest.Length == 0)
        {
            return Usage;
        }
        List<KeyCode> keys = new List<KeyCode>();
        foreach (string part in rest.Split('+'))
        {
            string name = part.Trim();
            switch (name.ToLowerInvariant())
            {
                case "ctrl": name = "LeftControl"; break;
                case "alt": name = "LeftAlt"; break;
                case "shift": name = "LeftShift"; break;
                case "esc": name = "Escape"; break;
                case "enter": name = "Return"; break;
            }
            if (name.Length == 1 && char.IsDigit(name[0]))
            {
                name = "Alpha" + name;
            }
            KeyCode k;
            if (!Enum.TryParse(name, true, out k) || !Enum.IsDefined(typeof(KeyCode), k))
            {
                return "error: unknown key " + part.Trim();
            }
            keys.Add(k);
        }
        Input.SimulateKeyDown(keys.ToArray());
        EngineHost.Frame();
        return "";
    }

    /// <summary>
    /// What the inspector did: a public field of a component on the object takes a value.
    /// </summary>
    static string Set(string path, string field, string value)
    {
        GameObject go = EngineHost.Find(path.Trim('/'));
        if (go == null || field.Length == 0)
        {
            return "error: no object at " + path;
        }
        foreach (Component c in go.GetComponents<Component>())
        {
            FieldInfo f = c.GetType().GetField(field, BindingFlags.Public | BindingFlags.Instance);
            if (f != null)
            {
                f.SetValue(c, Convert.ChangeType(Unquote(value), f.FieldType, CultureInfo.InvariantCulture));
                return "";
            }
        }
        return "error: no field " + field + " at " + path;
    }

    static void SendFocus(GameObject go, bool focus)
    {
        SendToComponents(go, "OnApplicationFocus", focus);
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            if (child.activeSelf) SendFocus(child, focus);
        }
    }

    static string Show(string path)
    {
        List<string> lines = new List<string>();
        if (path.Length > 0)
        {
            GameObject go = FindActive(path);
            if (go == null)
            {
                return "error: no active object at " + path;
            }
            ShowTree(go, lines);
        }
        else
        {
            foreach (GameObject root in new List<GameObject>(EngineHost.Roots))
            {
                if (root != null && root.activeSelf) ShowTree(root, lines);
            }
            foreach (string caption in GUI.Captions)
            {
                lines.Add("gui " + Quote(caption));
            }
        }
        return string.Join("\n", lines);
    }

    static void ShowTree(GameObject go, List<string> lines)
    {
        // The game parks what it pools at x = 1000, off the screen.
        if (Mathf.Abs(go.transform.position.x) >= 1000)
        {
            return;
        }
        string line = Describe(go);
        if (line != null)
        {
            lines.Add(line);
        }
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            if (child.activeSelf) ShowTree(child, lines);
        }
    }

    /// <summary>One show line, or null when the object draws nothing and takes no input.</summary>
    static string Describe(GameObject go)
    {
        StringBuilder sb = new StringBuilder();
        foreach (UILabel l in go.GetComponents<UILabel>())
        {
            if (!l.enabled) continue;
            // NGUI draws its colour codes ([rrggbb], [rrggbbaa], [-]) as colour, not as text.
            string text = Regex.Replace(l.text ?? "", @"\[([0-9a-fA-F]{6}([0-9a-fA-F]{2})?|-)\]", "");
            if (text.Length > 0) sb.Append("  label ").Append(Quote(text));
        }
        foreach (UISprite s in go.GetComponents<UISprite>())
        {
            if (s.enabled && !string.IsNullOrEmpty(s.spriteName)) sb.Append("  sprite ").Append(s.spriteName);
        }
        foreach (UITexture t in go.GetComponents<UITexture>())
        {
            if (t.enabled && t.mainTexture) sb.Append("  texture ").Append(string.IsNullOrEmpty(t.mainTexture.name) ? "unnamed" : t.mainTexture.name);
        }
        foreach (UIToggle t in go.GetComponents<UIToggle>()) sb.Append("  toggle ").Append(t.value ? "on" : "off");
        foreach (UIInput i in go.GetComponents<UIInput>()) sb.Append("  input ").Append(Quote(i.value));
        foreach (UIProgressBar p in go.GetComponents<UIProgressBar>())
        {
            sb.Append("  slider ").Append(p.value.ToString("0.00", CultureInfo.InvariantCulture));
        }
        if (ColliderEnabled(go))
        {
            bool click = false, press = false, drag = false;
            foreach (Component c in go.GetComponents<Component>())
            {
                UIEventListener l = c as UIEventListener;
                if (l != null)
                {
                    click |= l.onClick != null;
                    press |= l.onPress != null;
                    drag |= l.onDragStart != null || l.onDragEnd != null;
                }
                else if (c != null)
                {
                    click |= FindMethod(c.GetType(), "OnClick", new object[0]) != null;
                    press |= FindMethod(c.GetType(), "OnPress", new object[] { true }) != null;
                }
            }
            if (click) sb.Append("  [click]");
            if (press) sb.Append("  [press]");
            if (drag) sb.Append("  [drag]");
        }
        if (sb.Length == 0)
        {
            return null;
        }
        return EngineHost.PathOf(go) + sb.ToString();
    }

    static GameObject FindActive(string path)
    {
        GameObject go = EngineHost.Find(path.Trim('/'));
        return go != null && go.activeInHierarchy ? go : null;
    }

    /// <summary>NGUI reaches an object through its collider: a disabled one takes no input.</summary>
    static bool ColliderEnabled(GameObject go)
    {
        // An object with no collider at all counts as taking input here, although NGUI's UICamera
        // can only hit objects that have one.
        foreach (Collider c in go.GetComponents<Collider>())
        {
            if (!c.enabled) return false;
        }
        return true;
    }

    /// <summary>
    /// Calls the named method (any visibility) on each component of go that has one taking these
    /// arguments, as a SendMessage would; with arguments, a parameterless method also counts.
    /// Returns how many were called. A receiver's exception is written to stderr.
    /// </summary>
    public static int SendToComponents(GameObject go, string method, params object[] args)
    {
        int n = 0;
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c == null) continue;
            MethodInfo m = FindMethod(c.GetType(), method, args);
            if (m == null && args.Length > 0) m = FindMethod(c.GetType(), method, new object[0]);
            if (m == null) continue;
            n++;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
        return n;
    }

    static MethodInfo FindMethod(Type type, string name, object[] args)
    {
        const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        for (Type t = type; t != null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(flags))
            {
                if (m.Name != name) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length != args.Length) continue;
                bool fits = true;
                for (int i = 0; i < ps.Length; i++)
                {
                    Type p = ps[i].ParameterType;
                    fits &= args[i] == null ? !p.IsValueType : p.IsInstanceOfType(args[i]);
                }
                if (fits) return m;
            }
        }
        return null;
    }

    /// <summary>Takes the next word (or "quoted text") off the front of rest.</summary>
    static string NextToken(ref string rest)
    {
        rest = rest.TrimStart();
        if (rest.Length == 0)
        {
            return "";
        }
        int end;
        string token;
        if (rest[0] == '"' && (end = rest.IndexOf('"', 1)) > 0)
        {
            token = rest.Substring(1, end - 1);
            end++;
        }
        else
        {
            end = rest.IndexOf(' ');
            if (end < 0) end = rest.Length;
            token = rest.Substring(0, end);
        }
        rest = rest.Substring(end).TrimStart();
        return token;
    }

    static string Unquote(string s)
    {
        return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
    }

    static string Quote(string s)
    {
        return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
    }
}
