using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The popup that GameController.ChangeTimer shows when time is added or taken. Index 0 of the
/// icons and colours marks a good change, and index 1 a bad one.
/// </summary>
public class TimeInfo : MonoBehaviour
{
    public Text timeText;
    public Image icon;
    public Sprite[] timeIcons;
    public Text messageText;
    public Color[] messageColor;
}
