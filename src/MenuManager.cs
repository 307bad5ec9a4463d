/*
 * Drives the main menu and car shop. Awake reads money, the owned car and the bought flags from
 * PlayerPrefs. Each frame, Update labels the buy button PLAY, SELECT or BUY for the car being
 * browsed, and BuyCar acts on that label. Save writes the keys that GameController later loads,
 * and the menu window replaces the loading window once the cloud callback fires.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour
{
    public int money;
    public int adsCount;
    public float timerAds;

    public GameObject[] cars;
    public int carId;
    public int selectedCarId;
    public bool[] boughtCars;
    public bool isAds;

    public GameObject windowload;
    public Text moneyText;
    public Text buyButtonText;
    public Button buyButton;

    public Text priceText;

    public UpdateSkills updateSkills;

    public GameObject world;


    public GameObject url;

    public GameObject WindowLoading;

    public GameObject WindowMenu;

    void Awake()
    {
        adsCount = PlayerPrefs.GetInt("AdsCountBuy", 0);
        money = PlayerPrefs.GetInt("money", 0);


        // carId is the owned, active car; selectedCarId is the car being browsed, and they differ
        // only while browsing.
        carId = selectedCarId = PlayerPrefs.GetInt("carId");

        for (int i = 0; i < boughtCars.Length; i++)
        {
            boughtCars[i] = (PlayerPrefs.GetInt("boughtCar_" + i) == 0 ? false : true);
        }

        // The first car counts as owned whatever was saved.
        boughtCars[0] = true;

    }

    void Start()
    {
        LANRIDORCloud.RegisterOnFinishCallback(OnLoad);
        Instantiate(world, new Vector3(world.GetComponent<Transform>().position.x, world.GetComponent<Transform>().position.y - 19.74f, world.GetComponent<Transform>().position.z), Quaternion.identity);

        foreach (GameObject _car in cars)
        {
            _car.SetActive(false);
        }

        cars[carId].SetActive(true);
    }

    void OnDestroy()
    {
        // Unregisters so the callback does not stay registered after this menu is gone.
        LANRIDORCloud.UnregisterOnFinishCallback(OnLoad);
    }

    void OnLoad(bool ok)
    {
        WindowLoading.SetActive(false);
        WindowMenu.SetActive(true);
    }

    void Update()
    {
        moneyText.text = money.ToString();

        if (boughtCars[selectedCarId])
        {
            priceText.transform.parent.gameObject.SetActive(false);
            if (carId == selectedCarId)
            {
                buyButtonText.text = "PLAY";
            }
            else
            {
                buyButtonText.text = "SELECT";
            }
        }
        else
        {
            priceText.transform.parent.gameObject.SetActive(true);
            // The price rises by 500 per index: car 0 costs 1000 and car 2 costs 2000, the same
            // formula BuyCar charges.
            priceText.text = (1000 + (500 * selectedCarId)).ToString();
            buyButton.interactable = true;
            buyButtonText.text = "BUY";
        }
        
    }

    public void ChangeCar(int side)
    {
        selectedCarId += side;

        // Wraps both ways: stepping past the last car goes to 0, and stepping below 0 goes to the
        // last car.
        if (selectedCarId >= cars.Length)
            selectedCarId = 0;

        if (selectedCarId < 0)
            selectedCarId = cars.Length - 1;

        foreach (GameObject _car in cars)
        {
            _car.SetActive(false);
        }

        cars[selectedCarId].SetActive(true);
        
        updateSkills.LoadPP(selectedCarId);
    }

    public void BuyCar()
    {
        // After PLAY starts the scene load, the code below still runs and saves carId again.
        if(buyButtonText.text =="PLAY")
        {
            windowload.SetActive(true);
            StartGame();
        }
        if (boughtCars[selectedCarId])
        {

            carId = selectedCarId;
            Save();
        }
        else
        {

            // With too little money, nothing changes.
            if (money >= (1000 + (500 * selectedCarId)))
            {
                 GBNHZshow.Instance.Show("buyitem");

                 boughtCars[selectedCarId] = true;
                 money -= 1000 + (500 * selectedCarId);
                 carId = selectedCarId;
                 Save();
                 LANRIDORFlurry.Instance.pSetEventKeyVal("Buy Item ", selectedCarId.ToString());
            }

        }
    }

    /// <summary>
    /// If the player leaves while browsing another car, the owned car is shown again and the
    /// selection is reset to it.
    /// </summary>
    public void ExitShop()
    {
        url.SetActive(true);
        if (selectedCarId != carId)
        {
            foreach (GameObject _car in cars)
            {
                _car.SetActive(false);
            }

            cars[carId].SetActive(true);
            selectedCarId = carId;
        }

    }

    public void ChooseLevel(int levelCoplexity)
    {
        // Stored under the key that GameController.Awake reads as the mission complexity.
        PlayerPrefs.SetInt("complexity", levelCoplexity);
    }

    public void StartGame()
    {
        Application.LoadLevel(1);
    }

    public void Save()
    {
        PlayerPrefs.SetInt("money", money);
        PlayerPrefs.SetInt("carId", carId);
        for (int i = 0; i < boughtCars.Length; i++)
        {
            // Each flag is stored as 1 or 0 under boughtCar_ followed by its index, matching what
            // Awake reads.
            PlayerPrefs.SetInt("boughtCar_" + i, (boughtCars[i] == true ? 1 : 0));
        }
        PlayerPrefs.Save();
    }

}
