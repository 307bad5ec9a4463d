using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Skills panel of the car shop. Shows the stored skill levels of the car on display.
/// </summary>
public class UpdateSkills : MonoBehaviour
{
    public Text[] skillTexts;

    public void LoadPP(int carId)
    {
        for (int i = 0; i < skillTexts.Length; i++)
        {
            // A level never stored reads 0.
            skillTexts[i].text = PlayerPrefs.GetInt("skill_" + carId + "_" + i).ToString();
        }
    }
}
