/*
 * Maps keyboard keys and Tilt Five wand buttons to game actions, polled once per frame in Update.
 * Each press is routed by the shared static Main.stav_game. In state -10 it starts the game and
 * flips the sound, music and help toggles. In the hra and hra2 states it changes speed, and in the
 * pauza state it resumes, restarts or returns to the menu, each through a method on the assigned
 * Main instance.
 */
using UnityEngine;
using TiltFive;
using UnityEngine.UI;
using Input = TiltFive.Input;

public class ButtonCalls : MonoBehaviour
{
    public Main mainscript;
    public GameObject music;
    public GameObject sound;
    public GameObject help;
    /// <summary>
    /// Holds the value this script last gave the help toggle, so key 1 or wand One only switches
    /// help on, and key 2, B or wand Two only switch it off.
    /// </summary>
    private bool jehelp = false;


    // Use this for initialization
    void Start ()
    {
    
    }
	
	// Update is called once per frame
	void Update ()
    {
        //START
        if (UnityEngine.Input.GetKeyDown(KeyCode.A) || Input.GetButtonDown(Input.WandButton.A))
        {
            if (Main.stav_game == -10)
            {
                // The later A checks read Main.stav_game again in this same frame, so any state
                // change ButtonStart makes is already seen by them.
                mainscript.ButtonStart();
            }
        }

        //sound
        if (UnityEngine.Input.GetKeyDown(KeyCode.Y) || Input.GetButtonDown(Input.WandButton.Y))
        {
            if (Main.stav_game == -10)
            {
                // Setting isOn lets the Toggle raise its own value-changed event, the same as a
                // click on it would.
                sound.GetComponent<Toggle>().isOn = !sound.GetComponent<Toggle>().isOn;
            }
        }

        //music
        if (UnityEngine.Input.GetKeyDown(KeyCode.X) || Input.GetButtonDown(Input.WandButton.X))
        {
            if (Main.stav_game == -10)
            {
                music.GetComponent<Toggle>().isOn = !music.GetComponent<Toggle>().isOn;
            }
        }

        //help true
        if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha1) || Input.GetButtonDown(Input.WandButton.One))
        {
            if (Main.stav_game == -10 && jehelp==false)
            {
                help.GetComponent<Toggle>().isOn = true;
                jehelp = true;
            }
        }

        //help false
        if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha2) || UnityEngine.Input.GetKeyDown(KeyCode.B)|| Input.GetButtonDown(Input.WandButton.B) || Input.GetButtonDown(Input.WandButton.Two))
        {
            if (Main.stav_game == -10 && jehelp==true)
            {
                help.GetComponent<Toggle>().isOn = false;
                jehelp = false;
            }
        }


        //SPEED UP
        if (UnityEngine.Input.GetKeyDown(KeyCode.B) || Input.GetButtonDown(Input.WandButton.B))
        {
            // B is also read by the help check above and by the pauza check below; which action
            // runs depends only on the current state.
            if (Main.stav_game == (int)statusGame.hra || Main.stav_game == (int)statusGame.hra2)
            {
                mainscript.ButtonSpeedUp();
            }
        }

        //SPEED DOWN
        if (UnityEngine.Input.GetKeyDown(KeyCode.A) || Input.GetButtonDown(Input.WandButton.A))
        {
            if (Main.stav_game == (int)statusGame.hra || Main.stav_game == (int)statusGame.hra2)
            {
                mainscript.ButtonSpeedDown();
            }
        }

        //PREOKRESLI
        if (UnityEngine.Input.GetKeyDown(KeyCode.A) || Input.GetButtonDown(Input.WandButton.A))
        {
            if (Main.stav_game == (int)statusGame.pauza)
            {
                mainscript.ButtonResume();
            }
        }

        //MENU ZPET
        if (UnityEngine.Input.GetKeyDown(KeyCode.B)|| Input.GetButtonDown(Input.WandButton.B))
        {
            if (Main.stav_game == (int)statusGame.pauza)
            {
                mainscript.ButtonBackToMenu();
            }
        }

        //RESTART
        if (UnityEngine.Input.GetKeyDown(KeyCode.X) || Input.GetButtonDown(Input.WandButton.X))
        {
            if (Main.stav_game == (int)statusGame.pauza)
            {
                mainscript.ButtonRestart();
            }
        }
    }
}
