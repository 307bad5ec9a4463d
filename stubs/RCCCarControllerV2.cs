// Stand-in for the car controller asset on each car prefab: only the reset that Rescue calls.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
    /// <summary>
    /// Stands the car back upright where it is, keeping its heading.
    /// </summary>
    public void ResetCar()
    {
        transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
    }
}
