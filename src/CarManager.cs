/*
 * Reports the player car's trigger contacts to the GameController and keeps a guide arrow aimed at
 * the current track point. A checkpoint raises the parking flag while the car is inside it; a
 * finish hides itself and raises the win flag.
 */
using UnityEngine;

public class CarManager : MonoBehaviour
{

	public GameController gc;
	public Transform arrow;


	void Start ()
	{
	
	}

	void Update ()
	{
		arrow.LookAt(GameController.Instance.currentPointsTrack[GameController.Instance.numPoint].transform);
	}

	void OnCollisionEnter (Collision coll)
	{
		if (!coll.gameObject.CompareTag ("ground")) {
			if (coll.relativeVelocity.magnitude > 10) {
			}
		} 
	}

	void OnTriggerEnter (Collider coll)
	{
		if (coll.CompareTag("checkpoint"))
		{
			coll.gameObject.SetActive (false);
			gc.isInParckingPos = true;
		}
		else if (coll.CompareTag("finish"))
		{
			coll.gameObject.SetActive (false);
			GameController.Instance.isWin = true;
		}
	}

	void OnTriggerExit(Collider coll)
	{
		if (coll.CompareTag("checkpoint"))
		{
			gc.isInParckingPos = false;
		}
	}

}
