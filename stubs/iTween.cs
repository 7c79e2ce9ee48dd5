// Stand-in for the iTween tween plug-in: a small replacement with the calls the game makes. Each tween
// is a component on its target that runs over the frames (game time, linear) and ends at its value; a
// punch returns to where it began. When a tween starts it stops an older one of the same kind on that
// object. Keys read: "x", "y", "z", "time", "delay", "islocal".
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only linear exists here and every tween runs linearly; real iTween has many ease types,
    /// reads an "easetype" key and defaults to easeOutExpo.
    /// </summary>
    public enum EaseType { linear }

    string kind;
    Hashtable args;
    bool isFrom, isLocal, begun;
    float time, delay, passed;
    Vector3 from, to, amount;
    Color colorTo, colorFrom;
    float alphaTo = -1f;

    public static Hashtable Hash(params object[] pairs)
    {
        Hashtable table = new Hashtable();
        // An odd count drops the last item in this stub, whereas real iTween logs an error and
        // returns null.
        for (int i = 0; i + 1 < pairs.Length; i += 2) table[pairs[i]] = pairs[i + 1];
        return table;
    }

    static iTween Launch(GameObject target, string kind, Hashtable args, bool isFrom)
    {
        iTween t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = args;
        t.isFrom = isFrom;
        // Keys such as "oncomplete", "looptype" and "easetype" are ignored here, while real iTween
        // acts on them.
        t.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        t.delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        t.isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
        return t;
    }

    static Hashtable Axes(Vector3 v, float time) { return Hash("x", v.x, "y", v.y, "z", v.z, "time", time); }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args, false); }
    public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, "move", args, true); }
    public static void MoveFrom(GameObject target, Vector3 position, float time) { Launch(target, "move", Axes(position, time), true); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args, false); }
    public static void ScaleFrom(GameObject target, Vector3 scale, float time) { Launch(target, "scale", Axes(scale, time), true); }
    public static void ColorTo(GameObject target, Color color, float time) { Launch(target, "color", Hash("time", time), false).colorTo = color; }
    public static void FadeTo(GameObject target, float alpha, float time) { Launch(target, "color", Hash("time", time), false).alphaTo = alpha; }
    public static void PunchPosition(GameObject target, Vector3 amount, float time) { Launch(target, "punchposition", Hash("time", time), false).amount = amount; }
    public static void PunchRotation(GameObject target, Vector3 amount, float time) { Launch(target, "punchrotation", Hash("time", time), false).amount = amount; }

    Vector3 Current
    {
        get
        {
            if (kind == "scale") return transform.localScale;
            if (kind == "punchrotation") return transform.eulerAngles;
            return isLocal ? transform.localPosition : transform.position;
        }
        set
        {
            if (kind == "scale") transform.localScale = value;
            else if (kind == "punchrotation") transform.eulerAngles = value;
            else if (isLocal) transform.localPosition = value;
            else transform.position = value;
        }
    }

    Color? Tint
    {
        get
        {
            if (GetComponent<SpriteRenderer>() != null) return GetComponent<SpriteRenderer>().color;
            if (GetComponent<Graphic>() != null) return GetComponent<Graphic>().color;
            return null;
        }
        set
        {
            if (GetComponent<SpriteRenderer>() != null) GetComponent<SpriteRenderer>().color = value.Value;
            else if (GetComponent<Graphic>() != null) GetComponent<Graphic>().color = value.Value;
        }
    }

    void Begin()
    {
        begun = true;
        foreach (iTween other in gameObject.components.OfType<iTween>().ToList())
            if (other != this && other.begun && other.kind == kind) { other.enabled = false; Destroy(other); }
        from = Current;
        to = from;
        if (args.ContainsKey("x")) to.x = Convert.ToSingle(args["x"]);
        if (args.ContainsKey("y")) to.y = Convert.ToSingle(args["y"]);
        if (args.ContainsKey("z")) to.z = Convert.ToSingle(args["z"]);
        if (isFrom)
        {
            Vector3 start = to;
            to = from;
            from = start;
            Current = from;
        }
        colorFrom = Tint ?? Color.white;
        if (alphaTo >= 0) { colorTo = colorFrom; colorTo.a = alphaTo; }
    }

    void Update()
    {
        if (delay > 0) { delay -= Time.deltaTime; if (delay > 0) return; }
        if (!begun) Begin();
        passed += Time.deltaTime;
        float p = time <= 0 ? 1f : Mathf.Clamp01(passed / time);
        if (kind == "color") { if (Tint.HasValue) Tint = Color.Lerp(colorFrom, colorTo, p); }
        else if (kind.StartsWith("punch")) Current = from + amount * (Mathf.Sin(p * Mathf.PI * 4f) * (1f - p));
        else Current = Vector3.Lerp(from, to, p);
        if (p >= 1f) Destroy(this);
    }
}
