// Stand-in for Unity's UI package (UnityEngine.UI), which can't be had here: a text and an image as
// plain components, with only the members the game's scripts use.
namespace UnityEngine.UI
{
  public class Text : Component
  {
    public string text = "";
  }

  public class Image : Component
  {
    public Color color = Color.white;
  }
}
