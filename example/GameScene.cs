// The host's part: builds the scene that the Unity editor would hold (prefabs and art as blank
// placeholders), runs frames on the engine stand-in and feeds the player's input from commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Wand = TiltFive.Input;

public class GameScene
{
    /// <summary>
    /// Every object made by Ui gets this layer, and the wand's LineScript gets the mask 1 &lt;&lt;
    /// UiLayer, which is 32, so the two stay in step when this number changes.
    /// </summary>
    const int UiLayer = 5;
    /// <summary>
    /// Ties seconds to frames: Frames turns "1.5" into 75, Run prints a status line at every 50th
    /// frame, and the log prefix divides Frame by it.
    /// </summary>
    public const int FramesPerSecond = 50;

    public readonly Main main;
    public readonly GameObject wand;
    public readonly List<GameObject> ui = new List<GameObject>();
    /// <summary>
    /// Pending input changes, each with the frame before which it runs. Run removes an entry as it
    /// runs it, so each runs once, and entries due in the same frame run in the order they were
    /// added.
    /// </summary>
    readonly List<(int frame, Action act)> plan = new List<(int, Action)>();
    readonly GameObject canvas = new GameObject("Canvas");
    readonly Renderer sipka;
    readonly GUIText fps;
    /// <summary>
    /// Advanced by 3 before each use in Clickable, so the clickables sit at x = 3, 6, 9 and so on.
    /// </summary>
    float nextX;

    public int Frame { get; private set; }
    /// <summary>
    /// The latest frame any command acts on, counting a release frame where there is one; running
    /// to LastFrame + 1 lets that last step take effect.
    /// </summary>
    public int LastFrame { get; private set; }
    public Action<string> status = s => { };

    public GameScene()
    {
        PlayerLoop.Reset();
        new GameObject("kamera_menu").transform.position = new Vector3(0, 20, -20);
        new GameObject("Banner");

        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        for (int i = 0; i < 8; i++) camera.AddComponent<AudioSource>();
        main = camera.AddComponent<Main>();
        main.kolaj11_prefab = Prefab("kolaj11");
        main.kolaj12_prefab = Prefab("kolaj12");
        main.kolaj60_prefab = Prefab("kolaj60");
        main.kolaj70_prefab = Prefab("kolaj70");
        main.kolaj80_prefab = Prefab("kolaj80");
        main.kolaj90_prefab = Prefab("kolaj90");
        main.Train_prefab = Prefab("Train", "Train", 1);
        main.Enemy_prefab = Prefab("Enemy", "Enemy", 2);
        main.Goldik_prefab = Prefab("Goldik");
        // Added after AsPrefab yet still part of the asset: Instantiate deep-copies every
        // component, so each coin made from it carries its own Billboard.
        main.Goldik_prefab.AddComponent<Billboard>();
        main.ParticleExamples = new[] { "CFXM_Explosion", "CFXM_GroundExplosion", "CFXM_SmallExplosion", "CFXM_SoftStar" }
            .Select(n => Prefab(n)).ToArray();

        GameObject gamemenu = main.gamemenu = Ui("gamemenu", canvas);
        Clickable("StartButton", gamemenu).AddComponent<Button>().onClick.AddListener(main.ButtonStart);
        GameObject sound = Toggle("sound", gamemenu, main.ButtonSound);
        GameObject music = Toggle("music", gamemenu, main.ButtonMusic);
        GameObject help = Toggle("help", gamemenu, main.ButtonHelp);
        main.tm_best = Ui("tm_best", gamemenu).AddComponent<TextMeshProUGUI>();
        main.tm_your = Ui("tm_your", gamemenu).AddComponent<TextMeshProUGUI>();
        main.WindowHelp = Ui("WindowHelp", canvas, false);

        // Made inactive, so its children, though their own flag is on, are missed by
        // GameObject.Find and by Shown until the menu itself is activated.
        GameObject playmenu = main.playmenu = Ui("playmenu", canvas, false);
        // The number is how many sprites Anim gets, here speedbutton0 and speedbutton1;
        // Anim.Update indexes obrazky with cislo, so cislo must stay below it.
        main.speedbutton = Anim("speedbutton", playmenu, 2);
        Clickable(main.speedbutton).AddComponent<Button>().onClick.AddListener(main.ButtonSpeedUp);
        main.slowbutton = Anim("slowbutton", playmenu, 2);
        Clickable(main.slowbutton).AddComponent<Button>().onClick.AddListener(main.ButtonSpeedDown);
        main.rucicka = Anim("rucicka", playmenu, 8);
        main.speedprogres = Anim("speedprogres", playmenu, 8);
        main.slowprogres = Anim("slowprogres", playmenu, 8);
        main.vagon_nasobitel = Anim("vagon_nasobitel", playmenu, 16);
        main.tm_score = Ui("tm_score", playmenu).AddComponent<TextMeshProUGUI>();
        main.lif1 = Ui("lif1", playmenu);
        main.lif2 = Ui("lif2", playmenu);
        main.lif3 = Ui("lif3", playmenu);
        main.tm_vypis = Ui("tm_vypis", canvas).AddComponent<TextMeshProUGUI>();

        GameObject pausemenu = main.pausemenu = Ui("pausemenu", canvas, false);
        Clickable("ResumeButton", pausemenu).AddComponent<Button>().onClick.AddListener(main.ButtonResume);
        Clickable("MenuButton", pausemenu).AddComponent<Button>().onClick.AddListener(main.ButtonBackToMenu);
        Clickable("RestartButton", pausemenu).AddComponent<Button>().onClick.AddListener(main.ButtonRestart);

        GameObject stagemenu = main.stagemenu = Ui("stagemenu", canvas, false);
        main.level0 = Anim("level0", stagemenu, 10);
        main.level1 = Anim("level1", stagemenu, 10);
        main.odpocitavanie = Anim("odpocitavanie", stagemenu, 4);
        main.odpocitavanie_go = Ui("odpocitavanie_go", stagemenu);
        main.uistagecompleted = Ui("uistagecompleted", canvas, false);
        main.uigameover = Ui("uigameover", canvas, false);
        main.uibestscore = Ui("uibestscore", canvas, false);

        ButtonCalls calls = new GameObject("ButtonCalls").AddComponent<ButtonCalls>();
        calls.mainscript = main;
        calls.sound = sound;
        calls.music = music;
        calls.help = help;

        ISGlass glass = new GameObject("ISGlass").AddComponent<ISGlass>();
        glass.glas = Ui("glasses_prompt", canvas, false);
        glass.wand = Ui("wand_prompt", canvas, false);

        wand = new GameObject("Wand");
        wand.AddComponent<AudioSource>();
        LineScript line = wand.AddComponent<LineScript>();
        line.lr = wand.AddComponent<LineRenderer>();
        line.layermask = 1 << UiLayer;
        new GameObject("EventSystem").AddComponent<EventSystem>();

        // Not in the ui list: Shown reports this object by its Renderer's enabled flag, not by
        // activeInHierarchy.
        sipka = new GameObject("Smerova_sipka").AddComponent<Renderer>();
        sipka.gameObject.AddComponent<Smerova_sipka>();

        GameObject spawner = new GameObject("Vagon_script");
        spawner.transform.position = new Vector3(0, 2.6f, -14);
        spawner.AddComponent<Vagon_script>().Vagon_prefab = Prefab("Vagon", "Vagon", 0);

        // Scene roots made outside Ui, so they are not on the UI layer and Shown does not list
        // them; Odomykac4 to Odomykac6 and Ovladanie0 to Ovladanie3 each get their number and a
        // clickable place.
        for (int i = 4; i <= 6; i++)
            Clickable(new GameObject("Odomykac" + i)).AddComponent<Odomykac>().num_button = i;
        for (int i = 0; i <= 3; i++)
            Clickable(new GameObject("Ovladanie" + i)).AddComponent<Ovladanie>().typ_button = i;
        // Swipe commands press on this object by name, so it must keep this name and stay active.
        Clickable(new GameObject("Obrazovka")).AddComponent<Obrazovka>();

        fps = new GameObject("FPSCounter").AddComponent<GUIText>();
        fps.gameObject.AddComponent<FPSCounter>();
    }

    /// <summary>A prefab kept out of the scene; a train's prefab has its Pohyb_script and a child renderer.</summary>
    static GameObject Prefab(string name, string model = null, int typ = -1)
    {
        // With a model, the prefab also gets a Pohyb_script set to typ and a child named after the
        // model with its own Renderer. AsPrefab then takes both out of the scene list, so only
        // clones are found by name or tag.
        GameObject prefab = new GameObject(name);
        prefab.AddComponent<Renderer>();
        if (model != null)
        {
            prefab.AddComponent<Pohyb_script>().Typ_Vlaku = typ;
            GameObject child = new GameObject(model);
            child.AddComponent<Renderer>();
            child.transform.SetParent(prefab.transform);
        }
        return prefab.AsPrefab();
    }

    GameObject Ui(string name, GameObject parent, bool active = true)
    {
        // Every UI object gets the UI layer, its parent and start state, and a place in the ui
        // list, which Shown walks in creation order.
        GameObject go = new GameObject(name) { layer = UiLayer };
        go.transform.SetParent(parent.transform);
        go.SetActive(active);
        ui.Add(go);
        return go;
    }

    GameObject Clickable(string name, GameObject parent) => Clickable(Ui(name, parent));

    /// <summary>A collider of its own place, so the wand's beam and the mouse can reach it.</summary>
    GameObject Clickable(GameObject go)
    {
        // For a parented object the setter turns this world place into a local one; the collider
        // keeps its default size of one, so boxes 3 apart never overlap.
        go.transform.position = new Vector3(nextX += 3, 30, 0);
        go.AddComponent<Collider>();
        return go;
    }

    GameObject Anim(string name, GameObject parent, int frames)
    {
        // Adds the Image that Anim.Update writes into, then one sprite per frame, named after the
        // object and its index.
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        go.AddComponent<Anim>().obrazky = Enumerable.Range(0, frames).Select(i => new Sprite { name = name + i }).ToArray();
        return go;
    }

    GameObject Toggle(string name, GameObject parent, UnityEngine.Events.UnityAction call)
    {
        // Kept inactive while the ToggleButton gets its graphic, colours and listener;
        // SetActive(true), which hands the object to PlayerLoop.Awake, runs only once these are
        // set. The listener ignores the new value and just calls the given action.
        GameObject go = Clickable(name, parent);
        go.SetActive(false);
        ToggleButton toggle = go.AddComponent<ToggleButton>();
        toggle.targetGraphic = go.AddComponent<Image>();
        toggle.colors = new ColorBlock { normalColor = Color.white, pressedColor = Color.green };
        toggle.onValueChanged.AddListener(on => call());
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Parsed with the invariant culture, so "1.5" is 1.5 seconds, which is 75 frames; Math.Round
    /// rounds half to even, so "0.01", which is 0.5 frames, gives 0.
    /// </summary>
    public static int Frames(string seconds) =>
        (int)Math.Round(double.Parse(seconds, CultureInfo.InvariantCulture) * FramesPerSecond);

    /// <summary>
    /// One command, "second what [held seconds]": a key, wand.BUTTON, trigger, stick.up|down|left|right,
    /// glasses.off|on, wand.off|on, click OBJECT, swipe up|down|left|right, aim OBJECT or end.
    /// </summary>
    public void Command(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length < 2 || w[0].StartsWith("#")) return;
        int at = Frames(w[0]);
        // Only click, swipe and aim take an object or direction as their third word; for the rest,
        // the third word is how long the input is held.
        string what = w[1], target = w.Length > 2 && (what == "click" || what == "swipe" || what == "aim") ? w[2] : null;
        int heldAt = target == null ? 2 : 3;
        // "2 space 0.5" presses at frame 100 and releases at 125; with no held time, or one that
        // rounds to 0, the release comes one frame after the press.
        int until = at + (w.Length > heldAt ? Math.Max(1, Frames(w[heldAt])) : 1);
        Action on, off = null;
        switch (what)
        {
            case "end":
                // Does nothing itself; it only pushes LastFrame out, so Run lasts until that time.
                on = () => { };
                break;
            case "trigger":
                on = () => Wand.trigger = 1;
                off = () => Wand.trigger = 0;
                break;
            case "glasses.off":
            case "glasses.on":
                on = () => TiltFive.Glasses.glassesAvailable = what == "glasses.on";
                break;
            case "wand.off":
            case "wand.on":
                on = () => Wand.wandAvailable = what == "wand.on";
                break;
            case "click":
                on = () =>
                {
                    // The object is looked up when the step runs, not when the command is read, so
                    // it must exist and be active at that frame; otherwise the pointed object is
                    // null.
                    UnityEngine.Input.pointedObject = GameObject.Find(target);
                    UnityEngine.Input.mousePressed = true;
                };
                off = () => UnityEngine.Input.mousePressed = false;
                break;
            case "swipe":
                // Any word but up, down or left means right. The mouse moves 100 units one frame
                // after the press, adding to mousePosition without being undone, and the press
                // itself is a click on Obrazovka.
                Vector3 way = target == "up" ? new Vector3(0, 100, 0) : target == "down" ? new Vector3(0, -100, 0)
                    : target == "left" ? new Vector3(-100, 0, 0) : new Vector3(100, 0, 0);
                plan.Add((at + 1, () => UnityEngine.Input.mousePosition += way));
                target = "Obrazovka";
                goto case "click";
            case "aim":
                // Puts the wand 5 units toward negative z from the target's position, once, with
                // the target looked up by name at that frame.
                on = () => wand.transform.position = GameObject.Find(target).transform.position - Vector3.forward * 5;
                break;
            default:
                if (what.StartsWith("stick."))
                {
                    // Up gives (1, 0), down (-1, 0) and left (0, 1); any other stick word gives
                    // (0, -1). The tilt goes back to zero on release.
                    Vector2 tilt = what == "stick.up" ? new Vector2(1, 0) : what == "stick.down" ? new Vector2(-1, 0)
                        : what == "stick.left" ? new Vector2(0, 1) : new Vector2(0, -1);
                    on = () => Wand.stickTilt = tilt;
                    off = () => Wand.stickTilt = new Vector2(0, 0);
                }
                else if (what.StartsWith("wand."))
                {
                    // The rest of the word must name a WandButton exactly, as in wand.A, or
                    // Enum.Parse throws when the command is read; wand.off and wand.on are caught
                    // by the cases above.
                    Wand.WandButton button = Enum.Parse<Wand.WandButton>(what.Substring(5));
                    on = () => Wand.SetButton(button, true);
                    off = () => Wand.SetButton(button, false);
                }
                else
                {
                    KeyCode key = Enum.Parse<KeyCode>(what);
                    on = () => UnityEngine.Input.SetKey(key, true);
                    off = () => UnityEngine.Input.SetKey(key, false);
                }
                break;
        }
        plan.Add((at, on));
        if (off != null) plan.Add((until, off));
        LastFrame = Math.Max(LastFrame, off != null ? until : at);
    }

    /// <summary>Runs frames until the given frame or until the game quits; a status line once a second.</summary>
    public void Run(int untilFrame)
    {
        while (Frame < untilFrame && !Application.quitRequested)
        {
            // Copied to a list first, so entries can be removed inside the loop. Steps due at or
            // before this frame run before it, so with "1 trigger 0.2" the trigger is 1 for frames
            // 50 to 59, ten frames.
            foreach ((int frame, Action act) step in plan.Where(p => p.frame <= Frame).ToList())
            {
                plan.Remove(step);
                step.act();
            }
            PlayerLoop.RunFrame();
            Frame++;
            if (Frame % FramesPerSecond == 0) status(Status());
        }
    }

    /// <summary>
    /// Reads a non-public instance field of Main by reflection. A missing name gives a null
    /// FieldInfo and so a NullReferenceException, and a field that is not an int fails the unboxing
    /// cast.
    /// </summary>
    public int Get(string field) =>
        (int)typeof(Main).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);

    /// <summary>The objects shown, with what they show: an Anim's frame, a text, a toggle's pressed look, a green rail.</summary>
    public IEnumerable<string> Shown() =>
        ui.Where(g => g.activeInHierarchy).Select(What)
            .Concat(sipka.enabled ? new[] { "Smerova_sipka" } : new string[0])
            .Append("FPSCounter=\"" + fps.text + "\"")
            .Concat(GameObject.FindGameObjectsWithTag("Kolaje")
                .Where(k => k.GetComponent<Renderer>().material.color.Equals(Color.green)).Select(k => k.name + "=green"));

    /// <summary>
    /// The first match wins: an Anim's frame number, then a text, then the pressed look of a Toggle
    /// or anything derived from it, and otherwise just the name.
    /// </summary>
    static string What(GameObject g) =>
        g.GetComponent<Anim>() is Anim a ? g.name + "=" + a.cislo
        : g.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI t ? g.name + "=\"" + t.text + "\""
        : g.GetComponent<Toggle>() is Toggle b && b.image.color.Equals(b.colors.pressedColor) ? g.name + "=pressed"
        : g.name;

    public string Status() => string.Format(CultureInfo.InvariantCulture,
        "[{0:F2}] game {1:F2} stav {2} score {3} lives {4} level {5} train ({6},{7})/{8} enemy ({9},{10})/{11} "
        + "wagons {12} coins {13} speed {14} charges {15}/{16} shown: {17}",
        Frame / (double)FramesPerSecond, Time.time, Main.stav_game, Get("score"), Get("lives"), Get("level"),
        Mathf.RoundToInt(Main.Train_poloha.x), Mathf.RoundToInt(Main.Train_poloha.y), Main.Train_natocenie,
        Mathf.RoundToInt(Main.Enemy_poloha.x), Mathf.RoundToInt(Main.Enemy_poloha.y), Main.Enemy_natocenie,
        Main.pocet_vagonov, Main.ostava_minci, Main.rychlost, Main.nabite, Main.nabite2, string.Join(" ", Shown()));
}
