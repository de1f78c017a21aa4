// Stand-in for the iTween tween library, which can't be had here: a component added to the target
// that tweens it linearly over "time" seconds. Only the calls the game's scripts make; all positions
// are local.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
  string kind;
  Hashtable args;
  float elapsed;
  Vector3 start;

  public static Hashtable Hash(params object[] pairs)
  {
    Hashtable hash = new Hashtable();
    for (int i = 0; i < pairs.Length; i += 2) hash[pairs[i]] = pairs[i + 1];
    return hash;
  }

  public static void MoveTo(GameObject target, Hashtable args) => Add(target, "MoveTo", args);
  public static void MoveBy(GameObject target, Hashtable args) => Add(target, "MoveBy", args);
  public static void ScaleTo(GameObject target, Hashtable args) => Add(target, "ScaleTo", args);
  public static void ShakeScale(GameObject target, Hashtable args) => Add(target, "ShakeScale", args);
  public static void ValueTo(GameObject target, Hashtable args) => Add(target, "ValueTo", args);

  static void Add(GameObject target, string kind, Hashtable args)
  {
    iTween tween = target.AddComponent<iTween>();
    tween.kind = kind;
    tween.args = args;
  }

  float Get(string key, float otherwise) => args.ContainsKey(key) ? System.Convert.ToSingle(args[key]) : otherwise;

  Vector3 Given(Vector3 otherwise) => new Vector3(Get("x", otherwise.x), Get("y", otherwise.y), Get("z", otherwise.z));

  static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);

  void Start()
  {
    start = kind.StartsWith("Move") ? transform.localPosition : transform.localScale;
  }

  void Update()
  {
    elapsed += Time.deltaTime;
    float t = elapsed / Get("time", 1);
    // "pingpong" goes back and forth until the object goes.
    bool loop = (string)args["looptype"] == "pingpong";
    t = loop ? 1 - System.Math.Abs(t % 2 - 1) : System.Math.Min(t, 1);
    Vector3 by = Given(new Vector3(0, 0, 0));
    switch (kind)
    {
      case "MoveTo": transform.localPosition = Lerp(start, Given(start), t); break;
      case "MoveBy": transform.localPosition = Lerp(start, new Vector3(start.x + by.x, start.y + by.y, start.z + by.z), t); break;
      case "ScaleTo": transform.localScale = Lerp(start, args["scale"] is Vector3 scale ? scale : Given(start), t); break;
      case "ShakeScale":
        // Shakes by up to the given amounts and ends on the original scale.
        transform.localScale = t < 1 ? new Vector3(start.x + Random.Range(-by.x, by.x), start.y + Random.Range(-by.y, by.y), start.z + Random.Range(-by.z, by.z)) : start;
        break;
      case "ValueTo":
        float value = Get("from", 0) + (Get("to", 0) - Get("from", 0)) * t;
        foreach (Component c in gameObject.components) Engine.Call(c, (string)args["onupdate"], value);
        break;
    }
    if (t >= 1 && !loop) enabled = false;
  }
}
