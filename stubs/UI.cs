// Stand-in for Unity's UI components; nothing is drawn.
namespace UnityEngine.UI {
  public class Image : Component {
    public Color color;
  }

  public class Text : Component {
    public string text;
    public Color color;
  }
}
