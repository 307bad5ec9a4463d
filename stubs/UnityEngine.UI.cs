// Stand-in for Unity's UI module: the fields of Text, Image and Button that the scripts use.
namespace UnityEngine.UI;

public class Text : Behaviour
{
    public string text;
    public Color color = Color.black;
}

public class Image : Behaviour
{
    public Sprite sprite;
}

public class Button : Behaviour
{
    public bool interactable = true;
}
