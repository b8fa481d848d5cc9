// Stand-in for the car controller asset: the controller drives its own car, speed in km/h rising with
// gas (or permanentGas) by engineTorque up to maxspeed and falling with brake by brakeTorque; the car
// moves forward by its speed and sideways by steer. Also the camera's target and the control settings.
using System;
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public float speed;
    public float gasInput;
    public float brakeInput;
    public float steerInput;
    public float maxspeed;
    public float engineTorque;
    public float brakeTorque;
    public float maxNoS;
    public float NoS;
    public bool permanentGas;
    public bool engineRunning = true;

    public void KillOrStartEngine() => engineRunning = !engineRunning;

    void Update()
    {
        // A stopped engine gives no gas and lets the car roll to a halt on full brake.
        float gas = engineRunning ? (permanentGas ? 1f : gasInput) : 0f;
        float brake = engineRunning ? brakeInput : 1f;
        speed = Math.Clamp(speed + (gas * engineTorque - brake * brakeTorque) / 100f * Time.deltaTime, 0f, maxspeed);
        transform.Translate(new Vector3(steerInput * speed / 20f, 0f, speed / 3.6f) * Time.deltaTime);
    }
}

public class RCC_Camera : MonoBehaviour
{
    public Transform playerCar;
}

public class RCC_Settings
{
    private static RCC_Settings instance;

    public static RCC_Settings Instance => instance ??= new RCC_Settings();

    public float gyroSensitivity = 1f;
    public bool useAccelerometerForSteering;
    public bool useSteeringWheelForSteering;
}
