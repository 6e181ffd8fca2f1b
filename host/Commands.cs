/*
 * Turns one typed line into actions on the running scene and returns any text to print. Run splits
 * the line into a verb, an argument and the rest, then dispatches on the verb. Taps and typed text
 * look up Scene.handlers or Scene.inputs and invoke the named method by reflection, while swipes,
 * presses and keys feed simulated input to the engine. Most actions end with one Engine.Frame so
 * the game reacts before the next command. Lookups go through Find, Active and Descendants, which
 * search only active roots of Engine.Roots, and through Top, which treats ScreenManager's current
 * screen as the only one taking taps; Show reads the same state back as a report.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// The player's typed commands, as the engine would turn touches and keys into them:
/// tap Type.Method [object], center object, swipe up|down|left|right, press down|up Type,
/// type Type.field text, key escape, wait seconds, offline, online, show.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Runs one command and returns what it prints.
    /// </summary>
    public static string Run(string line)
    {
        // Splitting into at most three words keeps everything after the second word in one piece,
        // so "type ScreenWorkshop.InputStageCode AB CD" passes "AB CD" as the text.
        string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # print nothing.
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return string.Empty;
        }
        string argument = words.Length > 1 ? words[1] : null;
        string rest = words.Length > 2 ? words[2] : null;
        switch (words[0])
        {
            case "tap":
                return Tap(argument, rest);
            case "center":
                // Center takes the whole remainder after the six letters of "center", so object
                // names with spaces, such as "Chapter 3", survive the three-way split.
                return Center(line.Trim().Substring(6).Trim());
            case "swipe":
                return Swipe(argument);
            case "press":
                // Any word but "down" counts as a release.
                return Press(argument == "down", rest);
            case "type":
                return TypeText(argument, rest ?? string.Empty);
            case "key":
                // Only Escape is sent, whatever word follows "key".
                UnityEngine.Input.SimulateKeyUp(KeyCode.Escape);
                Engine.Frame();
                return string.Empty;
            case "wait":
                // The invariant culture makes "0.5" mean half a second on any machine locale; a
                // missing or malformed number throws out of Run.
                Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                return string.Empty;
            case "offline":
            case "online":
                // Only the flag changes; no frame is run.
                Engine.offline = words[0] == "offline";
                return string.Empty;
            case "show":
                return Show();
        }
        return "unknown command: " + line + "\n";
    }

    static string Tap(string handlerName, string objectName)
    {
        Scene.Handler handler;
        // A bare "tap" has a null name and fails here as well.
        if (handlerName == null || !Scene.handlers.TryGetValue(handlerName, out handler))
        {
            return "no button calls " + handlerName + "\n";
        }
        Transform top = Top();
        if (top == null)
        {
            return "no screen is open yet\n";
        }
        UIButton button;
        if (objectName != null)
        {
            GameObject target = Find(objectName);
            if (target == null)
            {
                return "nothing called " + objectName + " on screen\n";
            }
            // With an object named, the buttons are searched under that object, and one whose name
            // equals the handler's method is put first, which picks the right button when a row
            // holds several.
            button = target.GetComponentsInChildren<UIButton>().OrderBy(b => b.name == handler.method ? 0 : 1).FirstOrDefault();
        }
        else
        {
            // Without an object, the first active button of the handler inside the top screen
            // wins; failing that, the first active one anywhere, so the covered check below can
            // name the screen over it instead of reporting it missing.
            button = handler.buttons.FirstOrDefault(b => b.gameObject.activeInHierarchy && Descendants(top).Contains(b.transform)) ?? handler.buttons.FirstOrDefault(b => b.gameObject.activeInHierarchy);
        }
        if (button == null)
        {
            return handlerName + " is not on screen\n";
        }
        // A disabled button is reported before the covered check.
        if (!button.isEnabled)
        {
            return handlerName + " is disabled\n";
        }
        if (!Descendants(top).Contains(button.transform))
        {
            return handlerName + " is covered by " + ScreenManager.Instance.currentScreen.GetType().Name + "\n";
        }
        // UIButton.current is set before the call, as NGUI does during a click, so a handler that
        // reads which button was pressed sees this one.
        UIButton.current = button;
        return Call(handler);
    }

    static string Call(Scene.Handler handler)
    {
        // Only a parameterless instance method, public or not, is looked up on the handler's
        // runtime type.
        MethodInfo method = handler.target.GetType().GetMethod(handler.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
        try
        {
            method.Invoke(handler.target, null);
        }
        catch (TargetInvocationException e)
        {
            // An exception thrown inside the handler is printed with its inner exception, and no
            // frame runs after it.
            return "error: " + e.InnerException + "\n";
        }
        // One frame after a successful call lets the game's updates react before the next command.
        Engine.Frame();
        return string.Empty;
    }

    /// <summary>
    /// Drags the carousel holding the object until the object is in the middle.
    /// </summary>
    static string Center(string objectName)
    {
        // With hidden set, the object may be inactive as long as its parent is active, like a
        // carousel child scrolled out of view.
        GameObject target = Find(objectName, true);
        // The carousel is the UICenterOnChild on the object's direct parent, which is where
        // Scene.Grid puts it.
        UICenterOnChild centre = target == null || target.transform.parent == null ? null : target.transform.parent.GetComponent<UICenterOnChild>();
        if (centre == null)
        {
            return "no carousel holds " + objectName + "\n";
        }
        centre.CenterOn(target.transform);
        Engine.Frame();
        return string.Empty;
    }

    /// <summary>
    /// A finger going down in the middle of the screen and up 300 pixels away.
    /// </summary>
    static string Swipe(string direction)
    {
        // Press and release come in separate frames, first at this point and then 300 pixels
        // along; for example "swipe left" releases at (240, 960).
        Vector3 start = new Vector3(540f, 960f, 0f);
        Vector3 offset;
        switch (direction)
        {
            case "up": offset = new Vector3(0f, 300f, 0f); break;
            case "down": offset = new Vector3(0f, -300f, 0f); break;
            case "left": offset = new Vector3(-300f, 0f, 0f); break;
            case "right": offset = new Vector3(300f, 0f, 0f); break;
            default: return "swipe up, down, left or right\n";
        }
        UnityEngine.Input.SimulateMouse(true, start);
        Engine.Frame();
        UnityEngine.Input.SimulateMouse(false, start + offset);
        Engine.Frame();
        return string.Empty;
    }

    /// <summary>
    /// NGUI tells the pressed object's components OnPress(true), and OnPress(false) on release.
    /// </summary>
    static string Press(bool down, string typeName)
    {
        // The first active component whose type name matches exactly wins; names are not qualified
        // by namespace.
        MonoBehaviour target = Active<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == typeName);
        if (target == null)
        {
            return typeName + " is not on screen\n";
        }
        // The mouse state is simulated at the same fixed point Swipe starts from, then OnPress is
        // delivered to the components on the target's object through SendMessage.
        UnityEngine.Input.SimulateMouse(down, new Vector3(540f, 960f, 0f));
        target.SendMessage("OnPress", down);
        Engine.Frame();
        return string.Empty;
    }

    /// <summary>
    /// Types into an input and submits it: Type.field names an input field of a component, or the
    /// method the input submits to.
    /// </summary>
    static string TypeText(string name, string text)
    {
        // An input matches either by its handler's "Type.Method" key or by a component field that
        // holds it. With no match, FirstOrDefault gives a default pair whose Key is null.
        KeyValuePair<UIInput, Scene.Handler> entry = Scene.inputs.FirstOrDefault(i => Key(i.Value) == name || Field(i.Key, name));
        if (entry.Key == null || !entry.Key.gameObject.activeInHierarchy)
        {
            return name + " is not on screen\n";
        }
        // The value is set and UIInput.current pointed at the input before the submit handler
        // runs, so the handler can read both.
        entry.Key.value = text;
        UIInput.current = entry.Key;
        return Call(entry.Value);
    }

    static bool Field(UIInput input, string name)
    {
        // Example: "ScreenWorkshop.inputStageCode" splits into a type name and a field name; a
        // name without a dot has no field part and matches nothing here.
        string[] parts = name.Split('.');
        MonoBehaviour owner = Active<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == parts[0]);
        // GetField with only a name finds public fields.
        FieldInfo field = owner == null || parts.Length < 2 ? null : owner.GetType().GetField(parts[1]);
        // The field must hold this very input, compared by reference.
        return field != null && ReferenceEquals(field.GetValue(owner), input);
    }

    static string Key(Scene.Handler handler)
    {
        return handler.target.GetType().Name + "." + handler.method;
    }

    /// <summary>
    /// The object on screen with that name (or path "a/b"), or hidden in a shown carousel; "row,column"
    /// is a cell of the workshop's board, the newest button on it being the one on top.
    /// </summary>
    static GameObject Find(string name, bool hidden = false)
    {
        // Example: "2,3" selects row 2, column 3. When several floor buttons carry the same
        // indexes, the last one in scene order is returned.
        string[] cell = name.Split(',');
        int row, column;
        if (cell.Length == 2 && int.TryParse(cell[0], out row) && int.TryParse(cell[1], out column))
        {
            ButtonFloorWorkshop floor = Active<ButtonFloorWorkshop>().LastOrDefault(b => b.indexVertical == row && b.indexHorizontal == column);
            return floor == null ? null : floor.gameObject;
        }
        string[] path = name.Split(new[] { '/' }, 2);
        // Roots are searched in order and the first match ends the search: "a/b" finds a by name
        // anywhere under an active root, then b by path under it, and gives null if b is absent
        // there.
        foreach (GameObject root in Engine.Roots.Where(r => r.activeInHierarchy))
        {
            // With hidden set, an inactive object still counts when its parent is active.
            Transform found = Descendants(root.transform).FirstOrDefault(t => t.name == path[0] && (t.gameObject.activeInHierarchy || hidden && t.parent.gameObject.activeInHierarchy));
            if (found != null)
            {
                return path.Length == 1 ? found.gameObject : found.Find(path[1]) == null ? null : found.Find(path[1]).gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Only the top screen or popup takes taps; the ones under it are covered.
    /// </summary>
    static Transform Top()
    {
        // The current screen is cast to MonoBehaviour; null means no screen is shown yet.
        MonoBehaviour screen = (MonoBehaviour)ScreenManager.Instance.currentScreen;
        return screen == null ? null : screen.transform;
    }

    static IEnumerable<Transform> Descendants(Transform t)
    {
        // Lazy and pre-order: the transform itself first, then each child's subtree in child
        // order; Tap walks it again on each check.
        yield return t;
        foreach (Transform child in t)
        {
            foreach (Transform d in Descendants(child))
            {
                yield return d;
            }
        }
    }

    static IEnumerable<T> Active<T>() where T : Component
    {
        // Only components under roots that are themselves active are collected.
        return Engine.Roots.Where(r => r.activeInHierarchy).SelectMany(r => r.GetComponentsInChildren<T>());
    }

    /// <summary>
    /// The current screen, the open screens and popups with their visible labels and buttons, and
    /// the board in play or in the editor, and where the running minigame's player and enemies are.
    /// </summary>
    static string Show()
    {
        StringBuilder text = new StringBuilder();
        ScreenManager screens = ScreenManager.Instance;
        // Distinct drops a screen listed twice in openScreens.
        List<MonoBehaviour> open = screens.openScreens.OfType<MonoBehaviour>().Where(s => s.gameObject.activeInHierarchy).Distinct().ToList();
        text.AppendLine("screen: " + (screens.currentScreen == null ? "none" : screens.currentScreen.GetType().Name));
        text.AppendLine("open: " + string.Join(", ", open.Select(s => s.GetType().Name)));
        List<Transform> shown = open.Select(s => s.transform).ToList();
        if (EventManager.Instance.currentMinigame != null && EventManager.Instance.currentMinigame.gameObject.activeInHierarchy)
        {
            shown.Add(EventManager.Instance.currentMinigame.transform);
            // Positions are local to each piece's parent, printed as x,y.
            foreach (Transform piece in EventManager.Instance.currentMinigame.GetComponentsInChildren<Transform>().Where(t => t.name == "Player" || t.name.StartsWith("Enemy")))
            {
                text.AppendLine("  " + piece.name + " at " + piece.localPosition.x + "," + piece.localPosition.y);
            }
        }
        if (screens.gameScreenGameObj.activeInHierarchy)
        {
            shown.Add(screens.gameScreenGameObj.transform);
        }
        foreach (Transform root in shown)
        {
            foreach (UILabel label in root.GetComponentsInChildren<UILabel>())
            {
                // A label is listed only if it would show: enabled, not fully transparent, not
                // empty and not scaled to nothing on either axis. Newlines are flattened so each
                // label stays on one line.
                if (label.enabled && label.alpha > 0f && label.text != string.Empty && label.transform.lossyScale.x != 0f && label.transform.lossyScale.y != 0f)
                {
                    text.AppendLine("  " + label.name + ": " + label.text.Replace("\n", " "));
                }
            }
        }
        Transform top = Top();
        // Buttons come only from the top screen and only enabled ones, named by ButtonName; nulls
        // and duplicates drop out, and ordinal sorting keeps the order independent of culture.
        List<string> buttons = top == null ? new List<string>() : top.GetComponentsInChildren<UIButton>().Where(b => b.isEnabled).Select(ButtonName).Where(b => b != null).Distinct().OrderBy(b => b, StringComparer.Ordinal).ToList();
        text.AppendLine("buttons: " + string.Join(", ", buttons));
        // The board is printed only while the game screen is active and the current stage has
        // floor data.
        if (screens.gameScreenGameObj.activeInHierarchy && GameManager.Instance.currentStage.stageFloorsInfo != null)
        {
            Board(text, GameManager.Instance.currentStage);
        }
        ScreenIngame ingame = screens.screenIngame;
        if (ingame.arrow.gameObject.activeInHierarchy)
        {
            // The arrow's z angle picks the direction in steps of 90 degrees: 0 is right, 90 up,
            // 180 left, 270 down; the cast truncates, so 359 gives index 3, down.
            text.AppendLine("hint: " + new[] { "right", "up", "left", "down" }[(int)(ingame.arrow.localEulerAngles.z / 90) % 4]);
        }
        if (ingame.wrong.gameObject.activeInHierarchy)
        {
            text.AppendLine("hint: wrong move");
        }
        if (WorkshopManager.Instance.stageParent.gameObject.activeInHierarchy)
        {
            Editor(text, screens.screenWorkshop);
        }
        return text.ToString();
    }

    /// <summary>
    /// How a button is tapped: its handler, and the object to name when several buttons share one.
    /// </summary>
    static string ButtonName(UIButton button)
    {
        // Workshop floor buttons get no name here; they are tapped by "row,column", which Find
        // resolves.
        if (button.GetComponent<ButtonFloorWorkshop>() != null)
        {
            return null;
        }
        foreach (KeyValuePair<string, Scene.Handler> entry in Scene.handlers)
        {
            if (entry.Value.buttons.Contains(button))
            {
                // Example: PopupDalrimex.ButtonYes has two buttons, "ButtonYes" under "Yes No" and
                // "Rate" under "Rate". The first shares the method's name and is named by its
                // parent, "PopupDalrimex.ButtonYes Yes No"; the second's name is unique, giving
                // "PopupDalrimex.ButtonYes Rate". A handler with a single button needs no object
                // name.
                return entry.Value.buttons.Count == 1 ? entry.Key : entry.Key + " " + (button.name == entry.Value.method || entry.Value.buttons.Count(b => b.name == button.name) > 1 ? button.transform.parent.name : button.name);
            }
        }
        // Buttons copied from prefabs are wired without being listed in a handler, so they are
        // matched by a handler whose method equals their name and named by their parent.
        KeyValuePair<string, Scene.Handler> row = Scene.handlers.FirstOrDefault(h => h.Value.method == button.name);
        if (row.Key != null)
        {
            return row.Key + " " + button.transform.parent.name;
        }
        ButtonStage stage = button.GetComponent<ButtonStage>();
        // Stage buttons fall back to their own name, with "(star)" added while the star sprite is
        // enabled.
        return stage == null ? null : "ScreenStageSelect.ButtonStage " + button.name + (stage.spriteStar.enabled ? " (star)" : "");
    }

    static void Board(StringBuilder text, Stage stage)
    {
        string theme = StageManager.Instance.otherThemeActive ? StageManager.Instance.currentTheme.ToString() : "normal";
        text.AppendLine("board " + stage.width + "x" + stage.height + ", " + theme + " theme, stepped " + GameManager.Instance.qtyEmptyFloorStepped + " of " + stage.qtyEmptyFloor + ":");
        for (int i = 0; i < stage.height; i++)
        {
            StringBuilder row = new StringBuilder("  ");
            for (int j = 0; j < stage.width; j++)
            {
                Player player = stage.players.FirstOrDefault(p => p.indexVertical == i && p.indexHorizontal == j);
                // A player on a cell hides the floor code: "PN" for a normal player, "PI" for any
                // other type. Each cell is padded to three characters and trailing spaces are
                // trimmed, so cells E, PN, B print as "  E  PN B".
                string cell = player == null ? stage.stageFloorsInfo[i, j].value : player.type == Player.Type.Normal ? "PN" : "PI";
                row.Append(cell.PadRight(3));
            }
            text.AppendLine(row.ToString().TrimEnd());
        }
    }

    static void Editor(StringBuilder text, ScreenWorkshop workshop)
    {
        string[,] floors = WorkshopManager.Instance.floorsString;
        // Only active children of the blocked-areas object are counted, and none while that object
        // is hidden.
        int blocked = workshop.blockedAreas.gameObject.activeInHierarchy ? workshop.blockedAreas.Cast<Transform>().Count(t => t.gameObject.activeSelf) : 0;
        // The first dimension of floorsString is rows, so the header prints columns first as width
        // x height.
        text.AppendLine("editor " + floors.GetLength(1) + "x" + floors.GetLength(0) + ", players " + WorkshopManager.Instance.qtyPlayers + ", portals " + WorkshopManager.Instance.qtyPortals + ", blocked areas " + blocked + ":");
        for (int i = 0; i < floors.GetLength(0); i++)
        {
            StringBuilder row = new StringBuilder("  ");
            for (int j = 0; j < floors.GetLength(1); j++)
            {
                // An unset cell prints as "E".
                row.Append((floors[i, j] ?? "E").PadRight(3));
            }
            text.AppendLine(row.ToString().TrimEnd());
        }
    }
}
