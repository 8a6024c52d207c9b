/*
 * Runs one game of opening lunch boxes and taking food. Awake keeps a single instance, and
 * InitGame spawns five random boxes, sets up three audio sources and plays an intro line. A box
 * click leads to SelectLunchBox, which hides the other boxes and spawns three foods. Each TakeFood
 * adds points and heat, and the third take or a lid click calls CloseBox, which shows the unopened
 * boxes again. Heat above maxHeat or a fifth closed box ends the game, and SceneLoaderWait loads
 * build index 2 once the stepping counters and all sounds have settled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// The live GameManager, which the food, lid and lunch box scripts reach through this field.
    /// </summary>
    public static GameManager instance = null;
    /// <summary>
    /// TakeFood ends the game when the heat total goes above this value. A total equal to it still
    /// lets play continue.
    /// </summary>
    public int maxHeat = 100;
    public GameObject[] foodVariants;
    public GameObject[] lunchBoxVariants;
    public GameObject foodFinisher;

    private Text pointsText;
    private Image heatBar;

    // End State
    private int turn = 0;
    /// <summary>
    /// Running totals, saved to PlayerPrefs on each take. The displayed counters move towards
    /// these.
    /// </summary>
    private int totalPoints = 0;
    private int totalHeat = 0;

    // Turn State
    public int foodNumber = 0;

    // Counter State
    private int currentPoints = 0;
    /// <summary>
    /// Displayed values, moved one unit per step towards totalPoints and totalHeat by
    /// incrementPoints and incrementHeat.
    /// </summary>
    private int currentHeat = 0;

    /// <summary>
    /// Seconds between counter steps. A 25 point change at 0.1 takes about 2.5 seconds to count.
    /// </summary>
    public float pointCountSpeed = 0.1f;
    public float heatCountSpeed = 0.1f; 
    /// <summary>
    /// Pitch at the start of a counting run. Each later step in the same run adds
    /// pointPitchIncrease.
    /// </summary>
    public float pointPitch = 1f;
    public float pointPitchIncrease = 0.01f;

    public bool isClosing;
    public bool isMenuOpen;

    /// <summary>
    /// Set by a win food before its TakeFood runs. At game end it picks the win sounds instead of
    /// the busted line.
    /// </summary>
    public bool hasWon = false;

    /// <summary>
    /// Every object tagged Lunch Box when InitGame ran, including boxes that are later hidden or
    /// disabled.
    /// </summary>
    GameObject[] lunchBoxes;
    Music_control music;

    // Sound Objects
    AudioSource pointSource;
    /// <summary>
    /// Separate sources let the counter loop, food clicks and replik lines play at the same time
    /// without stopping each other.
    /// </summary>
    AudioSource clickSource;
    AudioSource replikSource;

    // Sounds
    public AudioClip pointCounterSound;
    public AudioClip pointDecreaseSound;
    public float pointVolume;

    public AudioClip clickBoxSound;
    public AudioClip boxWoosh;
    public AudioClip clickFoodSound;
    public AudioClip winSound;
    public float clickVolume;

    public AudioClip[] replikIntroSounds;
    public AudioClip[] replikWhatsInsideSounds;
    public AudioClip replikBustedSound;
    public AudioClip replikWinSound;
    public float replikVolume;

    private AudioClip currentFoodClick;
    private AudioClip currentReplik;
    /// <summary>
    /// The last clip played from each replik set, so the next pick can avoid repeating it.
    /// </summary>
    private AudioClip lastWISReplik;
    private AudioClip lastTagReplik;

    public AudioMixerGroup fxMixer;

    void Awake()
    {
        // Keeps the first instance; any later GameManager destroys its own game object.
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);
        InitGame();
    }

    void InitGame() {
        // Needs scene objects named exactly Points Text and Heat Bar Fluid that carry a Text and
        // an Image.
        pointsText = GameObject.Find("Points Text").GetComponent<Text>();
        heatBar = GameObject.Find("Heat Bar Fluid").GetComponent<Image>();
        // Music is optional here; PlayGameEndSound stops it only when found.
        if (GameObject.Find("Music") != null) {
            music = GameObject.Find("Music").GetComponent<Music_control>();
        }
        
        // Totals start from zero for a new game.
        turn = 0;
        totalPoints = 0;
        totalHeat = 0;

        // Spawn Lunch Boxes

        GameObject lunchBoxVariant = lunchBoxVariants[Random.Range(0, lunchBoxVariants.Length)];
        // Five boxes are placed at fixed positions, each a random variant, so the same variant can
        // appear more than once.
        Instantiate(lunchBoxVariant, new Vector3(-16, 7, 0), Quaternion.identity);
        
        lunchBoxVariant = lunchBoxVariants[Random.Range(0, lunchBoxVariants.Length)];
        Instantiate(lunchBoxVariant, new Vector3(0, 12, -2), Quaternion.identity);

        lunchBoxVariant = lunchBoxVariants[Random.Range(0, lunchBoxVariants.Length)];
        Instantiate(lunchBoxVariant, new Vector3(15, 8, 0), Quaternion.identity);

        lunchBoxVariant = lunchBoxVariants[Random.Range(0, lunchBoxVariants.Length)];
        Instantiate(lunchBoxVariant, new Vector3(-8, -6, 0), Quaternion.identity);

        lunchBoxVariant = lunchBoxVariants[Random.Range(0, lunchBoxVariants.Length)];
        Instantiate(lunchBoxVariant, new Vector3(11, -7, 0), Quaternion.identity);

        // Collects boxes by tag after spawning, so the variants must carry the Lunch Box tag. Any
        // other object with that tag is collected too.
        lunchBoxes = GameObject.FindGameObjectsWithTag("Lunch Box");

        // Init Point Sound Object
        pointSource = gameObject.AddComponent<AudioSource>();

        // Without pointCounterSound, this source keeps its defaults until playPointSound sets its
        // clip, volume and pitch on first use.
        if (pointCounterSound != null) {
            pointSource.volume = 0.5f;
            pointSource.clip = pointCounterSound;
            pointSource.outputAudioMixerGroup = fxMixer;
            pointSource.loop = true;
        }

        // Init Food Click Sound Object
        clickSource = gameObject.AddComponent<AudioSource>();
        clickSource.outputAudioMixerGroup = fxMixer;
        clickSource.volume = clickVolume;

        // Init Replik Sound Object
        replikSource = gameObject.AddComponent<AudioSource>();
        replikSource.outputAudioMixerGroup = fxMixer;
        replikSource.volume = replikVolume;

        if (pointCounterSound != null) {
            clickSource.loop = false;
        }

        // The intro line plays at once, so replikSource is busy and PlayWhatsInside stays silent
        // until the line ends.
        PlayIntro();
    }

    /// <summary>
    /// Called by the clicked box: plays the woosh and maybe a line, fades out every other active
    /// box, then fills the chosen box with food.
    /// </summary>
    public void SelectLunchBox(GameObject lunchBox) {

        clickSource.PlayOneShot(boxWoosh, 1f);
        PlayWhatsInside();

        for (int i = 0; i < lunchBoxes.Length; i++) {
            GameObject iBox = lunchBoxes[i];
            // Only active boxes are faded; boxes closed by CloseBox are already inactive.
            if (iBox != lunchBox && iBox.activeSelf) {
                LunchBoxController iScript = iBox.GetComponent<LunchBoxController>();
                iScript.Hide();
            }
        }

        SpawnFood(lunchBox);
    }

    /// <summary>
    /// Places three random foods as children of the box at local x of -2, 0 and 2. Once four boxes
    /// are closed (turn 4), the right slot holds foodFinisher if one is set.
    /// </summary>
    public void SpawnFood(GameObject lunchBox) {
        // Init Items
        GameObject foodVariant = foodVariants[Random.Range(0, foodVariants.Length)];
        GameObject newFood = Instantiate(foodVariant, new Vector3(0, 0, 0), Quaternion.identity);
        // Parenting lets TakeFood find the box through food.transform.parent. It also means that
        // disabling the box hides its foods with it.
        newFood.transform.SetParent(lunchBox.transform);
        newFood.transform.localPosition = new Vector3(-2f, -2.35f, -1);

        foodVariant = foodVariants[Random.Range(0, foodVariants.Length)];
        newFood = Instantiate(foodVariant, new Vector3(0, 0, 0), Quaternion.identity);
        newFood.transform.SetParent(lunchBox.transform);
        newFood.transform.localPosition = new Vector3(0f, -2.35f, -1);

        if (turn < 4 || foodFinisher == null) {
            foodVariant = foodVariants[Random.Range(0, foodVariants.Length)];
        } else {
            foodVariant = foodFinisher;
        }

        newFood = Instantiate(foodVariant, new Vector3(0, 0, 0), Quaternion.identity);
        newFood.transform.SetParent(lunchBox.transform);
        newFood.transform.localPosition = new Vector3(2f, -2.35f, -1);
    }

    /// <summary>
    /// Called by FoodController on a click. Plays a click and maybe a replik line, adds to the
    /// totals and saves them, and starts the counters. It then ends the game, closes the box or
    /// just hides the food.
    /// </summary>
    public void TakeFood(GameObject food, int points, int heat) {
        FoodController foodController = food.GetComponent<FoodController>();
        if (foodController.clickSounds != null && foodController.clickSounds.Length > 0) {
            clickSource.clip = foodController.clickSounds[Random.Range(0, foodController.clickSounds.Length)];
            // Varies the click pitch by up to 5 percent either way.
            clickSource.pitch = Random.Range(0.95f, 1.05f);
            clickSource.Play();
        }

        // The integer Random.Range excludes its upper bound, so this gives 1 or 2. A line
        // therefore plays about half the time, and only when no line is already playing.
        if (foodController.replikker.Length > 0 && !replikSource.isPlaying && Random.Range(1, 3) == 1) {

            // Up to six draws to avoid the last line. With a single clip, all draws match, and
            // that clip plays again.
            for (int i = 0; i <= 5; i++) {
                currentReplik = foodController.replikker[Random.Range(0, foodController.replikker.Length)];
                if (currentReplik != lastTagReplik) {
                    break;
                }
            }

            lastTagReplik = currentReplik;
            replikSource.clip = currentReplik;
            replikSource.Play();
        }

        foodNumber += 1;
        totalPoints += points;
        totalHeat += heat;
        // Saved on every take, so the stored score and heat are current whenever the game ends.
        PlayerPrefs.SetInt("score", totalPoints);
        PlayerPrefs.SetInt("heat", totalHeat);
        // A new score, which the end scene enters into the high score table once.
        PlayerPrefs.SetInt("scoreEntered", 0);

        // Starts the counters stepping towards the new totals. They keep running through later
        // Invoke calls while the code below goes on.
        incrementPoints();
        incrementHeat();

        // Heat below zero is clamped. Heat above maxHeat ends the game: with maxHeat 100, a total
        // of 101 ends it but 100 does not.
        if (totalHeat < 0) {
            totalHeat = 0;
        } else if (totalHeat > maxHeat) {
            SceneLoader();
            // The game is over, so the box is not closed and the hidden boxes stay hidden.
            return;
        }

        // foodNumber counts takes from the open box. The third take (foodNumber 3) closes the box,
        // and earlier takes only hide the food.
        if (foodNumber > 2) {
            GameObject lunchBox = food.transform.parent.gameObject;
            CloseBox(lunchBox);
        } else {
            food.SetActive(false);
        }
    }

    /// <summary>
    /// Reached from TakeFood after the third food or from a lid click. Counts the turn, shows every
    /// unopened box again, disables this box and resets foodNumber.
    /// </summary>
    public void CloseBox(GameObject lunchBox) {
        PlayClickBoxSound();
        turn += 1;

        for (int i = 0; i < lunchBoxes.Length; i++) {
            GameObject iBox = lunchBoxes[i];
            // Chosen boxes carry isTrash and stay out, so only unopened boxes return. SetActive
            // comes first because Show starts a coroutine, which an inactive object cannot run.
            if (iBox != lunchBox && !iBox.GetComponent<LunchBoxController>().isTrash) {
                iBox.gameObject.SetActive(true);
                LunchBoxController iScript = iBox.GetComponent<LunchBoxController>();
                iScript.Show();
            }
        }

        lunchBox.SetActive(false);
        foodNumber = 0;

        // Five boxes are spawned, so the fifth close ends the game with every box used.
        if (turn == 5) {
            SceneLoader();
        }
    }

    /// <summary>
    /// Moves currentPoints one step towards totalPoints on each call and reschedules itself every
    /// pointCountSpeed seconds. It plays the count-up or count-down sound on each step, so going
    /// from 10 to 13 shows 11, 12 and 13, then stops.
    /// </summary>
    void incrementPoints() {
        if (currentPoints < totalPoints) {
            playPointSound(pointCounterSound);
            currentPoints += 1;
            pointsText.text = "Point: " + currentPoints;
            Invoke("incrementPoints", pointCountSpeed);
        } else if (currentPoints > totalPoints) {
            playPointSound(pointDecreaseSound);
            currentPoints -= 1;
            pointsText.text = "Point: " + currentPoints;
            Invoke("incrementPoints", pointCountSpeed);
        } else {
            // Turning off loop lets the current pass of the counter sound end on its own, which
            // SceneLoaderWait waits for.
            pointSource.loop = false;
            currentPoints = totalPoints;
            pointsText.text = "Point: " + totalPoints;
        }
    }

    void incrementHeat() {
        if (currentHeat < totalHeat) {
            currentHeat += 1;
            // Heat 45 gives a fill of 0.45. The divisor is a fixed 100, whatever maxHeat is.
            heatBar.fillAmount = currentHeat / 100f;
            Invoke("incrementHeat", heatCountSpeed);
        } else if (currentHeat > totalHeat) {
            currentHeat -= 1;
            heatBar.fillAmount = currentHeat / 100f;
            Invoke("incrementHeat", heatCountSpeed);
        } else {
            currentHeat = totalHeat;
            heatBar.fillAmount = totalHeat / 100f;
        }
    }

    /// <summary>
    /// Reached once a game: through the heat limit, or through CloseBox on turn five.
    /// </summary>
    void SceneLoader() {

        // Disables every box and its foods, so nothing can be clicked while the end sounds play.
        for (int i = 0; i < lunchBoxes.Length; i++) {
            GameObject iBox = lunchBoxes[i];
            iBox.gameObject.SetActive(false);
        }

        PlayGameEndSound();

        SceneLoaderWait();
    }

    /// <summary>
    /// Polls every 0.1 seconds until both counters have reached their totals and all three sources
    /// are quiet, then loads build index 2.
    /// </summary>
    void SceneLoaderWait() {
        if(currentPoints == totalPoints &&
           currentHeat == totalHeat &&
           !pointSource.isPlaying &&
           !clickSource.isPlaying &&
           !replikSource.isPlaying) {
            SceneManager.LoadScene(2);
        } else {
            Invoke("SceneLoaderWait", 0.1f);
        }
    }

    public void PlayClickBoxSound() {
        clickSource.PlayOneShot(clickBoxSound, 0.4f);
    }

    /// <summary>
    /// Needs a non-empty replikIntroSounds, from which one clip is picked at random.
    /// </summary>
    void PlayIntro() {
        replikSource.clip = replikIntroSounds[Random.Range(0, replikIntroSounds.Length)];
        replikSource.Play();
    }

    void PlayWhatsInside() {
        // Range(1, 5) gives 1 to 4, so a line plays on about one box pick in four, and only when
        // no line is playing.
        if (!replikSource.isPlaying && Random.Range(1, 5) == 1) {

            for (int i = 0; i <= 5; i++) {
                currentReplik = replikWhatsInsideSounds[Random.Range(0, replikWhatsInsideSounds.Length)];
                if (currentReplik != lastWISReplik) {
                    break;
                }
            }
            
            lastWISReplik = currentReplik;
            replikSource.clip = currentReplik;
            replikSource.Play();
        }
    }

    void PlayGameEndSound() {

        // The win path also plays winSound at half volume on the click source. Both paths then
        // play the chosen replik clip.
        if (hasWon) {
            replikSource.clip = replikWinSound;
            clickSource.clip = winSound;
            clickSource.volume = 0.5f;
            clickSource.Play();
        } else {
            replikSource.clip = replikBustedSound;
        }
        
        // The Music object may be absent, as InitGame allows.
        if (music != null) {
            music.StopMusic();
        }
        replikSource.Play();
    }

    void playPointSound(AudioClip clip) {
        // A new run starts at pointPitch. While the loop still sounds, each step raises the pitch
        // instead, so 20 steps at 0.01 from 1 end near 1.19.
        if (!pointSource.isPlaying) {
            pointSource.clip = clip;
            pointSource.loop = true;
            pointSource.pitch = pointPitch;
            pointSource.volume = pointVolume;
            pointSource.Play();
        } else {
            pointSource.pitch += pointPitchIncrease;
        }
    }
}
