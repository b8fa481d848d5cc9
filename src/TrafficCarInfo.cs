/*
 * Tags a traffic car with the id PlayerCar's trigger reads.
 */
using UnityEngine;

public class TrafficCarInfo : MonoBehaviour {

	public int id;

}
