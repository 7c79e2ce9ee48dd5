// The host's part of what Unity does: it loads the scene, runs the frames and turns typed commands into
// taps, long presses, clicks, key presses, flicks, rubs and trigger contacts. It prints the game's
// notifications and story blocks as they show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps one writer for everything it prints and remembers which notifications and story objects
/// were printed on the last frame, so each is printed once for as long as it stays visible. Run is
/// the way in for typed commands, and every command that counts as input is followed by one frame
/// so the game reacts before the next command.
/// </summary>
public class GameHost
{
    readonly TextWriter output;
    /// <summary>
    /// Each Report replaces this set instead of adding to it, so an object that hides and later
    /// shows again is printed again.
    /// </summary>
    HashSet<GameObject> shown = new HashSet<GameObject>();

    public GameHost(TextWriter output) { this.output = output; }

    /// <summary>GAME_SAVE_PATH, else a folder "save" under the working folder.</summary>
    public static string SaveFolder()
    {
        return Environment.GetEnvironmentVariable("GAME_SAVE_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "save");
    }

    /// <summary>
    /// Loading and then waiting one second runs about 30 frames, because one second divided by
    /// FrameTime is 30. The game's setup and its first notifications are therefore printed before
    /// any command.
    /// </summary>
    public void Start(string saveFolder = null)
    {
        Load(saveFolder);
        Wait(1f);
    }

    /// <summary>Loads the scene; the first frame has not run yet.</summary>
    public void Load(string saveFolder)
    {
        // This is set before the scene is built, so any script that reads the data path while the
        // scene loads gets this folder.
        Application.persistentDataPath = saveFolder ?? SaveFolder();
        Scene.Build();
        // Only the message is written; the stack trace and log type are dropped.
        Application.logMessageReceived += (message, stack, type) => output.WriteLine(message);
    }

    public void Wait(float seconds)
    {
        // The frame count is seconds divided by FrameTime, rounded. For example, 1 s gives 30
        // frames, 0.05 s gives 1.5 which rounds to 2, and 0.01 s gives 0.3 which rounds to 0, so
        // no frame runs. Wait(FrameTime) gives exactly one frame. The loop also stops early once
        // the game has quit.
        for (int i = 0; i < Math.Round(seconds / Scene.FrameTime) && !EngineHost.HasQuit; i++)
        {
            EngineHost.Frame(Scene.FrameTime);
            // Reporting after every frame catches objects that are visible for a single frame
            // only.
            Report();
        }
    }

    /// <summary>Prints each notification, talk box and story block that has come up since the last frame.</summary>
    void Report()
    {
        // The story canvas is looked up by name on every frame. Its direct children are the talk
        // box, the black background and the story panels that Scene.Story builds.
        Transform story = GameObject.Find("StoryCanvas").transform;
        // The candidates are root objects whose names end in "Noti(Clone)" plus the direct
        // children of the story canvas. Inactive objects and the background named "BG" are left
        // out.
        HashSet<GameObject> now = new HashSet<GameObject>(EngineHost.Roots.Where(go => go.name.EndsWith("Noti(Clone)"))
            .Concat(story.Cast<Transform>().Select(t => t.gameObject)).Where(go => go.activeInHierarchy && go.name != "BG"));
        // Only objects that were absent on the previous frame are printed. Labels are joined with
        // ": ", empty ones are skipped and newlines become " / ". For example, a talk box with
        // BigText "Hi" and an empty SmallText prints "[talk] Hi".
        foreach (GameObject go in now.Where(go => !shown.Contains(go)))
            output.WriteLine("[" + (go.name.EndsWith("Noti(Clone)") ? "notification" : go.name.StartsWith("TalkBox") ? "talk" : "story") + "] "
                + string.Join(": ", Texts(go.transform).Select(t => t.text.Replace("\n", " / ")).Where(t => t != "")));
        shown = now;
    }

    /// <summary>
    /// Walks depth first with the parent before its children, and leaves out an inactive object
    /// together with everything under it, so hidden labels never print.
    /// </summary>
    static IEnumerable<Text> Texts(Transform root)
    {
        if (!root.gameObject.activeInHierarchy) yield break;
        if (root.GetComponent<Text>() != null) yield return root.GetComponent<Text>();
        foreach (Transform child in root)
            foreach (Text t in Texts(child)) yield return t;
    }

    /// <summary>
    /// A double-quoted run becomes one word without its quotes; everything else splits on
    /// whitespace. For example, tap "Main Camera" gives ["tap", "Main Camera"], and "" gives one
    /// empty word.
    /// </summary>
    static List<string> Words(string line)
    {
        return Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
    }

    /// <summary>An active object by name, or any object by its path of names from a root ("A/B/C", "C[1]" for the second C).</summary>
    public static GameObject Find(string spec)
    {
        // A spec without '/' is first tried with GameObject.Find, which only returns active
        // objects. If that fails, or the spec has a '/', the code walks names from the roots
        // instead, and that walk does not check whether objects are active.
        GameObject found = spec.Contains('/') ? null : GameObject.Find(spec);
        if (found != null) return found;
        foreach (string part in spec.Split('/'))
        {
            // The lazy name group leaves a trailing [n] for the index group. "C[1]" therefore
            // gives name C and index 1, meaning the second sibling named C in child order. A part
            // without brackets gives index 0.
            Match m = Regex.Match(part, @"^(.*?)(?:\[(\d+)\])?$");
            string name = m.Groups[1].Value;
            int index = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
            IEnumerable<GameObject> options = found == null ? EngineHost.Roots : found.transform.Cast<Transform>().Select(t => t.gameObject);
            found = options.Where(go => go.name == name).Skip(index).FirstOrDefault();
            // If any step of the path finds nothing, the whole lookup returns null.
            if (found == null) return null;
        }
        return found;
    }

    static T Part<T>(string spec) where T : Component
    {
        GameObject go = Find(spec);
        // Returns null when the object is missing or when it has no component of type T.
        return go == null ? null : go.GetComponent<T>();
    }

    /// <summary>Runs one command; a touch, a click or a key comes in a frame, so one frame runs after it.</summary>
    public void Run(string line)
    {
        List<string> w = Words(line);
        // A blank or whitespace-only line prints nothing, not even the echo.
        if (w.Count == 0) return;
        output.WriteLine("> " + line);
        bool input = false;
        // An Unreadable exception is the host's own reading failure, so no frame runs after it.
        // Any other exception comes from game code and is logged, and input is set to true so the
        // frame still runs.
        try { input = Act(w); }
        catch (Unreadable e) { output.WriteLine("could not read that: " + e.Message); }
        catch (Exception e) { EngineHost.LogException(e); input = true; }
        if (input) Wait(Scene.FrameTime);
        // This is printed after every command once the game has quit, including commands typed
        // after that point.
        if (EngineHost.HasQuit) output.WriteLine("the game has quit");
    }

    /// <summary>The host's own reading of a command failed; what the game's scripts throw is theirs and is logged.</summary>
    class Unreadable : Exception { public Unreadable(string message) : base(message) { } }

    static float Number(List<string> w, int i)
    {
        // The invariant culture makes "0.5" read the same on every machine, and NumberStyles.Float
        // also accepts forms such as "1e2". A missing word or a non-number throws Unreadable.
        if (w.Count > i && float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
        throw new Unreadable(w[0] + " wants a number");
    }

    bool Act(List<string> w)
    {
        // When there is no second word, arg is the empty string, and it is passed on and printed
        // as is.
        string arg = w.Count > 1 ? w[1] : "";
        switch (w[0])
        {
            case "wait":
                Wait(Number(w, 1));
                output.WriteLine("waited " + arg + " s");
                // Returns false because Wait has already run its own frames.
                return false;
            case "tap":
                // The word "screen" means the TapGesture on the main camera; anything else is
                // taken as an object spec.
                TapGesture tap = arg == "screen" ? Camera.main.GetComponent<TapGesture>() : Part<TapGesture>(arg);
                Say(tap, "tap", arg, g => g.Tap());
                return true;
            case "hold":
                Say(Part<LongPressGesture>(arg), "hold", arg, g => g.Press());
                return true;
            case "click":
                Button button = Part<Button>(arg);
                // An inactive or non-interactable button is refused, as a real click would be.
                // Otherwise its listeners are invoked directly, and the frame still runs in both
                // cases.
                if (button == null) output.WriteLine("no button at " + arg);
                else if (!button.gameObject.activeInHierarchy || !button.interactable)
                    output.WriteLine("not clicked: " + arg + " is " + (button.gameObject.activeInHierarchy ? "not interactable" : "inactive"));
                else { button.onClick.Invoke(); output.WriteLine("clicked " + arg); }
                return true;
            case "key":
                // Enum.TryParse is case-sensitive here, so "Space" reads but "space" does not. A
                // numeric string is also accepted as a KeyCode value.
                if (!Enum.TryParse(arg, out KeyCode key)) throw new Unreadable("no key " + arg);
                EngineHost.PressKey(key);
                output.WriteLine("pressed " + arg);
                return true;
            case "touch":
            case "untouch":
                GameObject a = Find(arg), b = w.Count > 2 ? Find(w[2]) : null;
                // w[2] is only read in the message when done is true, and done needs b to be
                // non-null, which needs w.Count > 2. A missing name and a refused contact print
                // the same message.
                bool done = a != null && b != null && EngineHost.Contact(a, b, w[0] == "touch");
                // The verb plus "ed" gives "touched" or "untouched".
                output.WriteLine(done ? w[0] + "ed " + arg + " and " + w[2] : "no contact: both need to be active with an enabled collider");
                return true;
            case "flick":
                // Both numbers are required. The flick always starts at the zero vector.
                Vector2 to = new Vector2(Number(w, 1), Number(w, 2));
                Say(Camera.main.GetComponent<FlickGesture>(), "flick", to.ToString(), g => g.Flick(Vector2.zero, to));
                return true;
            case "rub":
                // The first TransformGesture found is used, whichever object it is on. The count
                // is truncated, so "2.7" gives 2 moves and a negative count gives none.
                TransformGesture area = UnityEngine.Object.FindObjectsOfType<TransformGesture>().FirstOrDefault();
                int moves = (int)Number(w, 1);
                Say(area, "rub", arg + " times", g => { for (int i = 0; i < moves; i++) g.Move(); });
                return true;
            case "show":
                Show(arg);
                return false;
            case "state":
                State();
                return false;
        }
        output.WriteLine("unknown command: " + w[0] + " (wait, tap, hold, click, key, touch, untouch, flick, rub, show, state)");
        return false;
    }

    /// <summary>
    /// Reports and skips when the component is missing, inactive or disabled. The verb is printed
    /// only after the action has run.
    /// </summary>
    void Say<T>(T gesture, string verb, string what, Action<T> act) where T : Behaviour
    {
        if (gesture == null || !gesture.isActiveAndEnabled) { output.WriteLine("nothing active to " + verb + ": " + what); return; }
        act(gesture);
        output.WriteLine(verb + ": " + what);
    }

    void Show(string spec)
    {
        GameObject root = Find(spec);
        if (root == null) { output.WriteLine("nothing at " + spec); return; }
        // With a '/', the spec's parent part is kept and the last step is replaced by the object's
        // real name, which drops any index: "A/C[1]" prints as "A/C". Without a '/', only the name
        // is used.
        Walk(root.transform, spec.Contains('/') ? spec.Substring(0, spec.LastIndexOf('/') + 1) + root.name : root.name);
    }

    void Walk(Transform t, string path)
    {
        // An inactive object is skipped together with its whole subtree.
        if (!t.gameObject.activeInHierarchy) return;
        Text text = t.GetComponent<Text>();
        Button button = t.GetComponent<Button>();
        if (text != null) output.WriteLine(path + ": " + text.text.Replace("\n", " | "));
        if (button != null) output.WriteLine(path + " [button" + (button.interactable ? "" : ", not interactable") + "]");
        Image image = t.GetComponent<Image>();
        // A sprite with no name is not printed.
        if (image != null && image.sprite != null && !string.IsNullOrEmpty(image.sprite.name)) output.WriteLine(path + " [sprite " + image.sprite.name + "]");
        MiniGame3 wheel = t.GetComponent<MiniGame3>();
        if (wheel != null) output.WriteLine(path + ": the wheel has " + wheel.cTop + " on top, " + wheel.cBot + " below");
        // A ball must sit directly under an object that has MiniGame3, because its height is
        // compared with that parent's Wheel.
        if (t.GetComponent<BallScript>() != null)
            output.WriteLine(path + ": a " + Colour(t.GetComponent<Renderer>().material.color) + " ball, "
                + (t.position.y > t.parent.GetComponent<MiniGame3>().Wheel.position.y ? "above" : "below") + " the wheel");
        foreach (Transform child in t)
        {
            // n counts earlier siblings that share this child's name, so the printed paths use the
            // same [n] form that Find reads. The first "Text" child has no index and the third is
            // "Text[2]".
            int n = t.Cast<Transform>().TakeWhile(c => c != child).Count(c => c.name == child.name);
            Walk(child, path + "/" + child.name + (n > 0 ? "[" + n + "]" : ""));
        }
    }

    static string Colour(Color c)
    {
        // Only exact red, green and white get names; any other colour prints through
        // Color.ToString.
        return c.Equals(Color.red) ? "red" : c.Equals(Color.green) ? "green" : c.Equals(Color.white) ? "white" : c.ToString();
    }

    void State()
    {
        // These are read through static instances, so the scene must already be built.
        GameFunction g = GameFunction.instance;
        PlayerScript p = PlayerScript.instance;
        LevelScript level = MenuScript.instance.RunObject.GetComponent<LevelScript>();
        output.WriteLine("GameMode: " + g.GameMode + "  Name: " + g.Name + "  Coin: " + g.Coin + "  Gem: " + g.Gem + "  Pill: " + g.Pill);
        output.WriteLine("Level: " + g.Level + "  Exp: " + g.ExpNow + " of " + g.ExpNext + "  Atk: " + g.Atk + "  Def: " + g.Def);
        // Sleepy is the weight of animator layer 1, which Scene.Boy names "Sleepy". Both values
        // print with two decimals in the invariant culture.
        output.WriteLine("Score: " + level.Score + "  StuckTime: " + p.StuckTime.ToString("0.00", CultureInfo.InvariantCulture) + "  Damaged: " + p.Damaged
            + "  Sleepy: " + p.anim.GetLayerWeight(1).ToString("0.00", CultureInfo.InvariantCulture));
        output.WriteLine("Wearing: " + p.Weapon.Name + ", " + p.Body.Name + "  Inventory: " + g.Inventory.Count + " items");
        AudioSource music = MenuScript.instance.audioSource;
        output.WriteLine("Story: " + StoryScript.instance.storyState + "  TimeScale: " + Time.timeScale
            + "  Music: " + (music.isPlaying ? music.clip.name : "none") + "  Boy at " + p.transform.position);
        // A lane is looked for only while RunObject is active. It is the last child whose name
        // ends in " Lane:" plus CurrentLane, and nothing is printed when there is none.
        Transform lane = level.gameObject.activeInHierarchy ? level.transform.Cast<Transform>().LastOrDefault(t => t.name.EndsWith(" Lane:" + level.CurrentLane)) : null;
        if (lane != null) output.WriteLine("Lane: RunObject/" + lane.name);
    }
}
