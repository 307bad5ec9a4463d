/*
 * Runs one timed mission. Awake loads the saved car and money, spawns that car at the first start
 * point, and uses the saved complexity to activate a track and copy its points into
 * currentPointsTrack. Each frame, Update counts the timer down, blinks its text in the last third,
 * and advances numPoint when the car reports a checkpoint. Win and Lose both pause the game
 * through timeScale 0, show their window and save money. The car reaches this object through gc
 * and the Instance property.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    private static GameController _instance;

    public GameObject player;
    public int carId;
    public int money;
    public int tempmoney;
    public int missionchecks;
    public int currentmissionchecks;
    RCCCarControllerV2 carController;
    /// <summary>
    /// Found in the scene on first access and then cached; returns null if the scene has no
    /// GameController.
    /// </summary>
    public static GameController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GameController>();
            }

            return _instance;
        }
    }

    [Header("-==Mission Info==-")]
    public Transform[] startTransform;
    public float missionTimer;
    public int missionComplexity;
    public int numTrack;
    public GameObject[] tracks;
    public int numPoint;
    public bool isInParckingPos;
    System.TimeSpan timeSpan;

    public GameObject[] trackPoints1;
    public GameObject[] trackPoints2;
    public GameObject[] trackPoints3;
    public GameObject[] trackPoints4;
    /// <summary>
    /// Must be at least as long as the chosen trackPoints array, because Awake copies into it by
    /// index without resizing.
    /// </summary>
    public GameObject[] currentPointsTrack;

    public bool isWin;

    public Text checkPointsCount;
    public int currentPoins;

    [Header("-==GUI==-")]
    public Image breakImage;
    public Image gasImage;
    public GameObject armD;
    public GameObject armR;
    public Text missionTimerText;
    public Sprite spr;
    public Text tempmoneytext;
    public GameObject wndGame;
    public GameObject wndLose;
    public GameObject wndWin;

    public float textTimer;
    public float missionTimerMax;

    public Text missionAmountText;
    public Text missionCheckpointsText;
    public Text moneyText;

    public Text missionAmountTextInLose;
    

    [Header("-==Prefabs==-")]
    public GameObject timeInfo;

    public GameObject Particle;

    public GameObject[] cars;

    public bool isLose;
    int adsCounter;
    int adslose;
    int adswin;

    bool isDrive = true;

    void Awake()
    {
        // Load runs first so that carId picks the prefab; gc is set before the car can fire any
        // trigger.
        Load();

        player = Instantiate(cars[carId], startTransform[0].position, startTransform[0].rotation);

        player.name = "Player";
        player.GetComponent<CarManager>().gc = this;

        carController = player.GetComponent<RCCCarControllerV2>();
        player.transform.rotation = player.GetComponentInChildren<CarManager>().arrow.transform.rotation;

        missionComplexity = PlayerPrefs.GetInt("complexity", 1);

        // Complexity 1 uses tracks[0], trackPoints1 and 180 s; complexity 3 uses tracks[3],
        // trackPoints4 and 360 s. currentPoins records which point array was chosen, so Update can
        // show its length.
        if (missionComplexity == 1)
        {
            missionTimer = 180;
            tracks[0].SetActive(true);
            numTrack = 1;
            trackPoints1[0].SetActive(true);

            for (int i = 0; i < trackPoints1.Length; i++)
            {
                currentPointsTrack[i] = trackPoints1[i];
            }

            currentPoins = 1;
        }
        else if (missionComplexity == 2)
        {
            missionTimer = 240;
            // The integer Random.Range excludes its upper bound, so numTrack is 1 or 2. This
            // selects trackPoints2 or trackPoints3 with a 240 s timer.
            numTrack = Random.Range(1, 3);
            tracks[numTrack].SetActive(true);
            
            if (numTrack == 1)
            {
                Debug.Log("NUMTrack " + numTrack);
                trackPoints2[0].SetActive(true);
                for (int i = 0; i < trackPoints2.Length; i++)
                {
                    currentPointsTrack[i] = trackPoints2[i];
                }
                currentPoins = 2;
            }
            else if (numTrack == 2)
            {
                Debug.Log("NUMTrack " + numTrack);
                trackPoints3[0].SetActive(true);

                for (int i = 0; i < trackPoints3.Length; i++)
                {
                    currentPointsTrack[i] = trackPoints3[i];
                }
                currentPoins = 3;
            }
            
        }
        else if (missionComplexity == 3)
        {
            missionTimer = 360;
            numTrack = 3;
            tracks[numTrack].SetActive(true);
            trackPoints4[0].SetActive(true);

            for (int i = 0; i < trackPoints4.Length; i++)
            {
                currentPointsTrack[i] = trackPoints4[i];
            }
            currentPoins = 4;
        }
      

        // Sets the blink threshold in Update: with 180 s, blinking starts at 60 s.
        missionTimerMax = missionTimer;
    }

    void Start()
    {
        LANRIDORFlurry.Instance.pSetEventStr("Start Level");
        Time.timeScale = 1f;
    }

    void Update()
    {
        // currentPoins picks the array whose length is shown as the total; values below 1 fall
        // back to trackPoints1.
        if (currentPoins <= 1)
            checkPointsCount.text = numPoint.ToString() + " / " + trackPoints1.Length.ToString();
        else if (currentPoins == 2)
            checkPointsCount.text = numPoint.ToString() + " / " + trackPoints2.Length.ToString();
        else if (currentPoins == 3)
            checkPointsCount.text = numPoint.ToString() + " / " + trackPoints3.Length.ToString();
        else if (currentPoins == 4)
            checkPointsCount.text = numPoint.ToString() + " / " + trackPoints4.Length.ToString();

        moneyText.text = money.ToString();

        missionTimer -= Time.deltaTime;

        // isLose stops Lose from running again on every frame once the timer passes zero.
        if (missionTimer <= 0 && !isLose)
        {
            Lose();
        }

        // Only minutes and seconds are shown: 125.4 s displays as 02:05.
        timeSpan = System.TimeSpan.FromSeconds(missionTimer);
        missionTimerText.text = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);

        if (missionTimer <= (missionTimerMax / 3))
        {
            // The text stays red while textTimer builds to 0.7 s, then turns black for one frame
            // and the timer resets, giving a short black flash.
            textTimer += Time.deltaTime;

            if (textTimer >= 0.7f)
            {
                missionTimerText.color = Color.black;
                textTimer = 0;
            }
            else
            {
                missionTimerText.color = Color.red;
            }

        }

        // The flag set by CarManager is consumed once: numPoint moves on, the next point is shown
        // and 5 money is added.
        if (isInParckingPos)
        {
            numPoint++;
            currentPointsTrack[numPoint].SetActive(true);
            money += 5;
            isInParckingPos = false;
        }

        // isWin is cleared after one pass, so the 100 bonus, the save and the win window happen
        // once per finish trigger.
        if (isWin)
        {
            wndWin.SetActive(true);
            Time.timeScale = 0f;
            money += 100;
            LANRIDORFlurry.Instance.pSetEventStr("Win Level");
            Save();
            GBNHZshow.Instance.Show("win");

            isWin = false;
        }
    }

    public void Lose()
    {
        // Copies the mission amount into the lose window before pausing; Save stores only money.
        missionAmountTextInLose.text = missionAmountText.text;
        isLose = true;
        Time.timeScale = 0f;
        LANRIDORFlurry.Instance.pSetEventStr("Lose Level");
        wndLose.SetActive(true);
        GBNHZshow.Instance.Show("lose");
        Save();
           
    }

   

    /// <summary>
    /// Only swaps the UI between drive and reverse: drive shows the gas image and armD, reverse
    /// shows the brake image and armR.
    /// </summary>
    public void ChangeDir()
    {
        isDrive = !isDrive;
        breakImage.enabled = !isDrive;
        gasImage.enabled = isDrive;
        armR.SetActive(!isDrive);
        armD.SetActive(isDrive);
    }

    /// <summary>
    /// Adds t seconds to the timer (a negative t subtracts) and shows a popup in the game window
    /// for 2 seconds. The popup shows the size of the change, so t = -30 displays 00:30. isGood
    /// picks index 0 of the icons and colors, otherwise index 1.
    /// </summary>
    public void ChangeTimer(int t, bool isGood, string message)
    {
        GameObject ti = Instantiate(timeInfo);
        ti.transform.SetParent(wndGame.transform);
        ti.transform.localPosition = new Vector3(0, 210);
        ti.transform.localScale = Vector3.one;

        TimeInfo tii = ti.GetComponent<TimeInfo>();
        tii.timeText.text = string.Format("{0:D2}:{1:D2}", System.TimeSpan.FromSeconds(Mathf.Abs(t)).Minutes,
            System.TimeSpan.FromSeconds(Mathf.Abs(t)).Seconds);

        missionTimer += t;
        tii.icon.sprite = tii.timeIcons[isGood ? 0 : 1];

        tii.messageText.text = message;
        tii.messageText.color = tii.messageColor[isGood ? 0 : 1];

        Destroy(ti, 2);
    }


    public void SetTimeScale(int timeScale)
    {
        Time.timeScale = timeScale;
    }

    public void SetTimeScaleWithoutAds(int timeScale)
    {
        Time.timeScale = timeScale;
       
    }

    public void LoadLevel(int id)
    {
        Application.LoadLevel(id);
    }

    public void Load()
    {
        // Missing keys read as 0, which means the first car and no money.
        carId = PlayerPrefs.GetInt("carId");
        money = PlayerPrefs.GetInt("money");
    }

    /// <summary>
    /// Writes only money; carId and bought cars are written by MenuManager.Save.
    /// </summary>
    public void Save()
    {
        PlayerPrefs.SetInt("money", money);
        PlayerPrefs.Save();
    }

    public void Rescue()
    {
        carController.ResetCar();
    }
}
