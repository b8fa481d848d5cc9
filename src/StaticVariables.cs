/// <summary>
/// State shared between Engine, PlayerCar and Menu. Engine resets the run's values in Awake;
/// autoAcceleration is the menu's option and lasts across scenes.
/// </summary>
public class StaticVariables {

	public static float playerCarPositionZ;
	public static float playercarPositionX;
	public static float triggeredTrafficCarPositionX;
	public static float crashDamage;

	public static bool crashed;
	public static bool autoAcceleration;

	public static int lastTriggeredTrafficCarId;
	public static int addScoreAmount;
	public static int totalDamage;

}
