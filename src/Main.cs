/*
 * Runs a grid railway game: a player train and an enemy train move over a 21-by-25 grid of track
 * codes in kolaje, and track tiles, coins, sounds and UI are kept in step with that grid.
 * FixedUpdate drives nearly everything each physics step. It advances the state held in stav_game
 * (menu -10, countdown 1, running, crash 4, stage cleared 5, game over 6, pause), checks
 * collisions, lets the stick, W/A/S/D or held controls switch junctions ahead of the player, and
 * switches junctions ahead of the enemy along a grid path search toward the player.
 * Self-restarting coroutines fill the two charge meters and raise the base speed, and one-shot
 * coroutines delay the crash, next-level and game-over transitions. Many fields are public static,
 * so other scripts can read or set them. Scores are kept in PlayerPrefs and posted to a web
 * service whose reply can raise the best score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using Algorithms;
using System.Text;
using TiltFive;
using TMPro;

/// <summary>
/// Needs at least eight AudioSource components on the same GameObject, because Start takes them by
/// index. Its own transform is moved to the kamera_menu pose in menu_game and toward the
/// train–enemy midpoint when dynamickaKamera is set.
/// </summary>
public class Main : MonoBehaviour
{

    /// <summary>
    /// Each FixedUpdate writes Anim.cislo on these: rucicka gets the effective speed 0–7, the two
    /// progress objects get the charge counts 0–7, the two buttons get 1 when their charge is full,
    /// and vagon_nasobitel gets the multiplier frame.
    /// </summary>
    public GameObject vagon_nasobitel, slowbutton, speedbutton, slowprogres, speedprogres, rucicka;
    public GameObject uistagecompleted, uigameover, uibestscore;
    public GameObject stagemenu, level0, level1, odpocitavanie, odpocitavanie_go;
    public GameObject pausemenu, gamemenu, playmenu;
    /// <summary>
    /// tm_best and tm_your show the stored best and personal scores. tm_score shows the live score
    /// and its font size pulses from 10 to 15 for a tenth of a second on each change. tm_vypis
    /// receives distance debug text during the Vagon collision loop.
    /// </summary>
    public TextMeshProUGUI tm_best, tm_your, tm_score, tm_vypis;
    /// <summary>
    /// lif1, lif2 and lif3 are shown when lives is at least 1, 2 and 3, refreshed in reset_level.
    /// </summary>
    public GameObject lif1;
    public GameObject lif2;
    public GameObject lif3;
    public GameObject WindowHelp;
    /// <summary>
    /// While isclick or stlacene is true, FixedUpdate keeps the current ovladanie instead of
    /// clearing it to -1.
    /// </summary>
    static public bool isclick = false;
    /// <summary>
    /// Loaded from PlayerPrefs keys SOUND and MUSIC, where a missing key means on. ButtonSound and
    /// ButtonMusic toggle them. Every effect and music call in this class checks them first.
    /// </summary>
    public static bool SETTING_Sound = true;
    public static bool SETTING_Music = true;

    private WWW wwwBanner;
    private bool wwwDone = false;

    private AudioSource audioVlak, audioTrubenie, audioMinca, audioCrash, audioButton1, audioMusic, audioBirds, audioButton2;
    /// <summary>
    /// Heading 0–3 as used by the look-ahead methods: 0 looks at column +z, 1 at row −z, 2 at
    /// column −z and 3 at row +z. Enemy_natocenie uses the same scheme.
    /// </summary>
    public static int Train_natocenie = 0;
    public static int Enemy_natocenie = 0;
    static public bool freemove = false;
    /// <summary>
    /// pocet_vagonov is the number of Vagon-tagged objects and sets coin points. nabite and nabite2
    /// are charges capped at 7 and spent by pauzaKlik(1) and pauzaKlik(2). ovladanie is the
    /// requested direction 0–3, or -1 for none.
    /// </summary>
    static public int pocet_vagonov = 0, pocitadlo=0, nabite=0, nabite2=0, ovladanie=-1;
    /// <summary>
    /// rychlost is the base speed 0–7. Rychlost_hry raises it, pauzaKlik(2) cuts it by 2, and
    /// new_level sets it from the level number.
    /// </summary>
    static public int rychlost = 0;
    /// <summary>
    /// While true, 2 is added to the gauge speed and to the engine pitch, and nabite stops
    /// charging. pauzaZrychlenie clears it 3 seconds after it is set.
    /// </summary>
    static public bool kratke_zrychlenie = false;
    /// <summary>
    /// While jepauza is true, charging, speed increases and collision checks are all held. It is
    /// set during countdown, after a crash, on stage clear and on pause.
    /// </summary>
    static public bool jepauza = true;
    static public bool stlacene = false;
    /// <summary>
    /// zalstav_game saves the state active when pause began, so resuming through pauzaKlik(6) can
    /// return to it.
    /// </summary>
    static public int stav_game = -10, zalstav_game = 0;
    /// <summary>
    /// zakliknuty8 and zakliknuty9 mirror music off and sound off, and zakliknuty10 mirrors the
    /// help window being open. pauzaKlik clears 1–5 and 7. When restart_now is true, FixedUpdate
    /// runs reset_game on the next step and clears the flag.
    /// </summary>
    static public bool zakliknuty1 = false, zakliknuty2 = false, zakliknuty3 = false, zakliknuty4 = false, zakliknuty5 = false,zakliknuty7 = false, zakliknuty8 = false, zakliknuty9 = false, zakliknuty10 = false, restart_now=false;
    GameObject b_banner;


    public GameObject kolaj11_prefab;
    public GameObject kolaj12_prefab;
    public GameObject kolaj60_prefab;
    public GameObject kolaj70_prefab;
    public GameObject kolaj80_prefab;
    public GameObject kolaj90_prefab;
    public GameObject Train_prefab;
    public GameObject Enemy_prefab;
    public GameObject Goldik_prefab;

    public GUISkin scoreboard_big, scoreboard_low, scoreboard_mid, scoreboard_mini;
    /// <summary>
    /// Seconds between rychlost increments at level 1. Each new_level subtracts 1, with a floor of
    /// 10.
    /// </summary>
    static float INIT_GAMESPEED_TIMER = 32f;
    /// <summary>
    /// Counts the coins spawned for the current level. When it is at or below 0 while stav_game is
    /// above 1, FixedUpdate ends the stage.
    /// </summary>
    static public int ostava_minci = 0;
    static public bool drag = false;
    static public bool zalisclick = false;
    public Texture Ovladac;
    public Texture Napis;

    /// <summary>
    /// kolaje is the live grid, indexed [row, column], of which only rows 0–20 and columns 0–24 are
    /// read or written. goldy holds 1 where a coin sits, with the same indexing.
    /// </summary>
    static public int[,] kolaje = new int[22, 26];
    static public int[,] goldy = new int[22, 26];

    public Texture TexBanner;
    /// <summary>
    /// Starting layout, copied into kolaje by new_level, reset_game and menu_game. Code 10 gets no
    /// tile from SpawnKolaj and is 0 in the path grid. Codes above 100 are drawn with the prefab of
    /// their last two digits (111 uses kolaj11, 360 uses kolaj60), and the look-ahead methods swap
    /// one such code for another.
    /// </summary>
    static public int[,] kolaje2 = new int[21, 25] {
    { 60 ,  11 ,  11 ,  11 ,  11 ,  11 ,  11 ,  11 ,  111 ,  11 ,  11 ,  11 ,  11 ,  11 ,  11 ,  11 ,  111 ,  11 ,  11 ,  11 ,  11 ,  11 ,  11 ,  11 ,  70 },
    { 12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12},
    { 12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12},
    { 12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12},
    { 12 ,  10 ,  10 ,  10 ,  60 ,  11 ,  11 ,  11 ,  211 ,  11 ,  11 ,  11 ,  111 ,  11 ,  11 ,  11 ,  211 ,  11 ,  11 ,  11 ,  70 ,  10 ,  10 ,  10 ,  12},
    { 12 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  12},
    { 12 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  12},
    { 312 , 11 ,  11 ,  11 ,  412 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  312 , 11 ,  11 ,  11 ,  412},
    { 12 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  60 ,  11 ,  11 ,  11 ,  211 ,  11 ,  11 ,  11 ,  70 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  12 },
    { 12 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  12},
    { 12 ,  10 ,  10 ,  10 ,  312 , 11 ,  11 ,  11 ,  412 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  312 , 11 ,  11 ,  11 ,  412 , 10 ,  10 ,  10 ,  12},
    { 12 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  12},
    { 12 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  80 ,  11 ,  11 ,  11 ,  111 ,  11 ,  11 ,  11 ,  90 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  12},
    { 312 , 11 ,  11 ,  11 ,  412 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  312 , 11 ,  11 ,  11 ,  412},
    { 12 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  12},
    { 12 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  12},
    { 12 ,  10 ,  10 ,  10 ,  80 ,  11 ,  11 ,  11 ,  111 ,  11 ,  11 ,  11 ,  211 ,  11 ,  11 ,  11 ,  111 ,  11 ,  11 ,  11 ,  90 ,  10 ,  10 ,  10 ,  12},
    { 12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12},
    { 12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12},
    { 12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  10 ,  12},
    { 80 ,  11 ,  11 ,  11 ,  11 ,  11 ,  11 ,  11 ,  211 ,  11 ,  11 ,  11 ,  11 ,  11 ,  11 ,  11 ,  211 ,  11 ,  11 ,  11 ,  11 ,  11 ,  11 ,  11 ,  90} };


    static public Vector3 startpos, endpos;
    float originalWidth = 1024;
    float originalHeight = 768;
    static public Vector3 scale;
    Color zalcolor;
    private GameObject Trainx;
    private GameObject Enemyx;
    private GameObject Vagonx;

    /// <summary>
    /// Cozmenit is the junction cell found ahead by train_test_zmeny as (column, row), or the
    /// train's own cell when none is found. zalCozmenit keeps the last highlighted cell so its
    /// colour can be restored.
    /// </summary>
    Vector2 Odkial, Kam, Cozmenit, zalCozmenit;
    /// <summary>
    /// When true, the speed shown on rucicka is capped at 6 instead of 7.
    /// </summary>
    public static bool limitSpeedForSpawning = false;
    float startTimex;
    /// <summary>
    /// Grid positions are stored as (column, row). SpawnVlak resets Train_poloha to (12, 20), the
    /// cell its world position maps to.
    /// </summary>
    static public Vector2 Train_poloha = new Vector2(0.0f, 0.0f);
    static public Vector2 Enemy_poloha = new Vector2(0.0f, 8.0f);

    bool testnute = false, testnute2 = false, testnute3 = false;
    int vysledok;
    /// <summary>
    /// zmena and zalzmena drive the junction highlight. zmena is 0 with no junction ahead, and
    /// otherwise one more than the previous frame's value, so it changes on every frame a junction
    /// is ahead.
    /// </summary>
    int zalpocet_vagonov = 0, Train_natoc, zmena = 0, zalzmena=0;
    Quaternion pohlad1;
    float novypohlad1;
    bool testni;
    GameObject atachedKolaj, atachedGoldik;
    /// <summary>
    /// najdicestu becomes 1 after a path search and stays 1 until a frame in which enemy_test finds
    /// no junction ahead, so each approach to a junction gets a single search.
    /// </summary>
    int najdicestu = 0, nodecislo;
    bool zalmusic, zalsound;
    /// <summary>
    /// starter is the countdown value: 3 at stage start, lowered by one each second through
    /// pauzaStart, and -1 when no countdown is shown.
    /// </summary>
    int starter = 3;
    /// <summary>
    /// dalsi is false while a pauzaStart wait is running, so at most one countdown step is pending
    /// at a time.
    /// </summary>
    bool dalsi = true;
    /// <summary>
    /// score is the current game. yourscore is the personal record saved as YourScore. bestscore is
    /// the best known, local or from the server. zalscore is the score last shown at normal size,
    /// or -1 while the enlarged font is on.
    /// </summary>
    int mince = 0, score=0, bestscore=0, yourscore=0, zalscore;
    int lives = 3, level=1;
    /// <summary>
    /// dclick blocks Escape and T5 handling for half a second after a press. hladat counts seconds
    /// through pauzaStart2.
    /// </summary>
    int dclick = 0, hladat=0;

    bool dynamickaKamera = false;
    /// <summary>
    /// cas_hladania is the seconds of running play before enemy path searches may start: 52 at
    /// level 1, then 2 fewer each level, down to 1.
    /// </summary>
    float cas_hladania = 52, gamespeed_timer = INIT_GAMESPEED_TIMER;
    /// <summary>
    /// Time.time when the current countdown began. State 1 lasts 3.5 seconds from this value.
    /// </summary>
    float startkamera;
    Vector3 menucam, startcam, topcam;
    Quaternion startlook, menulook, toplook, looklook;
    List<PathFinderNode> path;

    /// <summary>
    /// Restarts the current stage after a lost train, called by newtrain after lives has already
    /// been lowered. Tracks, switches, coins and the level's timers stay, but rychlost drops to 0.
    /// Train, enemy and Vagon objects are replaced, and the stage reenters countdown state 1 with
    /// starter 3.
    /// </summary>
    void reset_level()
    {
        Debug.Log("reset level");
        stav_game = 1;
        jepauza = true;
        if (audioVlak.isPlaying) audioVlak.Stop();
        rychlost = 0;
        nabite = 0;
        nabite2 = 0;
        kratke_zrychlenie = false;
        hladat = 0;

        startkamera = Time.time;
        // The previous train and enemy are found by the names SpawnVlak and SpawnEnemy give them.
        // If Find returns nothing, that destroy step is skipped.
        GameObject findGoodObject = GameObject.Find("VlakOk");
        if (findGoodObject) GameObject.Destroy(findGoodObject);

        findGoodObject = GameObject.Find("Enemy");
        if (findGoodObject) GameObject.Destroy(findGoodObject);

        // Setting starter to 3 restarts the 3-2-1-go overlay that FixedUpdate runs through
        // pauzaStart.
        starter = 3;
        DestroyVagony();
        SpawnVlak();
        SpawnEnemy();

        lif1.SetActive(lives >= 1);
        lif2.SetActive(lives >= 2);
        lif3.SetActive(lives >= 3);
    }

    /// <summary>
    /// Advances to the next stage once every coin is taken, called 3 seconds after stage clear. It
    /// rebuilds all tiles and coins from kolaje2 and tightens the timers. For example, going to
    /// level 3 sets rychlost 2, and from level 5 on rychlost starts at 4.
    /// </summary>
    void new_level()
    {
        Debug.Log("new level");
        jepauza = true;
        DestroyMince();
        DestroyKolaje();
        if (audioVlak.isPlaying) audioVlak.Stop();
        nabite = 0;
        nabite2 = 0;
        level++;
        rychlost = level-1;
        if (rychlost > 4) rychlost = 4;

        kratke_zrychlenie = false;
        // Worked example from a fresh game: level 2 gets cas_hladania 50 and gamespeed_timer 31.
        // By level 27 cas_hladania reaches its floor of 1; gamespeed_timer hits its floor of 10 at
        // level 23.
        cas_hladania = cas_hladania - 2;
        if (cas_hladania < 1) cas_hladania = 1;
        gamespeed_timer = gamespeed_timer - 1;
        if (gamespeed_timer < 10) gamespeed_timer = 10;
        hladat = 0;

        startkamera = Time.time;
        // Copying the layout puts every junction back to its starting code, undoing switches made
        // by the player and the enemy in the previous stage.
        for (int i = 0; i < 21; i++)
            for (int j = 0; j < 25; j++)
                kolaje[i, j] = kolaje2[i, j];
        GameObject findGoodObject = GameObject.Find("VlakOk");
        if (findGoodObject) GameObject.Destroy(findGoodObject);
        findGoodObject = GameObject.Find("Enemy");
        if (findGoodObject) GameObject.Destroy(findGoodObject);
        DestroyVagony();
        SpawnVlak();
        SpawnEnemy();


        ostava_minci = 0;
        // goldy is cleared cell by cell before SpawnGoldik runs, so no coin flag survives where no
        // coin is spawned. SpawnGoldik recounts ostava_minci from 0.
        for (int i = 0; i < 21; i++)
            for (int j = 0; j < 25; j++)
            {
                goldy[i, j] = 0;
                SpawnKolaj(kolaje[i, j], i, j);
                SpawnGoldik(kolaje[i, j], i, j);
            }
        starter = 3;
        stav_game = 1;
    }
    /// <summary>
    /// Starts a fresh game at level 1 with 3 lives, score 0 and the starting timers. It is reached
    /// through restart_now, set by ButtonStart and by pauzaKlik(5) and (7). It rebuilds everything
    /// that new_level does and hides the pause menu.
    /// </summary>
    void reset_game()
    {
        pausemenu.SetActive(false);
        Debug.Log("reset game");
        starter = 3;
        stav_game = 1;
        jepauza = true;
        DestroyMince();
        DestroyKolaje();
        if (audioVlak.isPlaying) audioVlak.Stop();
        level = 1;
        lives = 3;
        nabite = 0;
        nabite2 = 0;
        rychlost = 0;
        hladat = 0;
        kratke_zrychlenie = false;
        score = 0;
        zalscore = 0;
        cas_hladania = 52;
        gamespeed_timer = INIT_GAMESPEED_TIMER;

        startkamera = Time.time;
        for (int i = 0; i < 21; i++)
            for (int j = 0; j < 25; j++)
                kolaje[i, j] = kolaje2[i, j];
        GameObject findGoodObject = GameObject.Find("VlakOk");
        if (findGoodObject) GameObject.Destroy(findGoodObject);
        findGoodObject = GameObject.Find("Enemy");
        if (findGoodObject) GameObject.Destroy(findGoodObject);
        DestroyVagony();
        SpawnVlak();
        SpawnEnemy();
        // Stores the new train's starting rotation in pohlad1.
        pohlad1 = Trainx.transform.rotation;

        ostava_minci = 0;
        for (int i=0;i<21;i++)
            for (int j = 0; j < 25; j++)
            {
                goldy[i, j] = 0;
                SpawnKolaj(kolaje[i, j], i, j);
                SpawnGoldik(kolaje[i, j], i, j);
            }

    }

    /// <summary>
    /// Shows the main menu: only the enemy is spawned on the track, there are no coins, and state
    /// is -10. starter -1 suppresses the countdown overlay. The coroutines only act in play states,
    /// so nothing charges here even though jepauza is false.
    /// </summary>
    void menu_game()
    {
        pausemenu.SetActive(false);
        Debug.Log("menu game");
        starter = -1;
        stav_game = -10;
        jepauza = false;
        DestroyMince();
        DestroyKolaje();
        if (audioVlak.isPlaying) audioVlak.Stop();
        level = 1;
        lives = 3;
        nabite = 0;
        nabite2 = 0;
        rychlost = 0;
        kratke_zrychlenie = false;
        score = 0;
        zalscore = 0;
        hladat = 0;
        cas_hladania = 52;
        gamespeed_timer = INIT_GAMESPEED_TIMER;

        startkamera = Time.time;
        // Needs a scene object named kamera_menu. This component's transform copies its position
        // and rotation.
        menucam = GameObject.Find("kamera_menu").transform.position;
        menulook = GameObject.Find("kamera_menu").transform.rotation;
        transform.position = menucam;
        transform.rotation = menulook;
        for (int i = 0; i < 21; i++)
            for (int j = 0; j < 25; j++)
                kolaje[i, j] = kolaje2[i, j];
        GameObject findGoodObject = GameObject.Find("VlakOk");
        if (findGoodObject) GameObject.Destroy(findGoodObject);
        findGoodObject = GameObject.Find("Enemy");
        if (findGoodObject) GameObject.Destroy(findGoodObject);
        DestroyVagony();
        SpawnEnemy();

        // No coins are spawned, so ostava_minci stays 0. The stage-clear check still does not
        // fire, because -10 is not above 1.
        ostava_minci = 0;
        for (int i = 0; i < 21; i++)
            for (int j = 0; j < 25; j++)
                SpawnKolaj(kolaje[i, j], i, j);

        gamemenu.SetActive(true);
        playmenu.SetActive(false);
    }


    /// <summary>
    /// Updates the personal record first, then the best score from it, saving each to PlayerPrefs.
    /// For example, score 120 with yourscore 100 and bestscore 110 makes both 120 and posts 120
    /// through SaveScore. A score not above yourscore changes nothing.
    /// </summary>
    private void UlozScore()
    {

        if (score>yourscore)
        {
            yourscore = score;
            PlayerPrefs.SetInt("YourScore", yourscore);
            tm_your.text = "" + yourscore;
        }

        if (yourscore > bestscore)
        {
            bestscore = yourscore;
            PlayerPrefs.SetInt("BestScore", bestscore);
            StartCoroutine(SaveScore());
            tm_best.text = "" + yourscore;
        }
    }



    /// <summary>
    /// Sets up audio, settings and scores, starts the four looping coroutines, and opens the main
    /// menu.
    /// </summary>
    void Start()
    {
        // The sources are assigned by component order, so the order of the eight AudioSource
        // components on the object decides which clip each field plays.
        AudioSource[] SND = GetComponents<AudioSource>();
        audioVlak = SND[0];
        audioTrubenie = SND[1];
        audioMinca = SND[2];
        audioCrash = SND[3];
        audioButton1 = SND[4];
        audioMusic = SND[5];
        audioButton2 = SND[6];
        audioBirds = SND[7];
        b_banner = GameObject.Find("Banner");

        // A stored 0 means off. The zakliknuty flags are set to match, so the first button press
        // toggles from the loaded state.
        SETTING_Sound = PlayerPrefs.GetInt("SOUND", 1) == 1;
        if (!SETTING_Sound) zakliknuty9 = true;
        SETTING_Music = PlayerPrefs.GetInt("MUSIC", 1) == 1;
        zalmusic = !SETTING_Music;
        if (!SETTING_Music) zakliknuty8 = true;

        bestscore = PlayerPrefs.GetInt("BestScore", 0);
        yourscore = PlayerPrefs.GetInt("YourScore", 0);
        tm_best.text = "" + bestscore;
        tm_your.text = "" + yourscore;
        // Posting at startup sends the stored personal score, and a larger number in the reply
        // replaces bestscore.
        StartCoroutine(SaveScore());

        // Keeps the device screen from sleeping during play.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Each of these coroutines starts a new copy of itself after every wait, so starting them
        // once here keeps them running for the life of the component.
        StartCoroutine(Zrychlenie());
        StartCoroutine(Spomalenie());
        StartCoroutine(Rychlost_hry());
        StartCoroutine(pauzaStart2());

        Debug.Log("call mg1");
        menu_game();
    }

    /// <summary>
    /// Returns true only for a non-null texture matching every listed property: empty name, 8×8
    /// size, bilinear filtering, anisotropic level 1, repeat wrapping and mip bias 0.
    /// </summary>
    public static bool isErrorImage(Texture tex)
    {
        return tex && tex.name == "" && tex.height == 8 && tex.width == 8 &&
            tex.filterMode == FilterMode.Bilinear && tex.anisoLevel == 1 &&
            tex.wrapMode == TextureWrapMode.Repeat && tex.mipMapBias == 0.0f;
    }



    /// <summary>
    /// Replaces the tile at column x, row y: it destroys the object named kolaj_x_y, stores the
    /// code in kolaje[y, x], and spawns the new tile. SpawnKolaj takes row before column, which is
    /// why the arguments are swapped.
    /// </summary>
    void train_zmena(int x, int y, int change)
    {
        DestroyKolaj(x, y);
        kolaje[y, x] = change;
        SpawnKolaj(change, y, x);
    }

    /// <summary>
    /// With typ 0, returns true only for codes 11 and 12. With any other typ, returns true for
    /// anything but 10. Arguments are column then row.
    /// </summary>
    public bool moze_zmazat(int x, int y, int typ)
    {
        bool vrat = false;
        if (typ == 0)
        {
            if ((kolaje[y, x] == 11) || (kolaje[y, x] == 12))
                vrat = true;
        }
        else
        {
            if (kolaje[y, x] != 10)
                vrat = true;
        }
        return vrat;
    }

    /// <summary>
    /// Sets testni when the cell z steps ahead in the enemy's heading holds one of the junction
    /// codes listed for that heading. A target outside the 21-by-25 grid leaves testni false. For
    /// example, heading 0 at column 5, row 4 with z 2 checks kolaje[4, 7].
    /// </summary>
    void enemy_test(int x, int y, int z)
    {
        testni = false;
        if (Enemy_natocenie == 3)
        {
            if (y + z >= 21)
            {

            }
            else
            {
                if (kolaje[y + z, x] == 360) { testni = true; return; }
                if (kolaje[y + z, x] == 380) { testni = true; return; }
                if (kolaje[y + z, x] == 312) { testni = true; return; }
                if (kolaje[y + z, x] == 470) { testni = true; return; }
                if (kolaje[y + z, x] == 490) { testni = true; return; }
                if (kolaje[y + z, x] == 412) { testni = true; return; }
                if (kolaje[y + z, x] == 211) { testni = true; return; }
            }
        }

        if (Enemy_natocenie == 2)
        {
            if (x - z < 0)
            {

            }
            else
            {
                if (kolaje[y, x - z] == 170) { testni = true; return; }
                if (kolaje[y, x - z] == 111) { testni = true; return; }
                if (kolaje[y, x - z] == 160) { testni = true; return; }
                if (kolaje[y, x - z] == 170) { testni = true; return; }
                if (kolaje[y, x - z] == 211) { testni = true; return; }
                if (kolaje[y, x - z] == 290) { testni = true; return; }
                if (kolaje[y, x - z] == 312) { testni = true; return; }
                if (kolaje[y, x - z] == 360) { testni = true; return; }
                if (kolaje[y, x - z] == 380) { testni = true; return; }
            }
        }

        if (Enemy_natocenie == 1)
        {
            if (y - z < 0)
            {

            }
            else
            {
                if (kolaje[y - z, x] == 111) { testni = true; return; }
                if (kolaje[y - z, x] == 170) { testni = true; return; }
                if (kolaje[y - z, x] == 160) { testni = true; return; }
                if (kolaje[y - z, x] == 490) { testni = true; return; }
                if (kolaje[y - z, x] == 470) { testni = true; return; }
                if (kolaje[y - z, x] == 412) { testni = true; return; }
                if (kolaje[y - z, x] == 312) { testni = true; return; }
                if (kolaje[y - z, x] == 360) { testni = true; return; }
                if (kolaje[y - z, x] == 380) { testni = true; return; }
            }
        }

        if (Enemy_natocenie == 0)
        {
            if (x + z >= 25)
            {

            }
            else
            {
                if (kolaje[y, x + z] == 290) { testni = true; return; }
                if (kolaje[y, x + z] == 211) { testni = true; return; }
                if (kolaje[y, x + z] == 280) { testni = true; return; }
                if (kolaje[y, x + z] == 111) { testni = true; return; }
                if (kolaje[y, x + z] == 170) { testni = true; return; }
                if (kolaje[y, x + z] == 160) { testni = true; return; }
                if (kolaje[y, x + z] == 470) { testni = true; return; }
                if (kolaje[y, x + z] == 490) { testni = true; return; }
                if (kolaje[y, x + z] == 412) { testni = true; return; }
            }
        }

    }

    /// <summary>
    /// Turns a few junction codes ahead of the enemy into other codes through train_zmena, and
    /// stops after the first replacement. For example, with heading 3 and z 2, a 360 two rows below
    /// becomes 312. Codes not listed for a heading are left alone.
    /// </summary>
    void enemy_test_zmeny(int x, int y, int z)
    {

        if (Enemy_natocenie == 3)
        {
            if (y + z >= 21)
            {

            }
            else
            {
                if (kolaje[y + z, x] == 360) { train_zmena(x, y + z, 312); return; }
                if (kolaje[y + z, x] == 470) { train_zmena(x, y + z, 412); return; }
                if (kolaje[y + z, x] == 211) { train_zmena(x, y + z, 290); return; }
            }
        }

        if (Enemy_natocenie == 2)
        {
            if (x - z < 0)
            {

            }
            else
            {
                if (kolaje[y, x - z] == 170) { train_zmena(x - z, y, 111); return; }
                if (kolaje[y, x - z] == 290) { train_zmena(x - z, y, 211); return; }
                if (kolaje[y, x - z] == 312) { train_zmena(x - z, y, 380); return; }
            }
        }

        if (Enemy_natocenie == 1)
        {
            if (y - z < 0)
            {

            }
            else
            {
                if (kolaje[y - z, x] == 111) { train_zmena(x, y - z, 160); return; }
                if (kolaje[y - z, x] == 490) { train_zmena(x, y - z, 412); return; }
                if (kolaje[y - z, x] == 380) { train_zmena(x, y - z, 312); return; }
            }
        }

        if (Enemy_natocenie == 0)
        {
            if (x + z >= 25)
            {

            }
            else
            {
                if (kolaje[y, x + z] == 280) { train_zmena(x + z, y, 211); return; }
                if (kolaje[y, x + z] == 160) { train_zmena(x + z, y, 111); return; }
                if (kolaje[y, x + z] == 412) { train_zmena(x + z, y, 470); return; }
            }
        }

    }

    /// <summary>
    /// Looks z cells ahead of the player train. If the cell holds a junction code, it records the
    /// cell in Cozmenit and may replace the code depending on ovladanie. Some codes change even
    /// with no input: for example, heading 3 onto 360 with ovladanie -1 becomes 312. Another
    /// example: heading 2 at column 10, row 4 with ovladanie 3 turns a 111 at column 8 into 160.
    /// </summary>
    void train_test_zmeny(int x, int y, int z)
    {
        zmena = 0;
        Cozmenit = new Vector2(x, y);
        if (Train_natocenie == 3)
        {
            if (y + z >= 21)
            {
            }
            else
            {
                if (kolaje[y + z, x] == 360) { Cozmenit = new Vector2(x, y + z); if (ovladanie == 0) train_zmena(x, y + z, 380); else train_zmena(x, y + z, 312); }
                else if (kolaje[y + z, x] == 380) { Cozmenit = new Vector2(x, y + z); if (ovladanie == 3) train_zmena(x, y + z, 312); }
                else if (kolaje[y + z, x] == 312) { Cozmenit = new Vector2(x, y + z); if (ovladanie == 0) train_zmena(x, y + z, 380); }
                else if (kolaje[y + z, x] == 470) { Cozmenit = new Vector2(x, y + z); if (ovladanie == 2) train_zmena(x, y + z, 490); else train_zmena(x, y + z, 412); }
                else if (kolaje[y + z, x] == 490) { Cozmenit = new Vector2(x, y + z); if (ovladanie == 3) train_zmena(x, y + z, 412); }
                else if (kolaje[y + z, x] == 412) { Cozmenit = new Vector2(x, y + z); if (ovladanie == 2) train_zmena(x, y + z, 490); }
                else if (kolaje[y + z, x] == 211) { Cozmenit = new Vector2(x, y + z); if (ovladanie == 0) { train_zmena(x, y + z, 280); } else { if (ovladanie == 2) { train_zmena(x, y + z, 290); } else train_zmena(x, y + z, 290); } }
                else if (kolaje[y + z, x] == 280) { Cozmenit = new Vector2(x, y + z); if (ovladanie == 2) { train_zmena(x, y + z, 290); } }
                else if (kolaje[y + z, x] == 290) { Cozmenit = new Vector2(x, y + z); if (ovladanie == 0) { train_zmena(x, y + z, 280); } }
            }
        }

        if (Train_natocenie == 2)
        {
            if (x - z < 0)
            {

            }
            else
            {
                if (kolaje[y, x - z] == 111) { Cozmenit = new Vector2(x - z, y); if (ovladanie == 3) train_zmena(x - z, y, 160); }
                else if (kolaje[y, x - z] == 160) { Cozmenit = new Vector2(x - z, y); if (ovladanie == 2) train_zmena(x - z, y, 111); }
                else if (kolaje[y, x - z] == 170) { Cozmenit = new Vector2(x - z, y); if (ovladanie == 3) train_zmena(x - z, y, 160); else train_zmena(x - z, y, 111); }
                else if (kolaje[y, x - z] == 211) { Cozmenit = new Vector2(x - z, y); if (ovladanie == 1) train_zmena(x - z, y, 280); }
                else if (kolaje[y, x - z] == 290) { Cozmenit = new Vector2(x - z, y); if (ovladanie == 1) train_zmena(x - z, y, 280); else train_zmena(x - z, y, 211); }
                else if (kolaje[y, x - z] == 280) { Cozmenit = new Vector2(x - z, y); if (ovladanie == 2) train_zmena(x - z, y, 211); }
                else if (kolaje[y, x - z] == 312) { Cozmenit = new Vector2(x - z, y); if (ovladanie == 3) train_zmena(x - z, y, 360); else train_zmena(x - z, y, 380); }
                else if (kolaje[y, x - z] == 360) { Cozmenit = new Vector2(x - z, y); if (ovladanie == 1) train_zmena(x - z, y, 380); }
                else if (kolaje[y, x - z] == 380) { Cozmenit = new Vector2(x - z, y); if (ovladanie == 3) train_zmena(x - z, y, 360); }
            }
        }

        if (Train_natocenie == 1)
        {
            if (y - z < 0)
            {

            }
            else
            {
                if (kolaje[y - z, x] == 111)
                {
                    Cozmenit = new Vector2(x, y - z);
                    if (ovladanie == 2) train_zmena(x, y - z, 170);
                    else
                    {
                        if (ovladanie == 0) train_zmena(x, y - z, 160);
                        else train_zmena(x, y - z, 160);
                    }
                }

                else if (kolaje[y - z, x] == 170) { Cozmenit = new Vector2(x, y - z); if (ovladanie == 0) train_zmena(x, y - z, 160); }
                else if (kolaje[y - z, x] == 160) { Cozmenit = new Vector2(x, y - z); if (ovladanie == 2) train_zmena(x, y - z, 170); }
                else if (kolaje[y - z, x] == 490) { Cozmenit = new Vector2(x, y - z); if (ovladanie == 1) train_zmena(x, y - z, 470); else train_zmena(x, y - z, 412); }
                else if (kolaje[y - z, x] == 470) { Cozmenit = new Vector2(x, y - z); if (ovladanie == 1) train_zmena(x, y - z, 412); }
                else if (kolaje[y - z, x] == 412) { Cozmenit = new Vector2(x, y - z); if (ovladanie == 2) train_zmena(x, y - z, 470); }
                else if (kolaje[y - z, x] == 312) { Cozmenit = new Vector2(x, y - z); if (ovladanie == 0) train_zmena(x, y - z, 360); }
                else if (kolaje[y - z, x] == 360) { Cozmenit = new Vector2(x, y - z); if (ovladanie == 1) train_zmena(x, y - z, 312); }
                else if (kolaje[y - z, x] == 380) { Cozmenit = new Vector2(x, y - z); if (ovladanie == 0) train_zmena(x, y - z, 360); else train_zmena(x, y - z, 312); }
            }
        }

        if (Train_natocenie == 0)
        {
            if (x + z >= 25)
            {

            }
            else
            {
                if (kolaje[y, x + z] == 290) { Cozmenit = new Vector2(x + z, y); if (ovladanie == 0) train_zmena(x + z, y, 211); }
                else if (kolaje[y, x + z] == 211) { Cozmenit = new Vector2(x + z, y); if (ovladanie == 1) train_zmena(x + z, y, 290); }
                else if (kolaje[y, x + z] == 280) { Cozmenit = new Vector2(x + z, y); if (ovladanie == 1) train_zmena(x + z, y, 290); else train_zmena(x + z, y, 211); }
                else if (kolaje[y, x + z] == 111) { Cozmenit = new Vector2(x + z, y); if (ovladanie == 3) train_zmena(x + z, y, 170); }
                else if (kolaje[y, x + z] == 170) { Cozmenit = new Vector2(x + z, y); if (ovladanie == 0) train_zmena(x + z, y, 111); }
                else if (kolaje[y, x + z] == 160) { Cozmenit = new Vector2(x + z, y); if (ovladanie == 3) train_zmena(x + z, y, 170); else train_zmena(x + z, y, 111); }
                else if (kolaje[y, x + z] == 470) { Cozmenit = new Vector2(x + z, y); if (ovladanie == 1) train_zmena(x + z, y, 490); }
                else if (kolaje[y, x + z] == 490) { Cozmenit = new Vector2(x + z, y); if (ovladanie == 3) train_zmena(x + z, y, 470); }
                else if (kolaje[y, x + z] == 412) { Cozmenit = new Vector2(x + z, y); if (ovladanie == 1) train_zmena(x + z, y, 490); else train_zmena(x + z, y, 470); }
            }
        }
        // A found junction makes zmena differ from zalzmena, so FixedUpdate repaints the highlight
        // every such frame. This also covers the freshly spawned tile that train_zmena may have
        // created.
        testnute2 = true;
        if (Cozmenit.x != x || Cozmenit.y != y) zmena = zalzmena + 1;
    }

    /// <summary>
    /// Every 3 seconds during play, and not while paused, adds one to nabite2 up to 7. An empty
    /// meter fills after 7 ticks, that is 21 seconds.
    /// </summary>
    IEnumerator Spomalenie()
    {        
        yield return new WaitForSeconds(3);
        if ((stav_game > 1 && stav_game < 4) || stav_game == (int)statusGame.pauza)
        {
            if (!jepauza && nabite2 < 7) nabite2++;
        }
        StartCoroutine(Spomalenie());
    }

    /// <summary>
    /// Every 2 seconds adds one to nabite up to 7, but not while paused or while the speed boost is
    /// active. It fills in 14 seconds.
    /// </summary>
    IEnumerator Zrychlenie()
    {
        
        yield return new WaitForSeconds(2);
        if ((stav_game > 1 && stav_game < 4) || stav_game == (int)statusGame.pauza)
        {
            if (!kratke_zrychlenie && !jepauza && nabite < 7) nabite++;
        }
        StartCoroutine(Zrychlenie());
    }

    /// <summary>
    /// gamespeed_timer is read at each wait, so a new level's shorter interval applies from the
    /// next tick. At level 1 with 32 seconds and no slow-downs, rychlost goes from 0 to 7 in 224
    /// seconds.
    /// </summary>
    IEnumerator Rychlost_hry()
    {
       
        yield return new WaitForSeconds(gamespeed_timer);
        if ((stav_game > 1 && stav_game < 4) || stav_game == (int)statusGame.pauza)
        {
            if (!jepauza && rychlost < 7) rychlost++;
        }
        StartCoroutine(Rychlost_hry());
    }

    

    /// <summary>
    /// Counts seconds into hladat in every state except pause and menu. FixedUpdate resets it to 0
    /// when the countdown ends, so it measures running play.
    /// </summary>
    IEnumerator pauzaStart2()
    {
        yield return new WaitForSeconds(1);
        if ((stav_game != (int)statusGame.pauza && stav_game != -10)) hladat++;
        StartCoroutine(pauzaStart2());
    }

    /// <summary>
    /// Three seconds after a crash, lowers lives and restarts the stage. Starting with 3 lives,
    /// crashes at lives 3, 2 and 1 come here; a crash at lives 0 goes to endgame instead, so the
    /// fourth crash ends the game.
    /// </summary>
    IEnumerator newtrain()
    {
        yield return new WaitForSeconds(3);
        lives--;
        reset_level();
    }

    IEnumerator newlevel()
    {
        yield return new WaitForSeconds(3);
        new_level();
    }

    /// <summary>
    /// Sets state 6 so FixedUpdate shows the game-over UI, saves the score at once, and returns to
    /// the menu 4 seconds later.
    /// </summary>
    IEnumerator endgame()
    {
        stav_game = 6;
        UlozScore();
        yield return new WaitForSeconds(4);
        Debug.Log("call mg2");
        menu_game();
    }

    /// <summary>
    /// Clears dclick half a second after an Escape or T5 press, allowing the next press.
    /// </summary>
    IEnumerator pauzaClick()
    {
        yield return new WaitForSeconds(.5f); dclick = 0;
    }

    /// <summary>
    /// Runs the game each physics step. The order is: state transitions and music, stage clear,
    /// collisions and camera while playing, the countdown, the enemy's junction search or
    /// switching, then player input and switching, coin pickup, junction highlight, and the UI
    /// refresh last.
    /// </summary>
    void FixedUpdate()
    {
        if (stav_game == (int)statusGame.hra)
        {
            // Enemy path searches are allowed (hra2) once hladat reaches cas_hladania or any Vagon
            // object exists. At level 1 that is 52 seconds after the countdown unless a Vagon
            // appears first.
            if ((hladat == (int)cas_hladania || (pocet_vagonov > 0))) { stav_game = (int)statusGame.hra2; hladat = (int)cas_hladania; }
        }

        if (zalmusic != SETTING_Music) zalmusic = SETTING_Music;

        // In the menu, music follows SETTING_Music and the bird loop is stopped.
        if (stav_game == -10)
        {            
            if (SETTING_Music)
            {
                if (!audioMusic.isPlaying) audioMusic.Play();
            } else
            {              
                audioMusic.Stop();
            }            
            if (SETTING_Music) audioBirds.Stop();

            // Without an enemy the menu step ends here. With one, the rest of FixedUpdate runs as
            // well.
            if (Enemyx == null) return;
        }

        // The horn plays when the Vagon count changes to a nonzero value. DestroyVagony zeroes
        // both counts, so clearing them makes no sound.
        if (zalpocet_vagonov != pocet_vagonov)
            if (pocet_vagonov != 0)
            {
                zalpocet_vagonov = pocet_vagonov;
                if (SETTING_Sound)  audioTrubenie.Play();
            }

        // Clearing all coins after the countdown enters state 5 once; the stav_game != 5 check
        // stops repeats. newlevel then builds the next stage after 3 seconds.
        if (ostava_minci <= 0 && stav_game!=5)
        {
            if (stav_game > 1)
            {
                Debug.Log("Vyzbierane !!!!");
                stav_game = 5;
                jepauza = true;
                if (SETTING_Sound) audioVlak.Stop();
                StartCoroutine(newlevel());
            }
        }

        // Pitch is 1 plus a tenth of the boosted speed. For example, rychlost 3 with the boost
        // gives 1 + 5/10 = 1.5.
        if (SETTING_Sound) if (audioVlak.isPlaying)
            {
                float pitchspeed = 0;
                if (kratke_zrychlenie) pitchspeed = 2;
                pitchspeed = pitchspeed + rychlost;
                audioVlak.pitch = 1f + pitchspeed / 10f;
            }

        // Runs in the play states and in pause. Pausing stops the loop sound, and resuming plays
        // it again.
        if ((stav_game > 1 && stav_game < 4) || stav_game == (int)statusGame.pauza)
        {
            if (SETTING_Sound)
            {
                if (jepauza && audioVlak.isPlaying) audioVlak.Pause();
                if (!jepauza && !audioVlak.isPlaying) audioVlak.Play();
            }

            // The block ends early when no train exists, such as in the menu.
            if (Trainx == null) return;
            Vector3 Trainpos = Trainx.transform.position;
            Vector3 Enemypos = Enemyx.transform.position;

            // Checks every Vagon object against the enemy (crash under 2 units) and the train
            // (crash under 1 unit). Each crash spawns particle 1 at the midpoint raised to y 4.
            if (pocet_vagonov != 0)
            {
                int vagcount = 0;
                GameObject[] vagony = GameObject.FindGameObjectsWithTag("Vagon");
                foreach (GameObject vagon in vagony)
                {
                    Vector3 vagonpos = vagon.transform.position;
                    float Dist2Enemy = Vector3.Distance(vagonpos, Enemypos);
                    float Dist2Train = Vector3.Distance(vagonpos, Trainpos);
                    vagcount++;
                    tm_vypis.text= "pos " + Dist2Enemy + "  size " + vagony.Length + " pocet" + pocet_vagonov + " i= " + vagcount;
                    // Setting jepauza on the first hit makes the other Vagon objects in this loop,
                    // and later steps, skip the crash branch, so each crash starts only one
                    // newtrain or endgame.
                    if (Dist2Enemy < 2 && !jepauza)
                    {
                        tm_vypis.text = "pozicia 1 "+ Dist2Enemy+" name "+ vagon.gameObject.name;
                        Vector3 popos = Vector3.Lerp(vagonpos, Enemypos, 0.5f);
                        GameObject myParticle = spawnParticle(1);
                        popos.y = 4;
                        myParticle.transform.position = popos;
                        stav_game = 4;
                        jepauza = true;
                        if (SETTING_Sound) audioCrash.Play();
                        if (SETTING_Sound) audioVlak.Stop();
                        if (lives > 0)
                            StartCoroutine(newtrain());
                        else
                            StartCoroutine(endgame());
                    }
                    if (Dist2Train < 1 && !jepauza)
                    {                        
                        Vector3 popos = Vector3.Lerp(vagonpos, Trainpos, 0.5f);
                        GameObject myParticle = spawnParticle(1);
                        popos.y = 4;
                        myParticle.transform.position = popos;
                        stav_game = 4;
                        jepauza = true;
                        if (SETTING_Sound) audioCrash.Play();
                        if (SETTING_Sound) audioVlak.Stop();
                        if (lives > 0)
                            StartCoroutine(newtrain());
                        else
                            StartCoroutine(endgame());
                    }
                }
            }
            //cas: ak sa dotkol enemy vlaku
            float dist = Vector3.Distance(Trainpos, Enemypos);

            // The train and enemy crash when closer than 2 units, handled the same way as the
            // Vagon crashes.
            if (dist < 2f && !jepauza)
            {
                Vector3 popos = Vector3.Lerp(Trainpos, Enemypos, 0.5f);
                GameObject myParticle = spawnParticle(1);
                popos.y = 4;
                myParticle.transform.position = popos;
                stav_game = 4;
                jepauza = true;
                if (SETTING_Sound) audioCrash.Play();
                if (SETTING_Sound) audioVlak.Stop();
                if (lives > 0)
                    StartCoroutine(newtrain());
                else
                    StartCoroutine(endgame());
            }
            
            // The view follows the midpoint between train and enemy, rising by their distance
            // above a base height of 12, blended halfway with topcam.
            if (dynamickaKamera)
            {
                Vector3 icam = Vector3.Lerp(Trainpos, Enemypos, 0.5f);
                icam.y = 12 + dist;
                transform.position = Vector3.Slerp(topcam, icam, 0.5f);
            }
        }

        // State 1 is the countdown: music gives way to the bird loop, and after 3.5 seconds play
        // starts with the engine and horn.
        if (stav_game == 1)
        {

            if (SETTING_Music) audioMusic.Stop();
            if (SETTING_Music) if (!audioBirds.isPlaying) audioBirds.Play();

            if ((Time.time - startkamera) / 3.5f >= 1)
            {
                stav_game = (int)statusGame.hra;
                hladat = 0;
                jepauza = false;
                if (SETTING_Sound) audioVlak.Play();
                if (SETTING_Sound) audioTrubenie.Play();

            }
        }

        // najdicestu is cleared using the testni left from the previous step, before enemy_test
        // refreshes it. A search therefore runs on the first step a junction appears ahead after a
        // step without one.
        if (testni == false)
            najdicestu = 0;

        // The enemy looks 2 cells ahead.
        enemy_test(Mathf.RoundToInt(Enemy_poloha.x), Mathf.RoundToInt(Enemy_poloha.y), 2);

        // Escape in the menu quits the application. dclick stops repeated handling while the key
        // is held.
        if (UnityEngine.Input.GetKey(KeyCode.Escape) && stav_game == -10 && dclick == 0)
        {
            dclick = 1;
            StartCoroutine(pauzaClick());
            Application.Quit();
        }

        // Escape or the wand's T5 button toggles pause through pauzaKlik(6) when stav_game is
        // above 1. dclick limits this to one toggle per half second.
        if (UnityEngine.Input.GetKey(KeyCode.Escape) || TiltFive.Input.GetButtonDown(TiltFive.Input.WandButton.T5))
        {
            if (stav_game > 1 && dclick == 0)
            {
                dclick = 1;
                StartCoroutine(pauzaClick());
                StartCoroutine(pauzaKlik(6));
            }
        }

        if (restart_now)
        {
            restart_now = false;
            reset_game();
        }


        // Searches a path from the enemy to the player and sets the junction two steps along it.
        // This runs only in state hra2, once per approach to a junction.
        if ((testni == true) && (najdicestu == 0) && (stav_game == (int)statusGame.hra2))
        {
            najdicestu = 1;
            // field is indexed [column, row] and is one larger than the used grid, so column 25
            // and row 21 stay 0.
            byte[,] field = new byte[26, 22];
            string tekst = "";

            // Cells with track get 1, and cells with code 10 get 0.
            for (int y = 0; y < 21; y++) for (int x = 0; x < 25; x++) { if (kolaje[y, x] != 10) field[x, y] = 1; else field[x, y] = 0; }

            tekst = "";
            for (int z = 0; z < 22; z++)
            {
                for (int x = 0; x < 26; x++)
                {
                    tekst = tekst + String.Format("{0}", field[x, z]);
                }

                tekst = tekst + "\r\n";
            }

            int pozxx = Mathf.RoundToInt(Train_poloha.x);
            int pozyy = Mathf.RoundToInt(Train_poloha.y);
            int pozxxe = Mathf.RoundToInt(Enemy_poloha.x);
            int pozyye = Mathf.RoundToInt(Enemy_poloha.y);

            // Zeroes the cell behind each train, opposite the direction the look-ahead methods
            // check. For the player this applies only to plain 11 or 12 cells, and for the enemy
            // to any track cell. For example, the player at column 12, row 20 with heading 0
            // zeroes field[11, 20] if kolaje[20, 11] is 11 or 12.
            if ((Train_natocenie == 0) && (pozxx > 0) && (moze_zmazat(pozxx - 1, pozyy, 0) == true)) field[pozxx - 1, pozyy] = 0;
            if ((Train_natocenie == 2) && (pozxx < 25) && (moze_zmazat(pozxx + 1, pozyy, 0) == true)) field[pozxx + 1, pozyy] = 0;
            if ((Train_natocenie == 1) && (pozyy < 21) && (moze_zmazat(pozxx, pozyy + 1, 0) == true)) field[pozxx, pozyy + 1] = 0;
            if ((Train_natocenie == 3) && (pozyy > 0) && (moze_zmazat(pozxx, pozyy - 1, 0) == true)) field[pozxx, pozyy - 1] = 0;
            if ((Enemy_natocenie == 0) && (pozxxe > 0) && (moze_zmazat(pozxxe - 1, pozyye, 1) == true)) field[pozxxe - 1, pozyye] = 0;
            if ((Enemy_natocenie == 2) && (pozxxe < 25) && (moze_zmazat(pozxxe + 1, pozyye, 1) == true)) field[pozxxe + 1, pozyye] = 0;
            if ((Enemy_natocenie == 1) && (pozyye < 21) && (moze_zmazat(pozxxe, pozyye + 1, 1) == true)) field[pozxxe, pozyye + 1] = 0;
            if ((Enemy_natocenie == 3) && (pozyye > 0) && (moze_zmazat(pozxxe, pozyye - 1, 1) == true)) field[pozxxe, pozyye - 1] = 0;

            // The search uses four-neighbour moves only, a Euclidean heuristic weighted by 2, and
            // gives up after 2000 steps.
            var grid = new PathFinder(field);
            grid.Formula = HeuristicFormula.Euclidean;
            grid.Diagonals = false;
            grid.HeavyDiagonals = false;
            grid.HeuristicEstimate = 2;
            grid.PunishChangeDirection = false;
            grid.TieBreaker = false;
            grid.SearchLimit = 2000;
            grid.DebugProgress = false;
            grid.DebugFoundPath = false;

            // Points are (column, row). The enemy cell is the start and the player cell is the
            // goal.
            path = grid.FindPath(new Point(pozxxe, pozyye), new Point(pozxx, pozyy));

            // With no path, no junction is set, and najdicestu stays 1 until the enemy leaves this
            // junction.
            if (path == null)
            {
                Debug.Log("**************** Path not found!!!!!!!!!!!!!!!!!!!!!!!!!!!!! ****************");
            }
            else
            {
                string str = "", str2 = "";
                nodecislo = 0;

                foreach (PathFinderNode point in path)
                {
                    str += string.Format("[{0:00}:{1:00}]", point.X, point.Y);
                    str2 = str2 + "[" + kolaje[point.Y, point.X] + "],";
                }

                nodecislo = 0;
                int test_y1 = 0, test_x1 = 0, test_typ2;
                // path[2] is the junction to set. The cell after it, or the player cell when the
                // path has at most 3 entries, shows which way the path leaves. For example, with
                // heading 0 and path (13,8),(14,8),(15,8),(15,9), a 111 at (15,8) becomes 170
                // because row 9 is greater than 8.
                if (path.Count <= 3)
                {
                    test_y1 = pozyy;
                    test_x1 = pozxx;
                }

                if (path.Count > 3)
                {
                    test_y1 = path[nodecislo + 3].Y;
                    test_x1 = path[nodecislo + 3].X;
                }

                test_typ2 = kolaje[path[nodecislo + 2].Y, path[nodecislo + 2].X];


                // For each heading, the test cell's column or row relative to the junction chooses
                // the code, and the code is changed only when the path leaves in a different
                // direction.
                if (Enemy_natocenie == 0)
                {
                    Debug.Log("Natocenie 0 **************** " + kolaje[path[nodecislo + 1].Y, path[nodecislo + 1].X] + " **** " + kolaje[path[nodecislo + 2].Y, path[nodecislo + 2].X]);
                    if (test_typ2 == 111) { if (test_y1 > path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 170); }
                    if (test_typ2 == 170) { if (test_x1 > path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 111); }
                    if (test_typ2 == 160) { if (test_x1 > path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 111); if (test_y1 > path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 170); }
                    if (test_typ2 == 211) { if (test_y1 < path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 290); }
                    if (test_typ2 == 290) { if (test_x1 > path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 211); }
                    if (test_typ2 == 280) { if (test_x1 > path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 211); if (test_y1 < path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 290); }
                    if (test_typ2 == 470 || test_typ2 == 490) { if (test_y1 < path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 490); if (test_y1 > path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 470); }
                    if (test_typ2 == 412) { if (test_y1 < path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 490); else { if (test_y1 > path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 470); else train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 470); } }
                }

                if (Enemy_natocenie == 2)
                {
                    Debug.Log("Natocenie 2 **************** " + kolaje[path[nodecislo + 1].Y, path[nodecislo + 1].X] + " **** " + kolaje[path[nodecislo + 2].Y, path[nodecislo + 2].X]);
                    if (test_typ2 == 111) { if (test_y1 > path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 160); }
                    if (test_typ2 == 160) { if (test_x1 < path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 111); }
                    if (test_typ2 == 170) { if (test_x1 < path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 111); if (test_y1 > path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 160); }
                    if (test_typ2 == 211) { if (test_y1 < path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 280); }
                    if (test_typ2 == 290) { if (test_x1 < path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 211); if (test_y1 < path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 280); }
                    if (test_typ2 == 280) { if (test_x1 < path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 211); }
                    if (test_typ2 == 380 || test_typ2 == 360) { if (test_y1 < path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 380); if (test_y1 > path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 360); }
                    if (test_typ2 == 312) { if (test_y1 < path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 380); else { if (test_y1 > path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 360); else train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 380); } }
                }

                if (Enemy_natocenie == 1)
                {
                    if (test_typ2 == 412) { if (test_x1 < path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 470); }
                    if (test_typ2 == 490) { if (test_y1 < path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 412); if (test_x1 < path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 470); }
                    if (test_typ2 == 470) { if (test_y1 < path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 412); }
                    if (test_typ2 == 312) { if (test_x1 > path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 360); }
                    if (test_typ2 == 360) { if (test_y1 < path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 312); }
                    if (test_typ2 == 380) { if (test_y1 < path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 312); if (test_x1 > path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 360); }
                    if (test_typ2 == 170 || test_typ2 == 160) { if (test_x1 < path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 170); if (test_x1 > path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 160); }
                    if (test_typ2 == 111) { if (test_x1 < path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 170); else { if (test_x1 > path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 160); else train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 160); } }
                }

                if (Enemy_natocenie == 3)
                {

                    Debug.Log("Natocenie 3 **************** " + kolaje[path[nodecislo + 1].Y, path[nodecislo + 1].X] + " **** " + kolaje[path[nodecislo + 2].Y, path[nodecislo + 2].X]);

                    if (test_typ2 == 412) { if (test_x1 < path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 490); }
                    if (test_typ2 == 490) { if (test_y1 > path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 412); }
                    if (test_typ2 == 470) { if (test_y1 > path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 412); if (test_x1 < path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 490); }
                    if (test_typ2 == 312) { if (test_x1 > path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 380); }
                    if (test_typ2 == 360) { if (test_y1 > path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 312); if (test_x1 > path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 380); }
                    if (test_typ2 == 380) { if (test_y1 > path[nodecislo + 2].Y) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 312); }
                    if (test_typ2 == 280 || test_typ2 == 290) { if (test_x1 < path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 290); if (test_x1 > path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 280); }
                    if (test_typ2 == 211) { if (test_x1 < path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 290); else { if (test_x1 > path[nodecislo + 2].X) train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 280); else train_zmena(path[nodecislo + 2].X, path[nodecislo + 2].Y, 290); } }

                }

            }
        }
        else
        {
            // When no search runs this step, the enemy's look-ahead may still change a junction
            // ahead.
            enemy_test_zmeny(Mathf.RoundToInt(Enemy_poloha.x), Mathf.RoundToInt(Enemy_poloha.y), 2);
        }

        vysledok = 0;
      
        // The right wand stick counts only beyond 0.5 on an axis. The x axis is checked first, so
        // tilt (0.7, 0.9) gives 1.
        Vector2 tilt = TiltFive.Input.GetStickTilt(ControllerIndex.Right);

        float stickdead = 0.5f;

        // A held Ovladanie button or an Obrazovka swipe keeps its direction until it is released.
        if (!stlacene && !isclick) ovladanie = -1;
        if (Math.Abs(tilt.x) > stickdead || Math.Abs(tilt.y) > stickdead)
        {

            if (tilt.x < -stickdead) ovladanie = 3;
            else if (tilt.x > stickdead) ovladanie = 1;
            else if (tilt.y < -stickdead) ovladanie = 0;
            else if (tilt.y > stickdead) ovladanie = 2;
        }

        // Keys override the stick and are checked in this order, so the last one held wins: W and
        // D together give 0.
        if (UnityEngine.Input.GetKey(KeyCode.W)) ovladanie = 1;
        if (UnityEngine.Input.GetKey(KeyCode.S)) ovladanie = 3;
        if (UnityEngine.Input.GetKey(KeyCode.A)) ovladanie = 2;
        if (UnityEngine.Input.GetKey(KeyCode.D)) ovladanie = 0;


        // The player looks 2 cells ahead and may switch the junction there from ovladanie.
        train_test_zmeny(Mathf.RoundToInt(Train_poloha.x), Mathf.RoundToInt(Train_poloha.y), 2);

        // A coin on the train's rounded cell is taken once, because its goldy flag is cleared
        // right away.
        if (goldy[Mathf.RoundToInt(Train_poloha.y), Mathf.RoundToInt(Train_poloha.x)] == 1)
        {
            DestroyGoldik(Mathf.RoundToInt(Train_poloha.x), Mathf.RoundToInt(Train_poloha.y));
            goldy[Mathf.RoundToInt(Train_poloha.y), Mathf.RoundToInt(Train_poloha.x)] = 0;
        }

        // Each change of zmena recolours a junction tile. A nonzero value paints the current
        // Cozmenit cell green and remembers it. Zero restores zalcolor on the remembered cell.
        if (zalzmena != zmena)
        {
            zalzmena = zmena;
            if (zmena != 0)
            {

                zalCozmenit = Cozmenit;
                GameObject findGoodObject = GameObject.Find("kolaj_" + (Mathf.RoundToInt(Cozmenit.x)) + "_" + (Mathf.RoundToInt(Cozmenit.y)));
                if (findGoodObject) findGoodObject.GetComponent<Renderer>().material.color = Color.green;
            }
            if (zmena == 0)
            {
                GameObject findGoodObject = GameObject.Find("kolaj_" + (Mathf.RoundToInt(zalCozmenit.x)) + "_" + (Mathf.RoundToInt(zalCozmenit.y)));
                if (findGoodObject) findGoodObject.GetComponent<Renderer>().material.color = zalcolor;
            }

        }



        // The shown speed is rychlost plus 2 while boosting, capped at 7, or at 6 with
        // limitSpeedForSpawning. For example, rychlost 6 while boosting gives 8, which shows as 7.
        int fspeed = 0;
        if (kratke_zrychlenie) fspeed = 2;
        fspeed = fspeed + rychlost;
        if (fspeed > 7) fspeed = 7;
        if ((limitSpeedForSpawning)&&(fspeed > 6)) fspeed = 6;
        rucicka.GetComponent<Anim>().cislo = fspeed;
        
        // A button shows its ready frame only when its charge is exactly 7.
        if (nabite == 7)
            speedbutton.GetComponent<Anim>().cislo = 1;
        else
            speedbutton.GetComponent<Anim>().cislo = 0;

        if (nabite2 == 7)
            slowbutton.GetComponent<Anim>().cislo = 1;
        else
            slowbutton.GetComponent<Anim>().cislo = 0;

        speedprogres.GetComponent<Anim>().cislo = nabite;
        slowprogres.GetComponent<Anim>().cislo = nabite2;

        // Each time the previous one-second wait ends, the stage menu is shown and another starts,
        // so starter steps 3, 2, 1, 0, -1. Digits show while starter is above 0, the go image
        // shows at 0, and the stage menu hides at -1.
        if (dalsi && starter > -1)
        {
            stagemenu.SetActive(true);
            dalsi = false;
            StartCoroutine(pauzaStart());
        }
        if (starter > -1)
        {
            if (starter > 0)
            {
                odpocitavanie_go.SetActive(false);
                level0.SetActive(true);
                level1.SetActive(true);
                // The level shows as two digits: level 12 gives 1 and 2.
                level0.GetComponent<Anim>().cislo = level / 10;
                level1.GetComponent<Anim>().cislo = level % 10;

                odpocitavanie.SetActive(true);
                odpocitavanie.GetComponent<Anim>().cislo = starter;
            }
            if (starter == 0)
            {
                odpocitavanie.SetActive(false);
                odpocitavanie_go.SetActive(true);
            }
        }
        if (stagemenu.activeSelf && starter == -1) stagemenu.SetActive(false);

        // A score change sets zalscore to -1, which makes the font 15. pauzaScore sets zalscore
        // back to score after 0.1 second, which restores size 10.
        if (zalscore != score && zalscore != -1)
        {
            StartCoroutine(pauzaScore());
            zalscore = -1;
        }
        if (zalscore == -1)
        {
            tm_score.fontSize = 15;
        }
        if (zalscore == score)
        {
            tm_score.fontSize = 10;
        }

        // On game over, the best-score badge appears only when the final score equals bestscore.
        if (stav_game == 6)
        {
            if (!uigameover.activeSelf) uigameover.SetActive(true);
            if (score == bestscore)
            {
                if (!uibestscore.activeSelf) uibestscore.SetActive(true);
            } else
            {
                if (uibestscore.activeSelf) uibestscore.SetActive(false);
            }
        } else
        {
            if (uigameover.activeSelf) uigameover.SetActive(false);
            if (uibestscore.activeSelf) uibestscore.SetActive(false);
        }
        if (stav_game == 5) {
            if (!uistagecompleted.activeSelf) uistagecompleted.SetActive(true);           
        }
        else
        {
            if (uistagecompleted.activeSelf) uistagecompleted.SetActive(false);            
        }

        // Shows the multiplier frame min(count, 16) - 1. For example, 20 Vagon objects give frame
        // 15, the same cap of 16 that DestroyGoldik uses for points.
        if (pocet_vagonov > 0)
        {
            if (!vagon_nasobitel.activeSelf) vagon_nasobitel.SetActive(true);
            int iv = pocet_vagonov;
            if (iv > 16) iv = 16;
            vagon_nasobitel.GetComponent<Anim>().cislo = iv - 1;
        } 
        else
        {
            if (vagon_nasobitel.activeSelf) vagon_nasobitel.SetActive(false);
        }
    }

    /// <summary>
    /// Crashes use index 1 and coin pickups use index 3.
    /// </summary>
    public GameObject[] ParticleExamples;
    /// <summary>
    /// Starting height for particles whose name begins with a key. The first matching key in
    /// enumeration order wins.
    /// </summary>
    private Dictionary<string, float> ParticlesYOffsetD = new Dictionary<string, float>()
    {
        {"CFXM_Explosion", 2f },
        {"CFXM_GroundExplosion", 1f },
        {"CFXM_SmallExplosion", 1.5f },
        {"CFXM_SoftStar", 1.5f }
    };


    /// <summary>
    /// Instantiates the chosen particle and activates it and each of its direct children. It sets
    /// position (0, offset, 0), and the callers in this class then move it.
    /// </summary>
    private GameObject spawnParticle(int exampleIndex)
    {
        var newGo = Instantiate(ParticleExamples[exampleIndex]);
        newGo.SetActive(true);
        for (int i = 0; i < newGo.transform.childCount; i++)
        {
            newGo.transform.GetChild(i).gameObject.SetActive(true);
        }
        var yOffset = 0f;
        foreach (var entry in ParticlesYOffsetD)
        {
            if (newGo.name.StartsWith(entry.Key))
            {
                yOffset = entry.Value;
                break;
            }
        }
        newGo.transform.position = new Vector3(0, yOffset, 0);
        return newGo;
    }

    /// <summary>
    /// The world position (-1, 2.4, -2) is cell column 13, row 8 under SpawnKolaj's mapping (-14 +
    /// column, 6 - row), matching the Pohyb_script start cell.
    /// </summary>
    public void SpawnEnemy()
    {
        Vector3 poloha = new Vector3(-1, 2.4f, -2);
        Enemyx = Instantiate(Enemy_prefab, poloha, Quaternion.identity);
        if (Enemyx != null)
        {
            Enemyx.name = "Enemy";
            Enemyx.GetComponent<Pohyb_script>().Train_poloha = new Vector2(13, 8);
        }
    }

    /// <summary>
    /// The world position (-2, 2.6, -14) is cell column 12, row 20. The static Train_poloha and the
    /// script's own copy both get that cell.
    /// </summary>
    public void SpawnVlak()
    {
        Train_poloha = new Vector2(12, 20);
        Vector3 poloha = new Vector3(-2, 2.6f, -14);
        Trainx = Instantiate(Train_prefab, poloha, Quaternion.identity);
        if (Trainx != null)
        {
            Trainx.name = "VlakOk";
            Trainx.GetComponent<Pohyb_script>().Train_poloha = new Vector2(12, 20);
        }
    }

    /// <summary>
    /// Spawns a coin for cell row i, column j when the rules allow, and counts it. On plain 11
    /// cells the coin moves 1.5 toward the grid centre row; on 12 cells it moves toward column 12.
    /// For example, row 0, column 5, type 11 is placed at (-9, 3, 4.5). Row 10 or column 12 get no
    /// offset.
    /// </summary>
    public void SpawnGoldik(int typ, int i, int j)
    {
        Vector3 poloha = new Vector3(-14 + j, 3f, 6 - i);
        if (typ == 11)
        {
            if (i > 10) poloha = new Vector3(-14 + j, 3f, 6 - i + 1.5f);
            if (i < 10) poloha = new Vector3(-14 + j, 3f, 6 - i - 1.5f);
        }
        if (typ == 12)
        {
            if (j < 12) poloha = new Vector3(-14 + j + 1.5f, 3, 6 - i);
            if (j > 12) poloha = new Vector3(-14 + j - 1.5f, 3, 6 - i);
        }

        atachedGoldik = null;
        // Only plain 11 cells in columns 2–22 and plain 12 cells in rows 2–18 qualify. Excluded
        // are row 10 columns 4–19, column 12 rows 4–17, and row 20 columns 11–15.
        if (((typ == 11) && (j > 1) && (j < 23)) || ((typ == 12) && (i > 1) && (i < 19)))
        {

            if ((i != 10) || ((i == 10) && ((j <= 3) || ((j >= 20)))))
                if ((j != 12) || ((j == 12) && ((i <= 3) || ((i >= 18)))))
                    if ((i != 20) || ((i == 20) && ((j <= 10) || ((j >= 16)))))
                    {
                        atachedGoldik = Instantiate(Goldik_prefab, poloha, Quaternion.identity);
                        atachedGoldik.tag = "Mince";
                    }
        }

        // The coin is named goldik_column_row, which DestroyGoldik looks up, and it is counted in
        // ostava_minci and goldy.
        if (atachedGoldik)
        {
            ostava_minci++;
            atachedGoldik.name = "goldik_" + (j) + "_" + (i);
            goldy[i, j] = 1;
        }
    }

    /// <summary>
    /// Creates the tile for a code at row i, column j at world (-14 + j, 2.3, 6 - i), so row 0,
    /// column 0 sits at (-14, 2.3, 6). Codes not listed, such as 10, create nothing.
    /// </summary>
    public void SpawnKolaj(int typ, int i, int j)
    {
        Vector3 poloha = new Vector3(-14 + j, 2.3f, 6 - i);
        atachedKolaj = null;

        if (typ == 60) atachedKolaj = Instantiate(kolaj60_prefab, poloha, Quaternion.identity);
        if (typ == 70) atachedKolaj = Instantiate(kolaj70_prefab, poloha, Quaternion.identity);
        if (typ == 80) atachedKolaj = Instantiate(kolaj80_prefab, poloha, Quaternion.identity);
        if (typ == 90) atachedKolaj = Instantiate(kolaj90_prefab, poloha, Quaternion.identity);
        if (typ == 11) atachedKolaj = Instantiate(kolaj11_prefab, poloha, Quaternion.identity);
        if (typ == 12) atachedKolaj = Instantiate(kolaj12_prefab, poloha, Quaternion.identity);

        if (typ == 111) atachedKolaj = Instantiate(kolaj11_prefab, poloha, Quaternion.identity);
        if (typ == 160) atachedKolaj = Instantiate(kolaj60_prefab, poloha, Quaternion.identity);
        if (typ == 170) atachedKolaj = Instantiate(kolaj70_prefab, poloha, Quaternion.identity);
        if (typ == 211) atachedKolaj = Instantiate(kolaj11_prefab, poloha, Quaternion.identity);
        if (typ == 280) atachedKolaj = Instantiate(kolaj80_prefab, poloha, Quaternion.identity);
        if (typ == 290) atachedKolaj = Instantiate(kolaj90_prefab, poloha, Quaternion.identity);
        if (typ == 312) atachedKolaj = Instantiate(kolaj12_prefab, poloha, Quaternion.identity);
        if (typ == 360) atachedKolaj = Instantiate(kolaj60_prefab, poloha, Quaternion.identity);
        if (typ == 380) atachedKolaj = Instantiate(kolaj80_prefab, poloha, Quaternion.identity);
        if (typ == 412) atachedKolaj = Instantiate(kolaj12_prefab, poloha, Quaternion.identity);
        if (typ == 470) atachedKolaj = Instantiate(kolaj70_prefab, poloha, Quaternion.identity);
        if (typ == 490) atachedKolaj = Instantiate(kolaj90_prefab, poloha, Quaternion.identity);

        if (atachedKolaj)
        {
            // The kolaj_column_row name is how DestroyKolaj and the junction highlight find this
            // tile again. The Kolaje tag lets the bulk methods find all tiles.
            atachedKolaj.transform.Rotate(90, 0, 0);
            atachedKolaj.name = "kolaj_" + j + "_" + i;
            atachedKolaj.tag = "Kolaje";
            // zalcolor starts as the default colour with red 0, so the first tile spawned supplies
            // the colour used to undo a highlight.
            if (zalcolor.r == 0) zalcolor = atachedKolaj.GetComponent<Renderer>().material.color;
        }
    }

    /// <summary>
    /// Removes every object tagged Mince, which is every coin SpawnGoldik created.
    /// </summary>
    public void DestroyMince()
    {

        GameObject[] goldiky = GameObject.FindGameObjectsWithTag("Mince");
        foreach (GameObject goldik in goldiky) { Destroy(goldik); }
    }

    /// <summary>
    /// Sets every Kolaje-tagged tile's material colour to white.
    /// </summary>
    public void NormalColorKolaje()
    {
        GameObject[] kolaje = GameObject.FindGameObjectsWithTag("Kolaje");
        foreach (GameObject kolaj in kolaje) { kolaj.GetComponent<Renderer>().material.color = Color.white; }
    }

    public void DestroyKolaje()
    {
        GameObject[] kolaje = GameObject.FindGameObjectsWithTag("Kolaje");
        foreach (GameObject kolaj in kolaje) { Destroy(kolaj); }
    }

    /// <summary>
    /// Zeroing both counts keeps the horn check in FixedUpdate from firing for the removal.
    /// </summary>
    public void DestroyVagony()
    {
        GameObject[] vagony = GameObject.FindGameObjectsWithTag("Vagon");
        foreach (GameObject vagon in vagony) { Destroy(vagon); }
        pocet_vagonov = 0;
        zalpocet_vagonov = 0;
    }

    /// <summary>
    /// Takes the coin at column i, row j. Points are min(Vagon count, 16) × 2, or 1 with none: 3
    /// Vagon objects give 6, and 20 give 32. The coin object is handed to its Billboard with znic
    /// and the current time, and is not destroyed here.
    /// </summary>
    public void DestroyGoldik(int i, int j)
    {
        GameObject Goldik = GameObject.Find("goldik_" + (i) + "_" + (j));
        if ((Goldik))
        {
            GameObject myParticle = spawnParticle(3);
            myParticle.transform.position = Goldik.transform.position;
            int body = pocet_vagonov;
            if (body > 16) body = 16;
            if (pocet_vagonov != 0) score += (body * 2); else score++;
            mince = 0;
            tm_score.text = "" + score;
            if (SETTING_Sound) audioMinca.Play();
            Billboard bb = Goldik.GetComponent<Billboard>();
            bb.znic = true;
            bb.stimer = Time.time;
        }
    }

    /// <summary>
    /// Destroys the tile named kolaj_i_j, where i is the column and j the row. A missing tile is
    /// skipped.
    /// </summary>
    public void DestroyKolaj(int i, int j)
    {
        GameObject Trata = GameObject.Find("kolaj_" + (i) + "_" + (j));
        if ((Trata)) DestroyObject(Trata);
    }

    /// <summary>
    /// One countdown step: after a second, starter drops by one and dalsi lets FixedUpdate start
    /// the next step.
    /// </summary>
    IEnumerator pauzaStart()
    {
        yield return new WaitForSeconds(1);
        starter = starter - 1;
        dalsi = true;
    }

    /// <summary>
    /// Ends the score font pulse after 0.1 second by marking the current score as shown.
    /// </summary>
    IEnumerator pauzaScore()
    {
        yield return new WaitForSeconds(.1f);
        zalscore = score;
    }

    /// <summary>
    /// Ends the speed boost 3 seconds after pauzaKlik(1).
    /// </summary>
    IEnumerator pauzaZrychlenie()
    {
        yield return new WaitForSeconds(3);
        kratke_zrychlenie = false;
    }

    /// <summary>
    /// Shared handler for buttons and the pause key. It plays a click, waits 0.2 second, clears the
    /// zakliknuty flags, then acts on the code: 7 and 5 request a restart, 6 toggles pause, 4 opens
    /// the menu, 2 spends the slow-down charge, and 1 spends the speed-up charge.
    /// </summary>
    IEnumerator pauzaKlik(int num_button)
    {

        if (SETTING_Sound) audioButton1.Play();
        yield return new WaitForSeconds(.2f);
        if (SETTING_Sound) audioButton2.Play();

        zakliknuty1 = false; zakliknuty2 = false; zakliknuty3 = false; zakliknuty4 = false; zakliknuty5 = false; zakliknuty7 = false;
        if (num_button == 7)
        {
            restart_now = true;
        }

        // jepauza is flipped once, so only one branch runs. Resuming restores zalstav_game, and
        // pausing saves the current state before entering pause.
        if (num_button == 6)
        {
            jepauza = !jepauza;
            if (!jepauza)
            {
                if (SETTING_Sound) audioButton2.Play();
                stav_game = zalstav_game;
                pausemenu.SetActive(false);
            }
        }
        if (jepauza && num_button == 6)
        {
            if (SETTING_Sound) audioButton1.Play();
            zalstav_game = stav_game;
            stav_game = (int)statusGame.pauza;
            pausemenu.SetActive(true);
        }

        if (num_button == 5)
        {
            restart_now = true;
        }

        if (num_button == 4)
        {
            Debug.Log("call mg3");
            menu_game();
        }

        // Slow-down cuts rychlost by 2 with a floor of 0: 5 becomes 3, and 1 becomes 0.
        if (num_button == 2)
        {
            nabite2 = 0;
            rychlost = rychlost - 2;
            if (rychlost < 0) rychlost = 0;
        }

        if (num_button == 1)
        {
            nabite = 0;
            kratke_zrychlenie = true;
            StartCoroutine(pauzaZrychlenie());
        }
    }

    /// <summary>
    /// Switches from the main menu to the play UI and lets the next FixedUpdate start a new game
    /// through reset_game.
    /// </summary>
    public void ButtonStart()
    {
        gamemenu.SetActive(false);
        playmenu.SetActive(true);
        restart_now = true;
    }

    /// <summary>
    /// Toggles the help window, with zakliknuty10 recording whether it is open.
    /// </summary>
    public void ButtonHelp()
    {
        zakliknuty10 = !zakliknuty10;
        if (SETTING_Sound) audioButton1.Play();
        if (zakliknuty10) { WindowHelp.SetActive(true); } else { WindowHelp.SetActive(false); } 
    }

    /// <summary>
    /// The click plays only if sound was on before the toggle. The new setting is saved as 1 or 0.
    /// </summary>
    public void ButtonSound()
    {
        zalisclick = true;
        zakliknuty9 = !zakliknuty9;
        if (SETTING_Sound) audioButton1.Play();
        if (zakliknuty9) { SETTING_Sound = false; } else { SETTING_Sound = true; }
        if (SETTING_Sound)
            PlayerPrefs.SetInt("SOUND", 1);
        else
            PlayerPrefs.SetInt("SOUND", 0);
    }

    /// <summary>
    /// FixedUpdate starts or stops the menu music on the next step from the new value.
    /// </summary>
    public void ButtonMusic()
    {
        zakliknuty8 = !zakliknuty8;
        if (SETTING_Sound) audioButton1.Play();
        if (zakliknuty8) { SETTING_Music = false; } else { SETTING_Music = true; }
        if (SETTING_Music)
            PlayerPrefs.SetInt("MUSIC", 1);
        else
            PlayerPrefs.SetInt("MUSIC", 0);
    }

    /// <summary>
    /// Hides the pause menu and restarts the game through pauzaKlik(5).
    /// </summary>
    public void ButtonRestart()
    {
        pausemenu.SetActive(false);
        StartCoroutine(pauzaKlik(5));
    }

    /// <summary>
    /// Hides the pause menu and returns to the main menu through pauzaKlik(4).
    /// </summary>
    public void ButtonBackToMenu()
    {
        pausemenu.SetActive(false);
        StartCoroutine(pauzaKlik(4));
    }

    /// <summary>
    /// Starts the 3-second boost through pauzaKlik(1) and empties nabite.
    /// </summary>
    public void ButtonSpeedUp()
    {
        StartCoroutine(pauzaKlik(1));
    }

    /// <summary>
    /// Lowers rychlost through pauzaKlik(2) and empties nabite2.
    /// </summary>
    public void ButtonSpeedDown()
    {
        StartCoroutine(pauzaKlik(2));
    }

    /// <summary>
    /// Hides the pause menu and toggles pause off through pauzaKlik(6).
    /// </summary>
    public void ButtonResume()
    {
        pausemenu.SetActive(false);
        StartCoroutine(pauzaKlik(6));
    }

    /// <summary>
    /// Posts yourscore with a platform code and an MD5 check value, then reads the reply as the
    /// server's best score. A request error is only printed.
    /// </summary>
    IEnumerator SaveScore()
    {
        WWWForm form = new WWWForm();
        // The check value is the hash of the score placed between two fixed strings.
        string st = Md5Sum("Traincraft" + yourscore + "SCORE_SALT_PLACEHOLDER");
        form.AddField("myform_hash", st);
        form.AddField("myform_ai", PlatformParam());
        form.AddField("myform_score", yourscore);
        WWW w = new WWW("http://jalteto.com/save_score_tr.php", form);

        yield return w;
        if (w.error != null)
        {
            print(w.error);
        }
        else
        {
            int i = 0;
            // A reply that is not a number parses to 0, which never replaces bestscore.
            int.TryParse(w.text, out i);
            if (i>bestscore)
            {
                bestscore = i;
                PlayerPrefs.SetInt("BestScore", bestscore);
                tm_best.text = "" + bestscore;
            }
        }
        w.Dispose();
    }
    /// <summary>
    /// Returns the MD5 of the UTF-8 bytes as 32 lowercase hex characters, two per byte.
    /// </summary>
    public string Md5Sum(string strToHash)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToHash);

        // hash bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte is padded to two digits: 0x0A becomes "a", then "0a". This keeps the
            // string at 32 characters, so the final PadLeft changes nothing.
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }

    /// <summary>
    /// Maps the running platform to the code sent as myform_ai; any platform not listed gets "100".
    /// </summary>
    static string PlatformParam()
    {
        if (Application.platform == RuntimePlatform.Android) return "0";
        if (Application.platform == RuntimePlatform.IPhonePlayer) return "10";
        if (Application.platform == RuntimePlatform.WindowsPlayer) return "20";
        if (Application.platform == RuntimePlatform.OSXPlayer) return "11";
        if (Application.platform == RuntimePlatform.WP8Player) return "99";
        return "100";
    }
}
