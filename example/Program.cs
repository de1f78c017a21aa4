// The example that does Unity's part: it builds in code the objects the scene would hold, runs the
// first frame, then plays the commands typed on standard input (see README) until the input ends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

// Made first: SaveManager's Start must run before BarBackManager's.
New<SaveManager>("SaveManager");
// OpenWindow and the jewel count in show look only at this object's direct children, and BarBack
// is made under it below.
GameObject background = new GameObject("Background");

// Prefabs are kept under an inactive holder, so they never run.
GameObject prefabs = new GameObject("Prefabs");
// activeInHierarchy checks every parent, so Engine.Frame never starts or updates anything under
// this holder; an Instantiate copy keeps the prefab's own activeSelf, which is true, and takes a
// new parent, so copies do run.
prefabs.SetActive(false);
// Prefab puts each prefab on an object that also has an Image, so a copied bar or window carries
// both components.
GameObject jewel = Prefab<UpDestroy>("Jewel").gameObject;
GameObject saveNotice = Prefab<UpDestroy>("SaveNotice").gameObject;
BuyImage window = Prefab<BuyImage>("BuyImage");
// The text is a child of the window, so Engine.Copy points a copied window's field at the copy's
// own text, not at this one.
window.needMoneyText = New<Text>("NeedMoneyText", window.transform);
BarPf bar = Prefab<BarPf>("Bar");
// Neither the window nor the jewel lies in the bar's tree, so copied bars keep these references to
// the prefabs themselves.
bar._buyImage = window.gameObject;
bar._jwerly = jewel;
// Slots counts how many of these ten children are active.
for (int i = 0; i < 10; i++) New<Image>("Point", bar.transform);

BarBackManager barBack = New<BarBackManager>("BarBack", background.transform);
barBack.barPf = bar.gameObject;
barBack.moneyText = New<Text>("MoneyText");
GameManager game = New<GameManager>("GameManager");
game.levelNumText = New<Text>("LevelNumText");
game.autoSaveImagePf = saveNotice;
game.UIBack = new GameObject("UIBack");
AdManager ad = New<AdManager>("AdManager");
ad.adButton = New<Image>("AdButton").gameObject;
ad.adRemainTime = New<Text>("AdRemainTime");
Text adEffectText = New<Text>("AdEffectTestText");
adEffectText.gameObject.AddComponent<AdEffectTestText>();
GameObject hint = New<Image>("StartTapNav").gameObject;
hint.AddComponent<StartTapNav>();

// This frame runs each Start in the order the components were added, before any command is read.
Engine.Frame();
string line;
while ((line = Console.ReadLine()) != null)
{
  // Runs of spaces are dropped; word is the first argument, or null when there is none.
  string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
  string word = words.ElementAtOrDefault(1);
  int frames = 1;
  switch (words.FirstOrDefault())
  {
    // wait S runs round(S × 60) frames: 0.1 gives 6, 0.017 gives 1, 0 gives none; a negative or
    // unreadable S falls to default.
    case "wait" when words.Length == 2 && float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0:
      for (int f = (int)Math.Round(seconds * 60); f > 0; f--) Engine.Frame();
      break;
    // tap runs no frame itself; n must index the 100 bars Bars returns.
    case "tap" when words.Length == 2 && int.TryParse(word, out int n) && n >= 0 && n < 100:
      Bars()[n].TapBar();
      break;
    // The when clause covers both words, so "buy x" is rejected; the newest window is used and no
    // frame runs.
    case "buy" or "close" when words.Length == 1:
      BuyImage open = OpenWindow();
      if (open == null) Console.WriteLine("no buy window is open");
      else if (words[0] == "buy") open.BuyBar();
      else open.Disappear();
      break;
    // With no argument the outcome is Finished; the stub Show calls the result callback at once
    // with the outcome set here.
    case "ad" when words.Length <= 2 && Named(word ?? "Finished", out ShowResult outcome):
      if (!ad.adButton.activeInHierarchy) { Console.WriteLine("the ad button is not shown"); break; }
      Advertisement.outcome = outcome;
      ad.ShowAd();
      break;
    // frames stays 1 for "key K"; with "key K F", TryParse writes F into it, and a failed parse
    // sends the line to default.
    case "key" when (words.Length == 2 || words.Length == 3 && int.TryParse(words[2], out frames) && frames > 0) && Named(word, out KeyCode key):
      Input.held.Add(key);
      Input.pressed.Add(key);
      for (; frames > 0; frames--)
      {
        Engine.Frame();
        // pressed is cleared after each frame, so GetKeyDown holds only in the first of the F
        // frames while GetKey holds in all.
        Input.pressed.Clear();
      }
      Input.held.Clear();
      break;
    case "show" when words.Length == 1:
      List<BarPf> bars = Bars();
      Console.WriteLine("level: " + game.levelNumText.text);
      Console.WriteLine("points: " + barBack.moneyText.text);
      Console.WriteLine(adEffectText.text);
      Console.WriteLine("ad button: " + (ad.adButton.activeSelf ? "on" : "off"));
      Console.WriteLine("ad time: " + ad.adRemainTime.text);
      // Four groups of 25 characters, one per bar from Slots, bar 0 first; the tests index them
      // after removing the spaces.
      Console.WriteLine("bars: " + string.Join(" ", Enumerable.Range(0, 4).Select(c => string.Concat(bars.Skip(c * 25).Take(25).Select(Slots)))));
      Console.WriteLine("buy window: " + (OpenWindow()?.needMoneyText.text ?? "none"));
      Console.WriteLine("hint: " + (hint.activeInHierarchy ? "on" : "off"));
      Console.WriteLine("jewels: " + Floating(background));
      Console.WriteLine("save notices: " + Floating(game.UIBack));
      break;
    default:
      Console.WriteLine("not a command: '" + line + "' (wait S, tap N, buy, close, ad [finished|skipped|failed], key Space|UpArrow|R [F], show)");
      break;
  }
}

// With no parent the object stays at the root.
T New<T>(string name, Transform parent = null) where T : Component, new()
{
  GameObject go = new GameObject(name);
  go.transform.parent = parent;
  return go.AddComponent<T>();
}

T Prefab<T>(string name) where T : Component, new() => New<Image>(name, prefabs.transform).gameObject.AddComponent<T>();

// Enum.TryParse also accepts numbers such as "1" and comma lists, so the name check keeps only a
// member's own name, case ignored: "space" passes, "1" does not.
bool Named<E>(string name, out E value) where E : struct, Enum =>
  Enum.TryParse(name, true, out value) && Enum.GetNames<E>().Contains(name, StringComparer.OrdinalIgnoreCase);

// The newest grid: BarBackManager makes its bars as the last children of BarBack.
List<BarPf> Bars() => barBack.transform.Cast<Transform>().Select(t => t.GetComponent<BarPf>()).TakeLast(100).ToList();

// The last BuyImage among Background's children, the newest copy, or null when none is there.
BuyImage OpenWindow() => background.transform.Cast<Transform>().Select(t => t.GetComponent<BuyImage>()).LastOrDefault(w => w != null);

// '.' while unbought, else the number of lit slots.
string Slots(BarPf b) => b.GetComponent<Image>().color.a < 1 ? "." : b.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf).ToString();

// Counts direct children that carry UpDestroy, the component the jewel and save notice prefabs are
// made with.
int Floating(GameObject parent) => parent.transform.Cast<Transform>().Count(t => t.GetComponent<UpDestroy>() != null);
