/*
 * Runs an endless highway driving session: Engine spawns the player's saved car, keeps a fixed
 * pool of traffic cars coming in rows ahead of the player, and handles score, damage, distance,
 * crash and pause. Each TrafficCar entry moves itself every frame from Update, while coroutines
 * started in Start handle spacing, lane changes, culling and light blinking at fixed intervals.
 * Shared state goes through StaticVariables: DelayedUpdate writes the player's position there
 * every 0.1 s for the traffic checks to read, and AddScore and SetDamage consume and reset the
 * score and damage values found there. When the player passes z 1220, the player, the spawn points
 * and the active traffic all shift back 1200, and totalDistance carries the shifted amount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

/// <summary>
/// One pooled traffic car: isFree means it is parked at the origin and may be picked by
/// Engine.CreateTraffic, otherwise it drives forward and reacts to the cars around it.
/// </summary>
[Serializable]
public class TrafficCar
{
    public Transform tTrafficCar;
    /// <summary>
    /// This trigger's z position and localScale.z give the car's front and rear extent for every
    /// gap test in CheckForward and CheckLeftAndRight.
    /// </summary>
    public Transform tTrafficCarTrigger;

    public GameObject signalLightLeft;
    public GameObject signalLightRight;
    public GameObject brakeLight;

    public int id;

    /// <summary>
    /// Current forward speed in units per second; it is set to defaultSpeed on spawn and lowered
    /// behind slower cars or near the player.
    /// </summary>
    public float speed;
    public float defaultSpeed;

    private bool startedSignal;

    /// <summary>
    /// Weight for each lane index 0 to 3 used by CreateTraffic; a weight of 0 can never win a slot,
    /// because the best weight starts at 0 and the comparison is strict.
    /// </summary>
    public int[] lanePossibility;

    private int currentLane;
    private int targetLane;

    public bool signaling;

    private float olderSpeed;

    /// <summary>
    /// Lane recorded when a lane change is chosen; CheckLane returns it while the car is between
    /// lanes.
    /// </summary>
    private int olderLane;

    /// <summary>
    /// Set after the first lane-change roll in CheckForward, so no further roll happens while it
    /// stays true.
    /// </summary>
    private bool signalChanceTicket;

    public bool signalLightStarted;

    public bool brakeLightOpen;

    public bool isFree = true;
    /// <summary>
    /// +1 moves right and -1 moves left; it also selects which signal light blinks.
    /// </summary>
    private int moveDirection = 1;

    public bool near;

    public float size = 3f;

    /// <summary>
    /// True while the car is not advancing; a car behind a stopped one frees that leader instead of
    /// slowing down for it.
    /// </summary>
    private bool stoping;

    /// <summary>
    /// Cars hold still until they are within 90 units ahead of the player, so traffic spawned far
    /// ahead waits for the player. Example: player at z 100 and car at z 195 gives a gap of 95, so
    /// the car does not move and stoping becomes true.
    /// </summary>
    public void MoveForwardTrafficCar()
    {
        if (!isFree && tTrafficCar.position.z - StaticVariables.playerCarPositionZ < 90f)
        {                
            tTrafficCar.Translate(Vector3.forward * Time.deltaTime * speed);
            stoping = false;
        }
        else
            stoping = true;
    }

    public void MoveLeftOrRightTrafficCar()
    {
        if (signaling)
        {
            // Lateral speed is speed/15. At speed 20 that is about 1.33 units/s, so crossing the
            // 3.25 gap between lanes 0 and 1 takes about 2.4 s.
            tTrafficCar.Translate(Vector3.right * Time.deltaTime * moveDirection * speed / 15f);
            // CheckLane matches the target only within 0.1 of its x. The car is then snapped
            // exactly onto the lane, and the speed saved in olderSpeed when it slowed behind a
            // leader is restored.
            if (targetLane == CheckLane())
            {
                signaling = false;
                signalLightStarted = false;
                speed = olderSpeed;
                tTrafficCar.position = new Vector3(Engine.laneX[targetLane], 0f, tTrafficCar.position.z);
            }
        }
    }

    public void SignalLightActive()
    {
        if (moveDirection == -1)
        {
            signalLightLeft.SetActive(true);
        }
        else
        {
            signalLightRight.SetActive(true);
        }
    }

    public void SignalLightDeactive()
    {
        if (moveDirection == -1)
        {
            signalLightLeft.SetActive(false);
        }
        else
        {
            signalLightRight.SetActive(false);
        }
    }

    /// <summary>
    /// Engine.SignalLight sets signalLightStarted before starting this. When the flag is cleared,
    /// the loop still finishes its current on/off cycle, so the light always ends switched off.
    /// </summary>
    public IEnumerator SignalLight()
    {
        // Each loop turns the light on for 1 s and then off for 1 s, so it blinks until signaling
        // ends.
        while (signalLightStarted)
        {
            SignalLightActive();
            yield return new WaitForSeconds(1f);
            SignalLightDeactive();
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Engine polls brakeLightOpen and starts this only while the light is off; clearing the flag
    /// at the end allows the next brake flash.
    /// </summary>
    public IEnumerator BrakeLight()
    {
        brakeLight.SetActive(true);
        yield return new WaitForSeconds(2f);
        brakeLight.SetActive(false);
        brakeLightOpen = false;
    }

    /// <summary>
    /// Frees a car that is more than 20 units behind the player, or pushed past x ±5.5 (the outer
    /// lanes sit at ±5). The car is parked at the origin until CreateTraffic reuses it.
    /// </summary>
    public void CheckIsFree(float playerCarZ)
    {
        if (tTrafficCar.position.z < playerCarZ - 20f)
        {
            isFree = true;
            tTrafficCar.transform.position = Vector3.zero;
        }
        if (tTrafficCar.position.x < -5.5f || tTrafficCar.position.x > 5.5f)
        {
            isFree = true;
            tTrafficCar.transform.position = Vector3.zero;
        }
    }

    /// <summary>
    /// Runs every 0.25 s per car. It looks for another car in the same lane, or one signaling into
    /// this lane, whose rear is less than 4 units ahead of this car's front. Example: front at
    /// 50+4/2=52 and the other's rear at 57-4/2=55; 52&lt;55 and 52&gt;51, so the car reacts.
    /// </summary>
    public void CheckForward(TrafficCar[] trafficCar, AudioSource audioTrafficCarHorn, AudioSource audioTrafficCarBrake)
    {
        if (!isFree)
        {
            currentLane = CheckLane();
            for (int i = 0; i < trafficCar.Length; i++)
            {
                if (tTrafficCar != trafficCar[i].tTrafficCar)
                {
                    // A car that is already changing lanes ignores leaders until
                    // MoveLeftOrRightTrafficCar clears signaling.
                    if (!signaling)
                    {
                        if (currentLane == trafficCar[i].CheckLane() || (trafficCar[i].signaling && currentLane == trafficCar[i].targetLane))
                        {
                            if (tTrafficCarTrigger.position.z + tTrafficCarTrigger.localScale.z / 2 < trafficCar[i].tTrafficCarTrigger.position.z - trafficCar[i].tTrafficCarTrigger.localScale.z / 2)
                                if (tTrafficCarTrigger.position.z + tTrafficCarTrigger.localScale.z / 2 > trafficCar[i].tTrafficCarTrigger.position.z - trafficCar[i].tTrafficCarTrigger.localScale.z / 2 - 4)
                                {
                                    if (!trafficCar[i].stoping)
                                    {
                                        // Within 70 units ahead of the player, a single roll gives
                                        // an 80% chance (values 0 to 79) to try a lane change.
                                        if (tTrafficCar.position.z - StaticVariables.playerCarPositionZ < 70 && !signalChanceTicket)
                                        {
                                            if (UnityEngine.Random.Range(0, 100) < 80)
                                            {
                                                CheckLeftAndRight(trafficCar);
                                            }
                                            signalChanceTicket = true;
                                        }
                                        // If a lane change started, the car matches the leader's
                                        // speed while it crosses. Otherwise it drops 2 below the
                                        // leader so the gap opens. In both cases the old speed is
                                        // kept for the end of a lane change.
                                        if (signaling)
                                        {
                                            olderSpeed = speed;
                                            speed = trafficCar[i].speed;
                                            brakeLightOpen = true;
                                        }
                                        else
                                        {
                                            olderSpeed = speed;
                                            speed = trafficCar[i].speed - 2f;
                                            brakeLightOpen = true;
                                        }
                                    }
                                    else
                                    {
                                        // A stopped leader is held far ahead of the player and
                                        // would block this lane, so it goes back to the pool.
                                        trafficCar[i].isFree = true;
                                        trafficCar[i].tTrafficCar.position = Vector3.zero;
                                    }
                                }
                        }
                    }
                }
            }
            // Checks a car just behind the player, within half its own length plus 4 in z and
            // within 2.5 in x. It slows to 70% of defaultSpeed, and values 67 to 99 (a 33% chance)
            // play horn and brake sounds, rolled again on each 0.25 s pass.
            if (tTrafficCar.position.z < StaticVariables.playerCarPositionZ)
            {
                if (StaticVariables.playerCarPositionZ - tTrafficCar.position.z < tTrafficCar.localScale.z / 2 + 4)
                {
                    if (Mathf.Abs(tTrafficCar.position.x - StaticVariables.playercarPositionX) < 2.5f)
                    {
                        speed = defaultSpeed * 0.7f;
                        if (UnityEngine.Random.Range(0, 100) > 66)
                        {
                            audioTrafficCarHorn.PlayOneShot(audioTrafficCarHorn.clip, 0.7f);
                            audioTrafficCarBrake.PlayOneShot(audioTrafficCarBrake.clip, 0.3f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks a lane as taken when another car's trigger center is within 2 plus both half-lengths
    /// in z, whether that car is ahead or behind. It then picks a free adjacent lane. A middle lane
    /// with both neighbors free goes right on values 51 to 99, otherwise left. With no free
    /// neighbor, signaling stays false and the car only slows.
    /// </summary>
    private void CheckLeftAndRight(TrafficCar[] trafficCar)
    {
        currentLane = CheckLane();
        // Saving the lane here lets CheckLane report it while the car is between lanes.
        olderLane = currentLane;
        bool[] isLaneFree = new bool[4] { true, true, true, true };
        for (int i = 0; i < trafficCar.Length; i++)
        {
            if (tTrafficCar != trafficCar[i].tTrafficCar)
            {
                float distance = Mathf.Abs(trafficCar[i].tTrafficCarTrigger.position.z - tTrafficCar.position.z);
                for (int l = 0; l < 4; l++)
                {
                    if (distance < 2 + trafficCar[i].tTrafficCarTrigger.localScale.z / 2 + tTrafficCarTrigger.localScale.z / 2 && trafficCar[i].CheckLane() == l)
                    {
                        isLaneFree[l] = false;
                    }
                }
            }
        }
        if (currentLane == 0 && isLaneFree[1])
        {
            targetLane = 1;
            moveDirection = 1;
            signaling = true;
        }
        if (currentLane == 1)
        {
            if (isLaneFree[0] && isLaneFree[2])
            {
                signaling = true;
                if (UnityEngine.Random.Range(0, 100) > 50)
                {
                    targetLane = 2;
                    moveDirection = 1;
                }
                else
                {
                    targetLane = 0;
                    moveDirection = -1;
                }
            }
            else if (isLaneFree[0])
            {
                targetLane = 0;
                moveDirection = -1;
                signaling = true;
            }
            else if (isLaneFree[2])
            {
                targetLane = 2;
                moveDirection = 1;
                signaling = true;
            }
        }
        if (currentLane == 2)
        {
            if (isLaneFree[1] && isLaneFree[3])
            {
                signaling = true;
                if (UnityEngine.Random.Range(0, 100) > 50)
                {
                    targetLane = 3;
                    moveDirection = 1;
                }
                else
                {
                    targetLane = 1;
                    moveDirection = -1;
                }
            }
            else if (isLaneFree[1])
            {
                targetLane = 1;
                moveDirection = -1;
                signaling = true;
            }
            else if (isLaneFree[3])
            {
                targetLane = 3;
                moveDirection = 1;
                signaling = true;
            }
        }
        if (currentLane == 3 && isLaneFree[2])
        {
            targetLane = 2;
            moveDirection = -1;
            signaling = true;
        }
    }

    /// <summary>
    /// Returns the lane whose x is within 0.1 of the car. Between lanes it falls back to olderLane.
    /// Example: x = 0 matches no lane, so the lane saved at the last lane-change decision is
    /// returned.
    /// </summary>
    public int CheckLane()
    {
        for (int i = 0; i < 4; i++)
        {
            if (Mathf.Abs(Engine.laneX[i] - tTrafficCar.position.x) < 0.1f)
            {
                return i;
            }
        }
        return olderLane;
    }

    public void SetPosition(Vector3 position)
    {
        this.tTrafficCar.position = position;
    }
}

/// <summary>
/// Scene controller: loads the player car, spawns and recycles traffic, and runs scoring, damage,
/// crash, pause and the Social leaderboard calls.
/// </summary>
public class Engine : MonoBehaviour
{
    /// <summary>
    /// Lane centers from left to right for indices 0 to 3, shared with TrafficCar for spawning,
    /// snapping and lane detection.
    /// </summary>
    public static float[] laneX = new float[4] { -5f, -1.75f, 1.75f, 5f };

    /// <summary>
    /// Selects the leaderboard id in Menu.GPSLeaderboardIds and the PlayerPrefs best-score key, for
    /// example "0Score" for map 0.
    /// </summary>
    public static int mapId = 0;

    /// <summary>
    /// Every entry is dereferenced without a null check by Update and the coroutines, so each slot
    /// must be filled in the Inspector.
    /// </summary>
    public TrafficCar[] trafficCar = new TrafficCar[10];
    /// <summary>
    /// Two spawn thresholds; when the player's z passes one, CreateTraffic spawns a block ahead and
    /// moves that threshold forward. Start staggers them by createDistance.
    /// </summary>
    public float[] trafficCreatePoint = new float[] { 0f, 100f };

    /// <summary>
    /// Percent chance that each slot gets a car; it rises by 5 on each world shift and wraps from
    /// above 65 back to 40.
    /// </summary>
    private int trafficCreatePossibility = 40;

    public Transform playerCar;

    private int timer;

    /// <summary>
    /// Block spacing; it shrinks by 5 on each world shift and resets to 120 once below 100.
    /// </summary>
    private int createDistance = 120;

    /// <summary>
    /// Local latch so the end-of-game steps in IsCrash run once, while StaticVariables.crashed is
    /// the request that can be set from several places.
    /// </summary>
    private bool crashed;

    private int currentScore;

    public Text textTotalScore;

    public Text textDistance;

    public GameObject endGame;
    public GameObject pauseGame;

    public GameObject uiControls;

    public Text textEndScore;
    public Text textEndDistance;
    public Text textEndMoney;

    public Material[] materialColors;

    public AudioSource audioTrafficCarHorn;
    public AudioSource audioTrafficCarBrake;

    private RCC_CarControllerV3 carController;

    public RCC_Camera carCamera;

    public GameObject textAddedScore;

    public GameObject AddedScore;

    public Slider sliderDamage;

    public AudioSource windSound;

    /// <summary>
    /// Resets the shared statics before any coroutine from Start reads them. vSync is turned off so
    /// targetFrameRate takes effect.
    /// </summary>
    private void Awake()
    {
        ResetStaticVariables();
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 100;
    }

    /// <summary>
    /// LoadCar must run first, because it sets playerCar and carController, and LoadCarColor looks
    /// up the body object of the spawned car by name.
    /// </summary>
    private void Start()
    {
        LoadCar();
        LoadCarColor();
        trafficCreatePoint[0] = -createDistance;
        trafficCreatePoint[1] = 0f;
        StartCoroutine(Timer());
        StartCoroutine(DelayedUpdate(0.1f));
        StartCoroutine(CheckIsFree(0.5f));
        StartCoroutine(CheckForward(0.25f));
        StartCoroutine(SignalLight());

        if (Advertisement.isSupported)
        {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
        }
    }

    /// <summary>
    /// Only per-frame motion runs here; traffic decisions run in the slower coroutines.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < trafficCar.Length; i++)
        {
            trafficCar[i].MoveForwardTrafficCar();
            trafficCar[i].MoveLeftOrRightTrafficCar();
        }
    }

    private void FixedUpdate()
    {
    }

    public void GPSLogin()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Debug.Log("Login Sucess");
                Menu.logined = true;
            }
            else
            {
                Debug.Log("Login failed");
            }
        });
    }

    /// <summary>
    /// Polls once per frame until an ad is ready, then shows it.
    /// </summary>
    private IEnumerator ShowUnityAd()
    {
        while (!Advertisement.IsReady())
        {
            yield return null;
        }
        Advertisement.Show();
    }

    public void GPSLeaderboards()
    {
        if (Menu.logined)
            Social.ShowLeaderboardUI();
        else
        {
            // Authenticate completes asynchronously, so the leaderboard UI opens from its callback
            // once sign-in has succeeded.
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    Menu.logined = true;
                    Social.ShowLeaderboardUI();
                }
            });
        }
    }

    /// <summary>
    /// Reports only when already signed in, to the leaderboard for the current mapId; the result is
    /// ignored.
    /// </summary>
    public void GPSReportScore(long score)
    {
        if (Social.localUser.authenticated)
            Social.ReportScore(score, Menu.GPSLeaderboardIds[Engine.mapId], (bool success) =>
            {
            });
    }

    public void RateUs()
    {
        Application.OpenURL("market://details?id=com.example.highway.racers");
    }

    private void ResetStaticVariables()
    {
        StaticVariables.crashed = false;
        StaticVariables.lastTriggeredTrafficCarId = -1;
        StaticVariables.addScoreAmount = 0;
        StaticVariables.totalDamage = 100;
        StaticVariables.crashDamage = 0f;
    }

    /// <summary>
    /// Once the player passes a threshold, it fills up to eight slots: lane k%4, row k/4. Row 0
    /// sits at threshold+2*createDistance and row 1 is 35 beyond it. Example: threshold 0 and
    /// distance 120 give rows at 240 and 275, and the threshold becomes 240.
    /// </summary>
    private void CreateTraffic()
    {
        for (int j = 0; j < 2; j++)
        {
            if (playerCar.position.z > trafficCreatePoint[j])
            {
                float[] rowZ = new float[]
                {
                    trafficCreatePoint[j] + createDistance * 2,
                    trafficCreatePoint[j] + createDistance * 2 + 35f
                };
                trafficCreatePoint[j] = rowZ[0];
                bool[] slotFilled = new bool[8];
                int[] slotCar = new int[8];
                for (int k = 0; k < 8; k++)
                {
                    if (UnityEngine.Random.Range(0, 100) < trafficCreatePossibility)
                    {
                        int bestPossibility = 0;
                        int chosenCar = -1;
                        // The free list is rebuilt for each slot, so a car placed earlier in this
                        // call cannot be drawn again.
                        int[] freeCars = new int[trafficCar.Length];
                        int freeCount = 0;
                        for (int m = 0; m < trafficCar.Length; m++)
                        {
                            if (trafficCar[m].isFree)
                            {
                                freeCars[freeCount] = m;
                                freeCount++;
                            }
                        }
                        // Four random draws with repetition; the free car with the highest weight
                        // for this lane wins the slot.
                        for (int n = 0; n < 4 && freeCount > 0; n++)
                        {
                            int pick = UnityEngine.Random.Range(0, freeCount);
                            if (bestPossibility < trafficCar[freeCars[pick]].lanePossibility[k % 4])
                            {
                                bestPossibility = trafficCar[freeCars[pick]].lanePossibility[k % 4];
                                chosenCar = freeCars[pick];
                            }
                        }
                        // With no free car, or only zero weights drawn for this lane, the slot
                        // stays empty.
                        if (chosenCar == -1)
                        {
                            continue;
                        }
                        trafficCar[chosenCar].SetPosition(new Vector3(laneX[k % 4], 0f, rowZ[k / 4]));
                        trafficCar[chosenCar].isFree = false;
                        trafficCar[chosenCar].speed = trafficCar[chosenCar].defaultSpeed;
                        trafficCar[chosenCar].near = false;
                        slotFilled[k] = true;
                        slotCar[k] = chosenCar;
                    }
                }
                // A full row of four would block every lane, so one random car in that row is sent
                // back to the pool; Range(4, 8) picks from row 1.
                if (slotFilled[0] && slotFilled[1] && slotFilled[2] && slotFilled[3])
                {
                    int removeSlot = UnityEngine.Random.Range(0, 4);
                    trafficCar[slotCar[removeSlot]].isFree = true;
                    trafficCar[slotCar[removeSlot]].tTrafficCar.transform.position = Vector3.zero;
                    Debug.Log("deleted" + slotCar[removeSlot]);
                }
                if (slotFilled[4] && slotFilled[5] && slotFilled[6] && slotFilled[7])
                {
                    int removeSlot2 = UnityEngine.Random.Range(4, 8);
                    trafficCar[slotCar[removeSlot2]].isFree = true;
                    trafficCar[slotCar[removeSlot2]].tTrafficCar.transform.position = Vector3.zero;
                    Debug.Log("deleted" + slotCar[removeSlot2]);
                }
            }
        }
    }

    private void UIProcess()
    {
    }

    /// <summary>
    /// Once the player reaches z 1220, the player, both thresholds and all active traffic shift
    /// back 1200, and totalDistance adds 1200 so the shown distance stays continuous. Sound is
    /// muted during the jump. Only yaw is kept from the car's rotation.
    /// </summary>
    private void PlayerCarPositionControl()
    {
        if (playerCar.position.z >= 1220f)
        {
            AudioListener.volume = 0f;
            playerCar.position = new Vector3(playerCar.position.x, playerCar.position.y, playerCar.position.z - 1200f);
            playerCar.rotation = Quaternion.Euler(0f, playerCar.rotation.eulerAngles.y, 0f);
            trafficCreatePoint[0] -= 1200f;
            trafficCreatePoint[1] -= 1200f;
            totalDistance += 1200;
            for (int i = 0; i < trafficCar.Length; i++)
            {
                // Free cars are skipped because they stay parked at the origin.
                if (!trafficCar[i].isFree)
                {
                    trafficCar[i].tTrafficCar.position = new Vector3(trafficCar[i].tTrafficCar.position.x, trafficCar[i].tTrafficCar.position.y, trafficCar[i].tTrafficCar.position.z - 1200f);
                }
            }
            createDistance -= 5;
            if (createDistance < 100)
            {
                createDistance = 120;
            }
            trafficCreatePossibility += 5;
            if (trafficCreatePossibility > 65)
            {
                trafficCreatePossibility = 40;
            }
            AudioListener.volume = 1f;
        }
    }

    /// <summary>
    /// Consumes the pending award from StaticVariables. The popup is placed at the scored car's x
    /// times 30, then turned off and on so it shows again for each award.
    /// </summary>
    public void AddScore()
    {
        if (StaticVariables.addScoreAmount != 0)
        {
            currentScore += StaticVariables.addScoreAmount;
            textTotalScore.text = currentScore + string.Empty;
            AddedScore.GetComponent<RectTransform>().anchoredPosition = new Vector2(StaticVariables.triggeredTrafficCarPositionX * 30f, -100f);
            textAddedScore.GetComponent<Text>().text = "+" + StaticVariables.addScoreAmount;
            textAddedScore.SetActive(false);
            textAddedScore.SetActive(true);
            StaticVariables.addScoreAmount = 0;
            windSound.Play();
        }
    }

    /// <summary>
    /// totalDamage starts at 100 and falls by crashDamage*1.5, truncated. Example: crashDamage 10
    /// takes 15, leaving 85. IsCrash runs before this in DelayedUpdate, so a crash flagged here is
    /// acted on 0.1 s later.
    /// </summary>
    public void SetDamage()
    {
        if (StaticVariables.crashDamage != 0)
        {
            StaticVariables.totalDamage = StaticVariables.totalDamage - (int)(StaticVariables.crashDamage * 1.5f);
            sliderDamage.value = StaticVariables.totalDamage;
            if (StaticVariables.totalDamage <= 0)
            {
                StaticVariables.crashed = true;
            }
            StaticVariables.crashDamage = 0f;
        }
    }

    private int totalDistance = 0;

    /// <summary>
    /// Shows kilometres; the 20 removes the car's starting z. Example: totalDistance 1200 and z 520
    /// give 1700/1000 = "1.70".
    /// </summary>
    private void Distance()
    {
        textDistance.text = ((totalDistance + (int)playerCar.transform.position.z - 20) / 1000f).ToString("f2");
    }

    /// <summary>
    /// Runs once per crash. Money is half the score with integer division (301 gives 150) and is
    /// added to the saved Cash.
    /// </summary>
    private void IsCrash()
    {
        if (StaticVariables.crashed && !crashed)
        {
            playerCar.GetComponent<RCC_CarControllerV3>().KillOrStartEngine();
            crashed = true;
            uiControls.SetActive(false);
            float distance = ((float)totalDistance + (int)playerCar.transform.position.z - 20) / 1000;
            textEndDistance.text = distance.ToString("f2");
            int money = currentScore / 2;
            textEndMoney.text = money.ToString();
            textEndScore.text = currentScore.ToString();
            PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") + money);

            // A stored best score other than 0 means an earlier run on this map saved one, so the
            // ad is shown only then. This check runs before a new best is written.
            if (PlayerPrefs.GetInt(Engine.mapId + "Score", 0) != 0)
            {
                StartCoroutine(ShowUnityAd());
            }

            if (PlayerPrefs.GetInt(Engine.mapId + "Score", 0) < currentScore)
            {
                PlayerPrefs.SetInt(Engine.mapId + "Score", currentScore);
                GPSReportScore(currentScore);
            }

            endGame.SetActive(true);
        }
    }

    public void Restart()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void MainMenu()
    {
        Time.timeScale = 1f;
        AudioListener.volume = 1f;
        SceneManager.LoadScene(0);
    }

    public void Leaderboards()
    {
    }

    /// <summary>
    /// Pause uses a near-zero time scale, so the WaitForSeconds coroutines practically halt. Any
    /// scale other than exactly 1 counts as paused and resumes on the next call.
    /// </summary>
    public void PauseResumeGame()
    {
        if (Time.timeScale == 1f)
        {
            uiControls.SetActive(false);
            pauseGame.SetActive(true);
            Time.timeScale = 0.0001f;
            AudioListener.volume = 0f;
        }
        else
        {
            uiControls.SetActive(true);
            pauseGame.SetActive(false);
            Time.timeScale = 1f;
            AudioListener.volume = 1f;
        }
    }

    private IEnumerator WaitCrash()
    {
        yield return new WaitForSeconds(0.35f);
    }

    /// <summary>
    /// Main 0.1 s tick. The position copies come after PlayerCarPositionControl, so traffic reads
    /// the shifted z. Leaving y between -2 and 2 (the car spawns at 1.2) counts as a crash.
    /// </summary>
    private IEnumerator DelayedUpdate(float delay)
    {
        while (true)
        {
            yield return new WaitForSeconds(delay);
            CreateTraffic();
            UIProcess();
            IsCrash();
            PlayerCarPositionControl();
            AddScore();
            SetDamage();
            StaticVariables.playerCarPositionZ = playerCar.position.z;
            StaticVariables.playercarPositionX = playerCar.position.x;
            if (playerCar.position.y < -2f || playerCar.position.y > 2f)
            {
                StaticVariables.crashed = true;
            }
        }
    }

    private IEnumerator CheckIsFree(float delay)
    {
        while (true)
        {
            yield return new WaitForSeconds(delay);
            for (int i = 0; i < trafficCar.Length; i++)
            {
                if (!trafficCar[i].isFree)
                    trafficCar[i].CheckIsFree(playerCar.transform.position.z);
            }
        }
    }

    /// <summary>
    /// Free cars are passed in as well; TrafficCar.CheckForward returns at once for them.
    /// </summary>
    private IEnumerator CheckForward(float delay)
    {
        while (true)
        {
            yield return new WaitForSeconds(delay);
            for (int i = 0; i < trafficCar.Length; i++)
            {
                trafficCar[i].CheckForward(trafficCar, audioTrafficCarHorn, audioTrafficCarBrake);
            }
        }
    }

    /// <summary>
    /// Every second at a speed above 100, the score gains the truncated speed divided by 5 with
    /// integer division. Example: 153.7 gives 153/5 = 30.
    /// </summary>
    private IEnumerator Timer()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            timer++;
            if (carController.speed > 100)
            {
                currentScore += (int)carController.speed / 5;
                textTotalScore.text = currentScore + string.Empty;
            }
            Distance();
        }
    }

    private IEnumerator SignalLight()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            for (int i = 0; i < trafficCar.Length; i++)
            {
                // A blinker coroutine starts once per lane change; the flag stays set until the
                // car reaches its target lane.
                if (trafficCar[i].signaling && !trafficCar[i].signalLightStarted)
                {
                    trafficCar[i].signalLightStarted = true;
                    StartCoroutine(trafficCar[i].SignalLight());
                }
                // BrakeLight clears brakeLightOpen only after its 2 s, so a new one starts only once
                // the light is off again.
                if (trafficCar[i].brakeLightOpen && !trafficCar[i].brakeLight.activeSelf)
                {
                    StartCoroutine(trafficCar[i].BrakeLight());
                }
            }
        }
    }

    /// <summary>
    /// Loads the prefab for the saved car id and applies saved tuning values, using the defaults
    /// when nothing is stored. NoS starts full.
    /// </summary>
    private void LoadCar()
    {
        int carId = PlayerPrefs.GetInt("Car", 0);
        GameObject car = Instantiate(Resources.Load("GameCars/GameCar" + carId), new Vector3(0f, 1.2f, 20f), Quaternion.identity) as GameObject;

        carController = car.GetComponent<RCC_CarControllerV3>();
        carCamera.playerCar = car.transform;
        playerCar = car.transform;
        carController.maxspeed = PlayerPrefs.GetInt("Car" + carId + "MaxSpeed", 260);
        carController.engineTorque = PlayerPrefs.GetInt("Car" + carId + "MaxTorque", 2500);
        carController.brakeTorque = PlayerPrefs.GetInt("Car" + carId + "MaxBraking", 20000);
        carController.maxNoS = PlayerPrefs.GetInt("Car" + carId + "MaxNoS", 40);
        carController.NoS = carController.maxNoS;
        carController.permanentGas = StaticVariables.autoAcceleration;
    }

    /// <summary>
    /// Unity's Renderer.materials returns a copy, so the array is rebuilt and assigned back with
    /// the chosen color in the slot given by Menu.carMaterialIndex. Car 1 also recolors slot 0 of
    /// the "parts" object.
    /// </summary>
    public void LoadCarColor()
    {
        int carId = PlayerPrefs.GetInt("Car", 0);
        int colorId = PlayerPrefs.GetInt("Car" + carId + "ColorSelected", 0);
        GameObject body = GameObject.Find("body" + carId);
        Material[] tempMaterials = new Material[body.GetComponent<Renderer>().materials.Length];
        for (int i = 0; i < body.GetComponent<Renderer>().materials.Length; i++)
        {
            tempMaterials[i] = body.GetComponent<Renderer>().materials[i];
        }
        tempMaterials[Menu.carMaterialIndex[carId]] = materialColors[colorId];
        body.GetComponent<Renderer>().materials = tempMaterials;
        if (carId == 1)
        {
            GameObject parts = GameObject.Find("parts");
            Material[] partsMaterials = new Material[parts.GetComponent<Renderer>().materials.Length];
            for (int j = 0; j < parts.GetComponent<Renderer>().materials.Length; j++)
            {
                partsMaterials[j] = parts.GetComponent<Renderer>().materials[j];
            }
            partsMaterials[0] = materialColors[colorId];
            parts.GetComponent<Renderer>().materials = partsMaterials;
        }
    }
}
