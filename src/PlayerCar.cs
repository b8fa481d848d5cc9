/*
 * Player-car behaviour that drives the brake lights from the RCC controller and publishes
 * collision strength and pass scoring through StaticVariables. Start caches the controller and
 * starts a 0.1 s polling loop for the lights. Touching a TrafficCarTrigger records that car's id;
 * for each new car it also records the trigger's x position and a score amount chosen from the
 * current speed.
 */
using UnityEngine;
using System.Collections;

public class PlayerCar : MonoBehaviour {

	//track how many cars ai passed.
	private int lastTriggeredTrafficCarId;
	private int lastNearTrafficCarId;

	private RCC_CarControllerV3 carController;

	public GameObject brakeLights;

	void Start () {
		carController = GetComponent<RCC_CarControllerV3> ();
		StartCoroutine(DelayedUpdate(0.1f));

	}

	void Update () {
	}

	//Brake lights update.
	private IEnumerator DelayedUpdate(float delay) {
		while (true) {
			yield return new WaitForSeconds (delay);

			//brake lights update
			if (carController.brakeInput > 0.1f) {
				brakeLights.SetActive (true);
			} else {
				brakeLights.SetActive (false);
			}
		}
	}


	void OnCollisionEnter(Collision col){
		// Stores the impact's relative speed for other scripts to read.
		StaticVariables.crashDamage = col.relativeVelocity.magnitude;
	}

	void OnTriggerEnter(Collider col){

		if (col.gameObject.tag == "TrafficCarTrigger") {
			lastTriggeredTrafficCarId = col.gameObject.GetComponent<TrafficCarInfo> ().id;
			StaticVariables.lastTriggeredTrafficCarId = lastTriggeredTrafficCarId;
			// Scoring runs only when this id differs from the previous one, so the same car
			// triggered twice in a row scores once.
			if (lastNearTrafficCarId != lastTriggeredTrafficCarId) {
				lastNearTrafficCarId = lastTriggeredTrafficCarId;
				StaticVariables.triggeredTrafficCarPositionX = col.gameObject.transform.position.x;
				float speed = GetComponent<RCC_CarControllerV3> ().speed;
				// Later checks overwrite earlier ones: a speed of 210 matches both the
				// 200-and-over and the 200-220 checks and ends at 250; below 100 nothing is set
				// and the previous amount stays.
				if (speed >= 100 && speed < 150) {
					StaticVariables.addScoreAmount = 100;
				} 
				if (speed >= 150 && speed < 200) {
					StaticVariables.addScoreAmount = 150;
				}
				if (speed >= 200) {
					StaticVariables.addScoreAmount = 200;
				} 
				if (speed >= 200 && speed < 220) {
					StaticVariables.addScoreAmount = 250;
				} 
				if (speed >= 220 && speed < 240) {
					StaticVariables.addScoreAmount = 300;
				}
				if (speed >= 240 && speed < 260) {
					StaticVariables.addScoreAmount = 350;
				}
				if (speed >= 260 && speed < 280) {
					StaticVariables.addScoreAmount = 400;
				}
				if (speed >= 280 && speed < 300) {
					StaticVariables.addScoreAmount = 450;
				}
				if (speed >= 300 && speed < 320) {
					StaticVariables.addScoreAmount = 500;
				}
				if (speed >= 320 && speed < 340) {
					StaticVariables.addScoreAmount = 600;
				}
				if (speed >= 340) {
					StaticVariables.addScoreAmount = 700;
				}
			}
		}
	}
		
}
