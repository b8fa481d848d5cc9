/*
 * Drives a car-racing main menu and keeps all progress in PlayerPrefs: cash, owned cars and maps,
 * per-car colours, upgrade levels and stats, plus the control and auto-acceleration choices. Start
 * calls Init, which seeds defaults and 25,000 cash on the first run, loads every panel from prefs,
 * and signs in to Google Play Games once per app run. UI handlers browse cars left and right,
 * instantiating each menu car prefab the first time it is shown. They also buy cars, maps, colours
 * and upgrades; each purchase checks GetCash, starts a count-down animation from the old balance,
 * then deducts the price through SetCash. currentCar is the shared cursor that every per-car key
 * and array lookup is built from.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using System.Collections;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class Menu : MonoBehaviour
{

    public string packageName;//Paste scene  your package name  here
    public Text textCash;
    public GameObject objectCash;
    /// <summary>
    /// Flat cost of unlocking any colour on any car in SelectColor.
    /// </summary>
    private int colorPrice = 1000;
    /// <summary>
    /// Lock overlays indexed by colour id 0-6; LoadColors hides each one whose per-car Buyed key is
    /// 1.
    /// </summary>
    public GameObject[] imageColorLock;
    /// <summary>
    /// Index 0-9 of the car on show; per-car PlayerPrefs keys, prices, stats and the cars array are
    /// all looked up with it.
    /// </summary>
    private int currentCar;
    /// <summary>
    /// Static, so the sign-in state and the one-attempt guard survive reloads of the menu scene
    /// within the same run.
    /// </summary>
    public static bool logined = false;
    public static bool oneTimeLogin = false;
    public static string[] GPSLeaderboardIds = {PHRGPGSIds.leaderboard_pro_highway_racers_map_i, PHRGPGSIds.leaderboard_pro_highway_racers_map_ii, PHRGPGSIds.leaderboard_pro_highway_racers_map_iii, PHRGPGSIds.leaderboard_pro_highway_racers_map_iv};

    public Text textCarPrice;
    public GameObject buttonBuyCar;
    public GameObject buttonGameModes;
    public GameObject buttonCarLocked;
    /// <summary>
    /// Slot 0 holds the scene's default car; null slots are filled on demand with instantiated
    /// prefabs and then reused.
    /// </summary>
    public GameObject[] cars;//Put any cars here all cars should be the same with indexes in the build settings scene.
    /// <summary>
    /// Material slot that carries the paint for each car; for example, car 2 repaints slot 5 of its
    /// body renderer.
    /// </summary>
    public static int[] carMaterialIndex = { 0, 0, 5, 0, 0, 3, 0, 3, 0, 0 };
    public Material[] materialColors;

    public Slider sliderSensitivity;
    public Text textSliderSensitivityRate;
    public Text textSensor;
    public Text textButton;
    public Text textSteer;
    public Text textAutoAccelerationOff;
    public Text textAutoAccelerationOn;
    public GameObject panelOptions;
    public GameObject panelMain;
    public GameObject panelGameModes;

    private RCC_Settings RCCSettingsInstance;

    public Color colorGreen;
    public Color colorGrey;

    public GameObject panelLicenses;
    /// <summary>
    /// Holds 1 when the car at that index is owned, as read from Car{i}BuyState; car 0 is marked
    /// owned on the first run.
    /// </summary>
    private int[] carBuyState = new int[11];
    /// <summary>
    /// Prices by car index; index 0 costs 0 because car 0 is owned from the start.
    /// </summary>
    private int[] carPrices = { 0, 26400, 24700, 34100, 37900, 45000, 64700, 26300, 343000, 589000 };
    /// <summary>
    /// Indexed by the map id passed from the UI; map 0 costs 0 and LoadMap never checks it for a
    /// lock.
    /// </summary>
    private int[] mapPrices = { 0, 10000, 50000, 100000 };
    public GameObject[] mapLocks;
    public Text[] textScores;
    //Upgrade system
    public Slider sliderMaxSpeed;
    public Slider sliderMaxSpeedU;
    public Slider sliderMaxTorque;
    public Slider sliderMaxTorqueU;
    public Slider sliderMaxBraking;
    public Slider sliderMaxBrakingU;
    public Slider sliderMaxNoS;
    public Slider sliderMaxNoSU;
    public Text textSpeedUCash;
    public Text textTorqueUCash;
    public Text textBrakingUCash;
    public Text textNosUCash;
    /// <summary>
    /// Starting stats per car, written to PlayerPrefs only on the first run; upgrades later add to
    /// the stored values, not to these arrays.
    /// </summary>
    private int[] defaultMaxSpeed = { 220, 205, 205, 305, 280, 200, 300, 240, 370, 444 };
    private int[] defaultMaxTorque = { 2400, 2200, 2350, 3000, 2700, 2300, 2900, 2550, 3700, 4400 };
    private int[] defaultMaxBraking = { 9000, 9000, 8500, 12000, 11000, 8500, 12000, 10000, 16000, 20000 };
    private int[] defaultMaxNoS = { 40, 40, 40, 40, 40, 40, 40, 40, 40, 40 };
    /// <summary>
    /// Added to the stored stat for each upgrade level, up to 5 levels; car 0's speed can therefore
    /// go from 220 to 395.
    /// </summary>
    private int speedUpgradeRate = 35;
    private int torqueUpgradeRate = 300;
    private int brakingUpgradeRate = 750;
    private int nosUpgradeRate = 10;



    /// <summary>
    /// Caches RCC_Settings.Instance on first access, so later control and sensitivity changes go
    /// through the cached reference.
    /// </summary>
    private RCC_Settings RCCSettings
    {

        get
        {
            if (RCCSettingsInstance == null) { RCCSettingsInstance = RCC_Settings.Instance; }
            return RCCSettingsInstance;
        }

    }

    void Start()
    {

        // targetFrameRate has no effect while vSync is on, so vSync is switched off first to let
        // the 100 fps cap apply.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 100;
        Init();

    }



    void Init()
    {

        AudioListener.volume = 1;

        // FirstInit stays 0 until the seeding below finishes, because the flag is set last.
        if (PlayerPrefs.GetInt("FirstInit", 0) == 0)
        {

            // Seeds all ten cars: colour 0 owned and the default speed, torque, braking and NoS
            // taken from the arrays.
            for (int i = 0; i < 10; i++)
            {

                // Buying defaut colors
                PlayerPrefs.SetInt("Car" + i + "Color0Buyed", 1);
                PlayerPrefs.SetInt("Car" + i + "MaxSpeed", defaultMaxSpeed[i]);
                PlayerPrefs.SetInt("Car" + i + "MaxTorque", defaultMaxTorque[i]);
                PlayerPrefs.SetInt("Car" + i + "MaxBraking", defaultMaxBraking[i]);
                PlayerPrefs.SetInt("Car" + i + "MaxNoS", defaultMaxNoS[i]);

            }

            PlayerPrefs.SetInt("Car" + "0" + "BuyState", 1);
            // SetCash adds to the stored balance, which reads 0 at this point, so the starting
            // cash is 25,000.
            SetCash(25000);

            PlayerPrefs.SetInt("FirstInit", 1);

        }

        // Getting to selected control type, default is 0.
        int control = PlayerPrefs.GetInt("Control", 0);
        ChangeControl(control);

        // Ownership flags are loaded here so LoadRightCar and LoadLeftCar can choose between the
        // buy, locked and play buttons.
        LoadCarBuyState();

        //Loading Car
        LoadCar();


        //Loading player info
        LoadCash();
        LoadControl();
        LoadAccelerationOptions();

        //loading map options
        LoadMap();


        // Default Play Games config; InitializeInstance followed by Activate routes the Social
        // calls below through Play Games.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();

        // The static guard limits the automatic sign-in to the first menu load in a run; later
        // loads rely on logined.
        if (!oneTimeLogin)
        {
            GPSLogin();
            oneTimeLogin = true;
        }
    }

    void GPSLogin()
    {
        // On failure logined stays false, and GPSLeaderboards tries to sign in again when it is
        // asked.
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Debug.Log("Login Sucess");
                logined = true;

            }
            else
            {
                Debug.Log("Login failed");
            }
        });
    }

    public void GPSLeaderboards()
    {
        if (logined)
            Social.ShowLeaderboardUI();
        else
        {
            // Sign-in answers later, so the UI opens from its callback once the login succeeds.
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    logined = true;
                    Social.ShowLeaderboardUI();
                }
            });
        }
    }

    public void ButtonSuggestion()
    {
        Application.OpenURL("market://details?id=" + packageName);
    }
    public void ButtonGameModes()
    {
        panelMain.SetActive(false);
        panelGameModes.SetActive(true);
    }
    public void SelectMap(int MapId)
    {
        // Engine.mapId is 0-based while the scene build index equals MapId, so map button 1 loads
        // scene 1 and sets mapId to 0.
        Engine.mapId = MapId - 1;
        SceneManager.LoadScene(MapId);
    }
    public void LoadMap()
    {
        // Map 0 is always unlocked, so its best score is shown without any purchase check.
        textScores[0].text = "" + PlayerPrefs.GetInt("0Score", 0);
        // Maps 1-3 correspond to mapLocks[0..2] and textScores[1..3]; a locked map keeps its lock
        // and gets no score text.
        for (int i = 0; i < 3; i++)
        {
            if (PlayerPrefs.GetInt("Map" + (i + 1) + "Buyed", 0) == 1)
            {
                mapLocks[i].SetActive(false);
                textScores[i + 1].text = "" + PlayerPrefs.GetInt((i + 1) + "Score", 0);
            }
        }
    }
    public void BuyMap(int MapId)
    {
        // MapId arrives from the UI as 1-3; for example, map 2 needs 50,000 cash and then hides
        // mapLocks[1].
        if (GetCash() >= mapPrices[MapId])
        {
            // The animation's start value is read before SetCash deducts, so the label counts down
            // from the old balance to the new one; every purchase below uses the same order.
            StartCoroutine(TextCountDecreaseAnimation(mapPrices[MapId], textCash, GetCash()));
            SetCash(-mapPrices[MapId]);
            PlayerPrefs.SetInt("Map" + MapId + "Buyed", 1);
            mapLocks[MapId - 1].SetActive(false);
        }
    }
    public void CloseGameModes()
    {
        panelMain.SetActive(true);
        panelGameModes.SetActive(false);
    }

    public void LoadCar()
    {

        // Car stores the last owned car selected and defaults to car 0.
        currentCar = PlayerPrefs.GetInt("Car", 0);

        if (currentCar != 0)
        {

            // Other cars are loaded from Resources at the default car's position and rotation, and
            // the instance is cached in the array.
            cars[currentCar] = Instantiate(Resources.Load("MenuCars/MenuCar" + currentCar), cars[0].transform.position, cars[0].transform.rotation) as GameObject;

        }
        else
        {
            cars[0].SetActive(true);
        }

        // Colour locks, paint and stat sliders all depend on currentCar, so they are refreshed
        // after it is set.
        LoadColors();
        LoadCarColor();
        LoadUpgrades();
    }

    public void LoadCarBuyState()
    {
        for (int i = 0; i < 10; i++)
        {
            carBuyState[i] = PlayerPrefs.GetInt("Car" + i + "BuyState", 0);
        }
    }

    /// <summary>
    /// Steps to the next car, wrapping from 9 to 0. It hides the old model, shows or instantiates
    /// the new one, refreshes its colours and stats, then picks which of the buy, locked and play
    /// buttons to show.
    /// </summary>
    public void LoadRightCar()
    {

        cars[currentCar].SetActive(false);

        currentCar++;

        if (currentCar == 10)
        {
            currentCar = 0;
        }


        if (cars[currentCar] == null)
        {

            cars[currentCar] = Instantiate(Resources.Load("MenuCars/MenuCar" + currentCar), cars[0].transform.position, cars[0].transform.rotation) as GameObject;

        }
        else
        {

            cars[currentCar].SetActive(true);

        }

        // Only owned cars are saved as the selection, so browsing past an unowned car leaves Car
        // at the last owned one.
        if (carBuyState[currentCar] == 1)
            PlayerPrefs.SetInt("Car", currentCar);

        LoadColors();
        LoadCarColor();
        LoadUpgrades();

        textCarPrice.text = "";

        // For an unowned car, the buy button shows if cash covers the price and the locked button
        // shows otherwise, and the price is shown either way; an owned car gets the play button
        // and no price.
        if (carBuyState[currentCar] == 0)
        {
            if (GetCash() >= carPrices[currentCar])
            {

                buttonCarLocked.SetActive(false);
                buttonBuyCar.SetActive(true);
                buttonGameModes.SetActive(false);
            }
            else
            {

                buttonBuyCar.SetActive(false);
                buttonGameModes.SetActive(false);
                buttonCarLocked.SetActive(true);
            }
            LoadCarPrice();
        }
        else
        {
            buttonCarLocked.SetActive(false);
            buttonBuyCar.SetActive(false);
            buttonGameModes.SetActive(true);
        }
    }

    /// <summary>
    /// Mirror of LoadRightCar that steps backward, wrapping from 0 to 9.
    /// </summary>
    public void LoadLeftCar()
    {

        cars[currentCar].SetActive(false);

        currentCar--;

        if (currentCar == -1)
        {
            currentCar = 9;
        }

        if (cars[currentCar] == null)
        {

            cars[currentCar] = Instantiate(Resources.Load("MenuCars/MenuCar" + currentCar), cars[0].transform.position, cars[0].transform.rotation) as GameObject;

        }
        else
        {

            cars[currentCar].SetActive(true);

        }

        if (carBuyState[currentCar] == 1)
            PlayerPrefs.SetInt("Car", currentCar);

        LoadColors();
        LoadCarColor();
        LoadUpgrades();

        textCarPrice.text = "";

        if (carBuyState[currentCar] == 0)
        {
            if (GetCash() >= carPrices[currentCar])
            {

                buttonCarLocked.SetActive(false);
                buttonBuyCar.SetActive(true);
                buttonGameModes.SetActive(false);
            }
            else
            {

                buttonBuyCar.SetActive(false);
                buttonGameModes.SetActive(false);
                buttonCarLocked.SetActive(true);
            }
            LoadCarPrice();
        }
        else
        {
            buttonCarLocked.SetActive(false);
            buttonBuyCar.SetActive(false);
            buttonGameModes.SetActive(true);
        }
    }
    private void LoadCarPrice()
    {
        // Shown as a negative amount; for example, car 2 reads -24,700 where the culture groups
        // thousands with commas.
        textCarPrice.text = "-" + carPrices[currentCar].ToString("0,000");
    }
    /// <summary>
    /// Buys the car under the cursor only if it is unowned and affordable, marks it owned in memory
    /// and in prefs, and makes it the saved selection.
    /// </summary>
    public void BuyCar()
    {


        if (GetCash() >= carPrices[currentCar] && carBuyState[currentCar] == 0)
        {

            carBuyState[currentCar] = 1;
            PlayerPrefs.SetInt("Car" + "" + currentCar + "BuyState", 1);
            PlayerPrefs.SetInt("Car", currentCar);
            buttonBuyCar.SetActive(false);
            buttonGameModes.SetActive(true);
            StartCoroutine(TextCountDecreaseAnimation(carPrices[currentCar], textCash, GetCash()));
            SetCash(-carPrices[currentCar]);
            textCarPrice.text = "";
        }
    }

    public void LoadColors()
    {

        // Seven colours per car, matching the imageColorLock entries and the Car{n}Color{i}Buyed
        // keys.
        for (int i = 0; i < 7; i++)
        {

            if (PlayerPrefs.GetInt("Car" + "" + currentCar + "Color" + i + "Buyed", 0) == 0)
            {
                imageColorLock[i].SetActive(true);
            }
            else
            {
                imageColorLock[i].SetActive(false);
            }
        }
    }


    /// <summary>
    /// Applies the saved colour, or colour 0 if none is saved, to the car on show.
    /// </summary>
    public void LoadCarColor()
    {

        int colorId = PlayerPrefs.GetInt("Car" + "" + currentCar + "ColorSelected", 0);

        // GameObject.Find only returns active objects, so this relies on the current car being
        // active and containing an object named body{n}.
        GameObject body = GameObject.Find("body" + (currentCar));
        // Renderer.materials returns a copy, so the array is copied, the paint slot replaced, and
        // the whole array assigned back; changing one element of the copy would not reach the
        // renderer.
        Material[] tempMaterials = new Material[body.GetComponent<Renderer>().materials.Length];
        for (int a = 0; a < body.GetComponent<Renderer>().materials.Length; a++)
        {
            tempMaterials[a] = body.GetComponent<Renderer>().materials[a];
        }
        tempMaterials[carMaterialIndex[currentCar]] = materialColors[colorId];
        body.GetComponent<Renderer>().materials = tempMaterials;
        //Change bullhorn 2 colors
        if (currentCar == 1)
        {
            // Car 1 also has slot 0 of its object named parts painted with the same colour.
            GameObject parts = GameObject.Find("parts");
            Material[] partsMaterials = new Material[parts.GetComponent<Renderer>().materials.Length];
            for (int a = 0; a < parts.GetComponent<Renderer>().materials.Length; a++)
            {
                partsMaterials[a] = parts.GetComponent<Renderer>().materials[a];
            }
            partsMaterials[0] = materialColors[colorId];
            parts.GetComponent<Renderer>().materials = partsMaterials;
        }

    }
    /// <summary>
    /// Sets each base slider to the stored stat. Below level 5, it also sets the U slider to the
    /// stat after one more level and shows that level's cost; at level 5 it shows MAX and leaves
    /// the U slider untouched.
    /// </summary>
    public void LoadUpgrades()
    {
        //load upgrade level
        int uSpeed = PlayerPrefs.GetInt("Car" + "" + currentCar + "MaxSpeedU", 0);
        int uTorque = PlayerPrefs.GetInt("Car" + "" + currentCar + "MaxTorqueU", 0);
        int uBraking = PlayerPrefs.GetInt("Car" + "" + currentCar + "MaxBrakingU", 0);
        int uNoS = PlayerPrefs.GetInt("Car" + "" + currentCar + "MaxNoSU", 0);
        //load role bars
        int maxSpeed = PlayerPrefs.GetInt("Car" + "" + currentCar + "MaxSpeed", 0);
        int maxTorque = PlayerPrefs.GetInt("Car" + "" + currentCar + "MaxTorque", 0);
        int maxBraking = PlayerPrefs.GetInt("Car" + "" + currentCar + "MaxBraking", 0);
        int maxNoS = PlayerPrefs.GetInt("Car" + "" + currentCar + "MaxNoS", 0);

        sliderMaxSpeed.value = maxSpeed;
        if (uSpeed < 5)
        {
            // The next level costs (level+1)*1000; for example, level 2 shows 3000.
            maxSpeed += speedUpgradeRate; sliderMaxSpeedU.value = maxSpeed; textSpeedUCash.text = "" + ((uSpeed + 1) * 1000) + "";
        }
        else
            textSpeedUCash.text = "MAX";
        sliderMaxTorque.value = maxTorque;
        if (uTorque < 5)
        {
            maxTorque += torqueUpgradeRate; sliderMaxTorqueU.value = maxTorque; textTorqueUCash.text = "" + ((uTorque + 1) * 1000) + "";
        }
        else
            textTorqueUCash.text = "MAX";

        sliderMaxBraking.value = maxBraking;
        if (uBraking < 5)
        {
            maxBraking += brakingUpgradeRate; sliderMaxBrakingU.value = maxBraking; textBrakingUCash.text = "" + ((uBraking + 1) * 1000) + "";
        }
        else
            textBrakingUCash.text = "MAX";

        sliderMaxNoS.value = maxNoS;
        if (uNoS < 5)
        {
            maxNoS += nosUpgradeRate; sliderMaxNoSU.value = maxNoS; textNosUCash.text = "" + ((uNoS + 1) * 1000) + "";
        }
        else
            textNosUCash.text = "MAX";
    }
    /// <summary>
    /// upgradeId 0-3 selects speed, torque, braking or NoS; each branch raises the level by one,
    /// adds that stat's rate and charges the new level times 1000.
    /// </summary>
    public void BuyUpgrade(int upgradeId)
    {

        if (upgradeId == 0)
        {
            //upgrading speed
            int upgradeLevel = PlayerPrefs.GetInt("Car" + "" + currentCar + "MaxSpeedU", 0);
            upgradeLevel += 1;
            int amount = PlayerPrefs.GetInt("Car" + "" + currentCar + "MaxSpeed", 0) + speedUpgradeRate;//amount of value
            // Cash is checked before the level cap, so at level 5 with less than 6,000 cash
            // nothing happens; LoadUpgrades already shows MAX in that case.
            if (GetCash() >= upgradeLevel * 1000)
            {
                if (upgradeLevel <= 5)
                {
                    Debug.Log("Upgradedup" + upgradeLevel);
                    PlayerPrefs.SetInt("Car" + "" + currentCar + "MaxSpeed", amount);
                    PlayerPrefs.SetInt("Car" + "" + currentCar + "MaxSpeedU", upgradeLevel);
                    StartCoroutine(TextCountDecreaseAnimation(1000 * upgradeLevel, textCash, GetCash()));
                    SetCash(-1000 * upgradeLevel);
                    // Reloading refreshes the sliders and the next cost from the values just
                    // written.
                    LoadUpgrades();
                }
                else
                    textSpeedUCash.text = "MAX";
            }
        }
        else if (upgradeId == 1)
        {
            //upgrading torque
            int upgradeLevel = PlayerPrefs.GetInt("Car" + "" + currentCar + "MaxTorqueU", 0);
            upgradeLevel += 1;
            int amount = PlayerPrefs.GetInt("Car" + "" + currentCar + "MaxTorque", 0) + torqueUpgradeRate;//amount of value
            if (GetCash() >= upgradeLevel * 1000)
            {
                if (upgradeLevel <= 5)
                {
                    PlayerPrefs.SetInt("Car" + "" + currentCar + "MaxTorque", amount);
                    PlayerPrefs.SetInt("Car" + "" + currentCar + "MaxTorqueU", upgradeLevel);
                    StartCoroutine(TextCountDecreaseAnimation(1000 * upgradeLevel, textCash, GetCash()));
                    SetCash(-1000 * upgradeLevel);
                    LoadUpgrades();
                }
                else
                    textTorqueUCash.text = "MAX";
            }
        }
        else if (upgradeId == 2)
        {
            //upgrading braking
            int upgradeLevel = PlayerPrefs.GetInt("Car" + "" + currentCar + "MaxBrakingU", 0);
            upgradeLevel += 1;
            int amount = PlayerPrefs.GetInt("Car" + "" + currentCar + "MaxBraking", 0) + brakingUpgradeRate;//amount of value
            if (GetCash() >= upgradeLevel * 1000)
            {
                if (upgradeLevel <= 5)
                {
                    PlayerPrefs.SetInt("Car" + "" + currentCar + "MaxBraking", amount);
                    PlayerPrefs.SetInt("Car" + "" + currentCar + "MaxBrakingU", upgradeLevel);
                    StartCoroutine(TextCountDecreaseAnimation(1000 * upgradeLevel, textCash, GetCash()));
                    SetCash(-1000 * upgradeLevel);
                    LoadUpgrades();
                }
                else
                    textBrakingUCash.text = "MAX";
            }
        }
        else if (upgradeId == 3)
        {
            //upgrading nos
            int upgradeLevel = PlayerPrefs.GetInt("Car" + "" + currentCar + "MaxNoSU", 0);
            upgradeLevel += 1;
            int amount = PlayerPrefs.GetInt("Car" + "" + currentCar + "MaxNoS", 0) + nosUpgradeRate;//amount of value
            if (GetCash() >= upgradeLevel * 1000)
            {
                if (upgradeLevel <= 5)
                {
                    PlayerPrefs.SetInt("Car" + "" + currentCar + "MaxNoS", amount);
                    PlayerPrefs.SetInt("Car" + "" + currentCar + "MaxNoSU", upgradeLevel);
                    StartCoroutine(TextCountDecreaseAnimation(1000 * upgradeLevel, textCash, GetCash()));
                    SetCash(-1000 * upgradeLevel);
                    LoadUpgrades();
                }
                else
                    textNosUCash.text = "MAX";
            }
        }

    }

    /// <summary>
    /// Previews the colour on the car at once, then saves it only if it is already owned or gets
    /// bought here.
    /// </summary>
    public void SelectColor(int colorId)
    {

        GameObject body = GameObject.Find("body" + (currentCar));
        Material[] tempMaterials = new Material[body.GetComponent<Renderer>().materials.Length];
        for (int a = 0; a < body.GetComponent<Renderer>().materials.Length; a++)
        {
            tempMaterials[a] = body.GetComponent<Renderer>().materials[a];
        }
        tempMaterials[carMaterialIndex[currentCar]] = materialColors[colorId];
        body.GetComponent<Renderer>().materials = tempMaterials;
        //Change bullhorn 2 colors
        if (currentCar == 1)
        {
            GameObject parts = GameObject.Find("parts");
            Material[] partsMaterials = new Material[parts.GetComponent<Renderer>().materials.Length];
            for (int a = 0; a < parts.GetComponent<Renderer>().materials.Length; a++)
            {
                partsMaterials[a] = parts.GetComponent<Renderer>().materials[a];
            }
            partsMaterials[0] = materialColors[colorId];
            parts.GetComponent<Renderer>().materials = partsMaterials;
        }

        // Buying a colour requires an owned car.
        if (GetCash() >= colorPrice && PlayerPrefs.GetInt("Car" + "" + currentCar + "Color" + colorId + "Buyed", 0) == 0 && carBuyState[currentCar] == 1)
        {

            // Bought: the lock is hidden, 1,000 is deducted and the colour becomes the saved
            // choice.
            imageColorLock[colorId].SetActive(false);

            PlayerPrefs.SetInt("Car" + "" + currentCar + "Color" + colorId + "Buyed", 1);
            StartCoroutine(TextCountDecreaseAnimation(colorPrice, textCash, GetCash()));
            SetCash(-colorPrice);
            PlayerPrefs.SetInt("Car" + "" + currentCar + "ColorSelected", colorId);

        }
        else if (PlayerPrefs.GetInt("Car" + "" + currentCar + "Color" + colorId + "Buyed", 0) == 1)
        {

            // An owned colour is selected for free; an unowned colour that can't be bought stays
            // only as a preview until LoadCarColor reapplies the saved one.
            PlayerPrefs.SetInt("Car" + "" + currentCar + "ColorSelected", colorId);

        }

    }


    /// <summary>
    /// Adds a signed amount to the stored cash and returns the new total; purchases pass the price
    /// negated. The cash label is not refreshed here.
    /// </summary>
    public int SetCash(int cash)
    {
        int currentCash = GetCash();
        currentCash += cash;
        PlayerPrefs.SetInt("Cash", currentCash);
        return currentCash;

    }


    public int GetCash()
    {

        return PlayerPrefs.GetInt("Cash", 0);

    }

    public void LoadCash()
    {

        textCash.text = GetCash().ToString("0,000");

    }
    /// <summary>
    /// Counts the label down in 50 steps of count/50, 0.01 s apart, then shows the exact end value;
    /// for example, 1,000 off 25,000 steps by 20 down to 24,020, then shows 24,000.
    /// </summary>
    private IEnumerator TextCountDecreaseAnimation(int count, Text text, int currentCount)
    {
        int lastCount = currentCount - count;
        // Integer division: a count under 50 gives a step of 0, so the label stays still until the
        // final value appears.
        int decrease = count / 50;

        for (int i = 0; i < 50; i++)
        {

            yield return new WaitForSeconds(0.01f);
            text.text = (currentCount - (i * decrease)).ToString("0,000");

        }
        text.text = lastCount.ToString("0,000");

    }

    /// <summary>
    /// Writes the slider value straight into the shared RCC settings; the label uses the format .0,
    /// so 0.5 shows as .5.
    /// </summary>
    public void ChangeGyroSensitivity()
    {

        RCCSettings.gyroSensitivity = sliderSensitivity.value;
        textSliderSensitivityRate.text = sliderSensitivity.value.ToString(".0");

    }



    /// <summary>
    /// Index 0 steers by accelerometer, 1 by neither, 2 by steering wheel; any other index leaves
    /// the settings as they were.
    /// </summary>
    void ChangeControl(int index)
    {

        //Change control type.
        switch (index)
        {

            case 0:

                RCCSettings.useAccelerometerForSteering = true;
                RCCSettings.useSteeringWheelForSteering = false;

                break;

            case 1:

                RCCSettings.useAccelerometerForSteering = false;
                RCCSettings.useSteeringWheelForSteering = false;

                break;

            case 2:

                RCCSettings.useAccelerometerForSteering = false;
                RCCSettings.useSteeringWheelForSteering = true;

                break;

        }

    }


    /// <summary>
    /// Saves the choice, applies it, and turns only the matching label green.
    /// </summary>
    public void SelectControl(int control)
    {

        //Load and save control type.
        PlayerPrefs.SetInt("Control", control);

        // Getting and set the control type priod.
        ChangeControl(PlayerPrefs.GetInt("Control"));
        textSensor.color = colorGrey;
        textButton.color = colorGrey;
        textSteer.color = colorGrey;
        if (control == 0) { textSensor.color = colorGreen; }
        if (control == 1) { textButton.color = colorGreen; }
        if (control == 2) { textSteer.color = colorGreen; }

    }


    /// <summary>
    /// Restores the saved control's highlight and applies it to the RCC settings again.
    /// </summary>
    public void LoadControl()
    {

        int control = PlayerPrefs.GetInt("Control", 0);
        textSensor.color = colorGrey;
        textButton.color = colorGrey;
        textSteer.color = colorGrey;
        if (control == 0) { textSensor.color = colorGreen; }
        if (control == 1) { textButton.color = colorGreen; }
        if (control == 2) { textSteer.color = colorGreen; }

        ChangeControl(control);

    }



    /// <summary>
    /// Three-way toggle: an open licenses panel is closed first and options stays open; otherwise
    /// options and main swap, with the cash display hidden while options is up.
    /// </summary>
    public void OpenClosePanelOptions()
    {

        if (panelLicenses.activeInHierarchy == true)
        {
            panelLicenses.SetActive(false);
        }
        else if (panelOptions.activeInHierarchy == true)
        {
            objectCash.SetActive(true);
            panelOptions.SetActive(false);
            panelMain.SetActive(true);
        }
        else
        {

            objectCash.SetActive(false);
            panelOptions.SetActive(true);
            panelMain.SetActive(false);

        }

    }


    /// <summary>
    /// Keeps the shared static flag and the stored pref in step, greying both labels before marking
    /// the chosen one green.
    /// </summary>
    public void AccelerationAutoOnOff(bool state)
    {
        textAutoAccelerationOff.color = colorGrey;
        textAutoAccelerationOn.color = colorGrey;
        if (state)
        {
            StaticVariables.autoAcceleration = true;
            PlayerPrefs.SetInt("AutoAcceleration", 1);
            textAutoAccelerationOn.color = colorGreen;
        }
        else
        {
            StaticVariables.autoAcceleration = false;
            PlayerPrefs.SetInt("AutoAcceleration", 0);
            textAutoAccelerationOff.color = colorGreen;
        }

    }


    /// <summary>
    /// Reads AutoAcceleration, which defaults to 0 (off), into the shared flag and marks its label
    /// green; the other label keeps whatever colour it has.
    /// </summary>
    public void LoadAccelerationOptions()
    {

        if (PlayerPrefs.GetInt("AutoAcceleration", 0) == 0)
        {

            StaticVariables.autoAcceleration = false;
            textAutoAccelerationOff.color = colorGreen;

        }
        else
        {

            StaticVariables.autoAcceleration = true;
            textAutoAccelerationOn.color = colorGreen;

        }

    }


    public void OpenLincenses()
    {

        panelLicenses.SetActive(true);

    }

    public void RateUs()
    {

        Application.OpenURL("market://details?id=" + packageName);

    }

    public void OpenSuggestion()
    {

    }



}
