/*
 * Runs one play session: it sets up the menus and the timer, tracks survival time and car crashes,
 * ends the game on GameOver, and restarts by reloading the active scene. Awake keeps one Instance
 * and either opens the main menu with time frozen or starts play. Update advances the clock until
 * gameOver, then after a two-second delay shows the busted screen and waits for a touch or Space.
 * The time, record, rank and achievements go to PlayerPrefs and GPManager, and ads go through
 * MainosManager. Enemy cars read their speeds here and call GameOver, CarCrash and Explode.
 */
using UnityEngine.UI;

using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public bool gameOver;
    public static GameManager Instance = null;
    public Transform player;
    public GameObject mainMenu;
    public GameObject gameMenu;
    public GameObject pauseMenu;
    public GameObject optionsMenu;
    public GameObject shopMenu;
    public GameObject guideMenu;
    public Image bg;
    public Text msg;
    public Text msgRight;
    public Text rank;
    public Text bustedTitle;
    public Text bustedTime;
    private int carCrashes;
    private float myTime;
    public GameObject explosion;
    public Camera mainCam;
    private float gameOverDone;
    private bool firstBootDone;
    public Purchaser myPurchase;
    public GameObject pauseButton;
    public int gridSize = 200;
    /// <summary>
    /// CallSwat returns true once the crash count passes this threshold. Each ScheduleNextSwat call
    /// moves it to the current crash count plus swatWave.
    /// </summary>
    private int nextSwatWhenCarsCrashed = 10;
    private int swatWave = 10;
    //boolelit
    private bool newRecord;
    private int adType;
    //onMainMenu
    private bool mainMenuPhase;
    //pauseMenu
    private bool paused;
    private bool options;
    private bool shop;
    private float previousRecord;
    private bool enemyIsClose;
    [SerializeField]
    private float enemyTopSpeed = 16;
    private float enemyInitSpeed = 11.31f;
    private string formattedTime = string.Empty;

    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Debug.Log("<color=#ff8800>Removing extra GM</color>");
            // Destroy takes effect at the end of the frame, so the rest of Awake still runs for a
            // duplicate.
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
        ClosePanels();
        // A missing or zero FirstBootDone opens the main menu, which freezes time. After any
        // finished game, play starts directly.
        if (!PlayerPrefs.HasKey("FirstBootDone") || PlayerPrefs.GetInt("FirstBootDone") < 1)
        {
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.StopMusic();
            }
            MainMenu(true);
        }
        else
        {
            GameStart();
        }
    }

    public void ClosePanels()
    {
        MainMenu(false);
        pauseMenu.SetActive(false);
        optionsMenu.SetActive(false);
        shopMenu.SetActive(false);
        paused = false;
        options = false;
        shop = false;
    }

    public void GameStart()
    {
        newRecord = false;
        msg.color = Color.white;
        // This record drives the yellow timer highlight. Stored values under 10 seconds are raised
        // to 10, so times below 10 s never turn yellow.
        previousRecord = PlayerPrefs.GetFloat("BestTime");
        if(previousRecord<10){
            previousRecord = 10.0f;
        }
        ClosePanels();
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlayMusic();
        }
    }

    private void OptionsMenu(bool status){
        if(!mainMenuPhase){
            return;
        }
        mainMenu.SetActive(!status);
        optionsMenu.SetActive(status);
        options = status;
    }

    private void ShopMenu(bool status){
        if(!mainMenuPhase){
            return;
        }
        mainMenu.SetActive(!status);
        shopMenu.SetActive(status);
        shop = status;
    }

    private void MainMenu(bool status){
        // Opening the menu sets timeScale to 0 and closing it restores 1. The options, guide and
        // game panels show only while the menu is closed.
        Time.timeScale = status ? 0 : 1;
        mainMenuPhase = status;
        mainMenu.SetActive(status);
        optionsMenu.SetActive(!status);
        guideMenu.SetActive(!status);
        gameMenu.SetActive(!status);
    }

    private void PauseMenu(bool status){
        // Pausing uses the same timeScale switch as the main menu, and the guide panel is hidden
        // either way.
        Time.timeScale = status ? 0 : 1;
        gameMenu.SetActive(!status);
        guideMenu.SetActive(false);
        paused = status;
        pauseMenu.SetActive(status);
    }

    private void Start(){
        bg.enabled = false;
        bustedTitle.gameObject.SetActive(false);
        bustedTime.gameObject.SetActive(false);
        rank.gameObject.SetActive(false);
        myTime = 0.0f;
        carCrashes = 0;
        // The crash counter starts at 0 here, so the first SWAT call comes from the 11th crash.
        ScheduleNextSwat();
        gameOver = false;
        msg.enabled = true;
        msgRight.text = "RECORD\n"+FormattedTime(PlayerPrefs.GetFloat("BestTime"));
        // adType alternates on each scene start: a stored value above 0 becomes 0 and anything
        // else becomes 1. Runs therefore switch between requesting a rewarded video and an
        // interstitial.
        adType = PlayerPrefs.GetInt("adType");
        if(adType>0){
            adType = 0;
        }else if(adType<=0){
            adType = 1;
        }
        PlayerPrefs.SetInt("adType", adType);
        if(MainosManager.Instance!=null){
            
            if(adType>0){
                MainosManager.Instance.RequestRewardBasedVideo();
            }else{
                MainosManager.Instance.RequestInterstitial();
            }
        }
        pauseButton.SetActive(true);
    }

    private void Update()
    {

        if (mainMenuPhase)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                GameStart();
            }
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Restart();
        }
        if (!gameOver)
        {
            // The clock is measured from scene load, so each Restart resets it.
            myTime = Time.timeSinceLevelLoad;
            formattedTime = FormattedTime(myTime);
        }
        else
        {
            // gameOverDone is two seconds after GameOver. Until then the final time stays on
            // screen before the busted panels appear.
            if (Time.time > gameOverDone)
            {
                RestartPhase();
            }
            // The rank text is refreshed every frame from PlayerPrefs, where DelayFetchRank first
            // stores "...".
            rank.text = PlayerPrefs.GetString("pakoforever_best_time_rank");
        }
        if (GeneralManager.Instance != null)
        {
            if (GeneralManager.Instance.isPortrait())
            {
                msg.fontSize = 16;
                msgRight.fontSize = 16;
            }
            else
            {
                msg.fontSize = 28;
                msgRight.fontSize = 28;
            }
        }
        msg.text = formattedTime;
        ScreenOrientation();
        Developer();
        // Colour priority is red while an enemy is close, otherwise yellow once the record is
        // beaten, otherwise white.
        if (enemyIsClose)
        {
            msg.color = Color.red;
        }
        else if (myTime > previousRecord)
        {
            msg.color = Color.yellow;
        }
        else
        {
            msg.color = Color.white;
        }
    }

    public void EnemyClose(bool isClose)
    {
        enemyIsClose = isClose;
    }

    private void RestartPhase()
    {
        // After the delay this runs every frame, and a touch or Space reloads the scene.
        if (Input.touchCount > 0 || Input.GetKeyDown(KeyCode.Space))
        {
            Restart();
        }
        msg.enabled = false;
        bg.enabled = true;
        bustedTitle.gameObject.SetActive(true);
        bustedTime.gameObject.SetActive(true);
        rank.gameObject.SetActive(true);
    }

    private void Developer()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            BackToTitle();
        }
        // The top speed is clamped between 11 and 20, so a serialized 25 becomes 20.
        enemyTopSpeed = Mathf.Clamp(enemyTopSpeed, 11.0f, 20.0f);
    }

    private void ScreenOrientation()
    {
        if (GeneralManager.Instance != null)
        {
            mainCam.orthographicSize = GeneralManager.Instance.currentOrtho();
        }
    }

    public void GameOver()
    {
        if (pauseButton)
        {
            pauseButton.SetActive(false);
        }
        if (MainosManager.Instance != null)
        {        
            MainosManager.Instance.RequestBanner();
        }
        // Hiding the pause button, the banner request and the boot flag run on every call.
        // Everything after the gameOver check runs once per game.
        firstBootDone = true;
        PlayerPrefs.SetInt("FirstBootDone", 1);
        if (gameOver)
        {
            return;
        }
        gameOver = true;
        // The time is rounded to milliseconds, for example 61.23456 becomes 61.235. The saved
        // record, leaderboard score and shown time all use this value.
        myTime = Mathf.Round(myTime * 1000.0f) / 1000.0f;
        Debug.Log("myTime rounded " + myTime);
        formattedTime = FormattedTime(myTime);
        Debug.Log("formattedTime " + formattedTime);
        gameOverDone = Time.time + 2;
        if (myTime > PlayerPrefs.GetFloat("BestTime"))
        {
            PlayerPrefs.SetFloat("BestTime", myTime);
        }
        if (GPManager.Instance != null)
        {
            GPManager.Instance.ReportScore("LEADERBOARD_BEST_TIME_ID", (int)(myTime * 1000));
        }
        // Only the highest threshold reached is reported, so 95 s reports the 90-second
        // achievement alone.
        if (myTime >= 180.0f)
        {
            ReportAchievement("ACHIEVEMENT_180_SECONDS_ID");
        }
        else if (myTime >= 150.0f)
        {
            ReportAchievement("ACHIEVEMENT_150_SECONDS_ID");
        }
        else if (myTime >= 120.0f)
        {
            ReportAchievement("ACHIEVEMENT_120_SECONDS_ID");
        }
        else if (myTime >= 90.0f)
        {
            ReportAchievement("ACHIEVEMENT_90_SECONDS_ID");
        }
        else if (myTime >= 60.0f)
        {
            ReportAchievement("ACHIEVEMENT_60_SECONDS_ID");
        }
        else if (myTime >= 30.0f)
        {
            ReportAchievement("ACHIEVEMENT_30_SECONDS_ID");
        }
        if (bustedTitle != null)
        {
            bustedTitle.gameObject.SetActive(false);
        }
        if (bustedTime != null)
        {
            bustedTime.text = formattedTime;
        }
        if (rank != null)
        {
            rank.text = string.Empty;
        }
        StartCoroutine("DelayFetchRank");
    }

    private IEnumerator DelayFetchRank()
    {
        string board = "LEADERBOARD_BEST_TIME_ID";
        string rankCode = "pakoforever_best_time_rank";
        PlayerPrefs.SetString(rankCode, "...");
        // The rank is requested 1.2 seconds after the score is reported.
        yield return new WaitForSeconds(1.2f);
        GPManager.Instance.LoadRank(board);
    }

    public void Explode(Vector3 pos)
    {
        if (explosion)
        {
            Instantiate(explosion, pos, Quaternion.identity);
        }
        Vector3 relativePoint = playerPos() - pos;
        float dist = relativePoint.sqrMagnitude;
        // Squared distance is compared with 30², so the sound plays only within 30 units of the
        // player, or of the origin when player is unset.
        if (dist < 30 * 30)
        {
            SoundManager.Instance.sfxExplosion();
        }
    }

    public void CarCrash()
    {
        // Crashes after game over do not count toward SWAT waves.
        if (!gameOver)
        {
            carCrashes += 1;
        }
    }

    public void BackToTitle(){
        if(PlayerPrefs.HasKey("FirstBootDone")){
            // Removing the flag makes the reloaded scene open on the main menu.
            PlayerPrefs.DeleteKey("FirstBootDone");
        }
        if(SoundManager.Instance != null){
            SoundManager.Instance.ChangeTrack();
        }
        Restart();
    }

    private void Restart()
    {
        if (MainosManager.Instance != null)
        {
            MainosManager.Instance.DestroyBanner();
            // An ad is shown only when MainosKatko returns true, and its type follows this run's
            // adType.
            if(MainosManager.Instance.MainosKatko()){
                if(adType>0){
                    MainosManager.Instance.ShowRewardBasedVideo();
                }else{
                    MainosManager.Instance.ShowInterstitial();
                }
            }
        }
        // Reloading the scene and destroying this manager leaves Instance comparing equal to null,
        // so the new scene's GameManager takes over in its Awake.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        Destroy(gameObject);
    }

    public float getEnemyInitSpeed()
    {
        return enemyInitSpeed;
    }

    public float getEnemyTopSpeed()
    {
        return enemyTopSpeed;
    }

    public Vector3 playerPos()
    {
        if (player != null)
        {
            return player.position;
        }
        return Vector3.zero;
    }

    public bool isFirstBootDone()
    {
        return firstBootDone;
    }

    public string FormattedTime(float justfloat)
    {
        // The time is handled in hundredths. For example, 75.5 gives 7550, which splits into
        // seconds "75" and hundredths "50", and becomes 01:15.50.
        int total = (int)(Mathf.Round(justfloat * 100.0f));
        string totalStr = total.ToString("F0");
        // A single digit is padded so both substrings exist. For example, 0.05 gives "05" with an
        // empty seconds part, which parses to 0 and yields 00:00.05.
        if (totalStr.Length <= 1)
        {
            totalStr = "0" + totalStr;
        }
        string secStr = totalStr.Substring(0, totalStr.Length - 2);
        int sec;
        int.TryParse(secStr, out sec);
        int min = sec / 60; //minutes
        sec = sec % 60;                                 //seconds
        secStr = string.Empty + sec;
        if (sec < 10)
        {
            secStr = "0" + sec;
        }
        string minStr = string.Empty + min;
        if (min < 10)
        {
            minStr = "0" + min;
        }
        string msecStr = totalStr.Substring(totalStr.Length - 2);
        return minStr + ":" + secStr + "." + msecStr;
    }

    public void OptionsToggle(){
        OptionsMenu(!options);
    }

    public void ShopToggle(){
        ShopMenu(!shop);
    }

    public void SignIn(){
        if(GPManager.Instance != null){
            GPManager.Instance.SignIn();
        }
    }

    public void SignOut(){
        if(GPManager.Instance != null){
            GPManager.Instance.SignOut();
        }
    }

    public void ShowLeaderboards(){
        if(GPManager.Instance != null){
            GPManager.Instance.ShowLeaderboardUI();
        }
    }

    private void ReportScore(string leaderboardName){
        MyDebug.Log("ReportScore to "+leaderboardName);
    }

    public void ReportAchievement(string nimi){
        MyDebug.Log("ReportAchievement "+nimi);
        if(GPManager.Instance != null){
            GPManager.Instance.ReportAchievementProgress(nimi, 100.0f);
        }
    }

    public void Pause(bool status){
        if(mainMenuPhase){
            return;
        }

        // The call is ignored while the main menu is open or when it matches the current state.
        if(paused==status){
            return;
        }

        PauseMenu(status);
        if(SoundManager.Instance != null){
            if(status){
                SoundManager.Instance.PauseAudio();
            }else{
                SoundManager.Instance.UnPauseAudio();
            }
        }
    }

    public void PauseToggle(){

        if(mainMenuPhase){
            return;
        }

        // The pause state is flipped first, and the new paused value then decides whether audio
        // pauses or resumes.
        PauseMenu(!paused);
        if(SoundManager.Instance != null){
            if(paused){
                SoundManager.Instance.PauseAudio();
            }else{
                SoundManager.Instance.UnPauseAudio();
            }
        }
    }

    public void OpenURL(string destination){
        Debug.Log("Go to: "+destination);
        Application.OpenURL(destination);
    }

    public void SFXVol(){
        if(SoundManager.Instance != null){
            SoundManager.Instance.SFXVolume(1);
        }
    }

    public void MusicVol(){
        if(SoundManager.Instance != null){
            SoundManager.Instance.MusicVolume(1);
        }
    }

    public bool isPaused(){
        return paused;
    }

    public void ScheduleNextSwat(){
        nextSwatWhenCarsCrashed = carCrashes + swatWave;
    }

    public bool CallSwat(){
        // Returns true once crashes exceed the threshold. For example, after scheduling at 0
        // crashes it is true from the 11th crash until ScheduleNextSwat moves the threshold.
        return carCrashes > nextSwatWhenCarsCrashed;
    }


}//class
