// Replacement for the iTween asset-store script: the calls the game makes, eased linearly.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeInSine,
        easeOutExpo,
        easeOutBack,
        easeOutElastic,
        easeInOutBounce
    }

    enum Kind { Scale, Move, MoveBy, Rotate, Fade, Shake }

    static List<iTween> tweens = new List<iTween>();

    Kind kind;
    Hashtable args;
    Vector3 from, to;
    float time, delay, elapsed;
    int frames;
    bool running, stopped;
    List<Component> faded;
    List<float> alphaFrom = new List<float>();
    List<float> alphaTo = new List<float>();

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i].ToString().ToLower()] = args[i + 1];
        }
        return hash;
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale).to = (Vector3)args["scale"];
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        Vector3 scale = target.transform.localScale;
        target.transform.localScale = (Vector3)args["scale"];
        Launch(target, args, Kind.Scale).to = scale;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move).to = (Vector3)args["position"];
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.MoveBy).to = (Vector3)args["amount"];
    }

    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        Launch(target, Hash("rotation", rotation, "time", time), Kind.Rotate).to = rotation;
    }

    public static void FadeTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Fade).to = new Vector3(Alpha(args), 0);
    }

    public static void FadeFrom(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, Kind.Fade);
        tween.FindFaded(Alpha(args));
        List<float> alphas = tween.alphaFrom;
        tween.alphaFrom = tween.alphaTo;
        tween.alphaTo = alphas;
        foreach (Component c in tween.faded)
        {
            SetAlpha(c, Alpha(args));
        }
    }

    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Shake).to = (Vector3)args["amount"];
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in tweens.ToArray())
        {
            if (tween == null)
            {
                tweens.Remove(tween);
            }
            else if (tween.gameObject == target)
            {
                tween.Dispose();
            }
        }
    }

    /// <summary>
    /// Only time, delay, the target value and the oncomplete keys are ever read. Other keys such as
    /// easetype, islocal and looptype are stored but ignored, whereas iTween honours them, so here
    /// moves always use world position and never loop.
    /// </summary>
    static iTween Launch(GameObject target, Hashtable args, Kind kind)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        tweens.Add(tween);
        return tween;
    }

    static float Alpha(Hashtable args)
    {
        return Convert.ToSingle(args.ContainsKey("amount") ? args["amount"] : args["alpha"]);
    }

    void Dispose()
    {
        stopped = true;
        tweens.Remove(this);
        if (this != null)
        {
            Destroy(this);
        }
    }

    void Begin()
    {
        running = true;
        foreach (iTween other in tweens.ToArray())
        {
            if (other != this && other != null && other.running && other.kind == kind && other.gameObject == gameObject)
            {
                other.Dispose();
            }
        }
        Transform t = transform;
        if (kind == Kind.Scale)
        {
            from = t.localScale;
        }
        else if (kind == Kind.Move || kind == Kind.Shake)
        {
            from = t.position;
        }
        else if (kind == Kind.MoveBy)
        {
            from = t.position;
            to = from + to;
        }
        else if (kind == Kind.Rotate)
        {
            from = t.rotation.eulerAngles;
            to = new Vector3(Near(from.x, to.x), Near(from.y, to.y), Near(from.z, to.z));
        }
        else if (faded == null)
        {
            FindFaded(to.x);
        }
    }

    static float Near(float a, float b)
    {
        return a + Mathf.DeltaAngle(a, b);
    }

    void FindFaded(float alpha)
    {
        faded = new List<Component>();
        faded.AddRange(GetComponentsInChildren<SpriteRenderer>(true));
        faded.AddRange(GetComponentsInChildren<Graphic>(true));
        foreach (Component c in faded)
        {
            alphaFrom.Add(c is SpriteRenderer ? ((SpriteRenderer)c).color.a : ((Graphic)c).color.a);
            alphaTo.Add(alpha);
        }
    }

    static void SetAlpha(Component c, float a)
    {
        SpriteRenderer sprite = c as SpriteRenderer;
        Color color = sprite ? sprite.color : ((Graphic)c).color;
        color.a = a;
        if (sprite)
        {
            sprite.color = color;
        }
        else
        {
            ((Graphic)c).color = color;
        }
    }

    void Update()
    {
        if (stopped)
        {
            return;
        }
        elapsed += Time.deltaTime;
        if (elapsed < delay)
        {
            return;
        }
        if (!running)
        {
            Begin();
        }
        float p = time > 0 ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
        Apply(p);
        if (p >= 1f)
        {
            Complete();
        }
    }

    void Apply(float p)
    {
        Transform t = transform;
        switch (kind)
        {
            case Kind.Scale:
                t.localScale = Vector3.Lerp(from, to, p);
                break;
            case Kind.Move:
            case Kind.MoveBy:
                t.position = Vector3.Lerp(from, to, p);
                break;
            case Kind.Rotate:
                t.rotation = Quaternion.Euler(Vector3.Lerp(from, to, p));
                break;
            case Kind.Fade:
                for (int i = 0; i < faded.Count; i++)
                {
                    if (faded[i] != null)
                    {
                        SetAlpha(faded[i], alphaFrom[i] + (alphaTo[i] - alphaFrom[i]) * p);
                    }
                }
                break;
            case Kind.Shake:
                // The offset flips sign each frame and shrinks linearly to zero. iTween instead
                // shakes by a random offset within the diminishing amount.
                float side = ++frames % 2 == 0 ? 1f : -1f;
                t.position = p < 1f ? from + to * (side * (1f - p)) : from;
                break;
        }
    }

    void Complete()
    {
        Dispose();
        if (!args.ContainsKey("oncomplete"))
        {
            return;
        }
        GameObject target = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
        string method = (string)args["oncomplete"];
        if (args.ContainsKey("oncompleteparams"))
        {
            target.SendMessage(method, args["oncompleteparams"]);
        }
        else
        {
            target.SendMessage(method);
        }
    }

    void OnDestroy()
    {
        tweens.Remove(this);
    }
}
