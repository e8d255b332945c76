/*
 * Handles pause-menu buttons. Each frame, Update matches the collider to the pause state. A mouse
 * press starts timed coroutines that change shared static fields on Main. Button 4 sets
 * Main.kratke_zrychlenie for three seconds. After 0.2 seconds every press clears the five
 * Main.zakliknuty flags, button 6 toggles Main.jepauza and, on resuming, restores Main.stav_game
 * from Main.zalstav_game, and button 5 raises Main.restart_now.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enables its collider only while Main.stav_game is statusGame.pauza, for buttons 4, 5 and 6;
/// the collider of any other num_button is left as it is.
/// </summary>
public class Odomykac : MonoBehaviour
{
    public int num_button = 0;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (num_button == 6) //pokracuj
        {
            // Checking enabled first means the collider is written only when it has to change.
            if (!GetComponent<Collider>().enabled && Main.stav_game == (int)statusGame.pauza)
                GetComponent<Collider>().enabled = true;

            if (GetComponent<Collider>().enabled && Main.stav_game != (int)statusGame.pauza)
                GetComponent<Collider>().enabled = false;
        }

        if (num_button == 4) //kratke zrychlenie
        {
            if (!GetComponent<Collider>().enabled && Main.stav_game == (int)statusGame.pauza)
                GetComponent<Collider>().enabled = true;

            if (GetComponent<Collider>().enabled && Main.stav_game != (int)statusGame.pauza)
                GetComponent<Collider>().enabled = false;
        }

        if (num_button == 5) //restart
        {
            if (!GetComponent<Collider>().enabled && Main.stav_game == (int)statusGame.pauza)
                GetComponent<Collider>().enabled = true;

            if (GetComponent<Collider>().enabled && Main.stav_game != (int)statusGame.pauza)
                GetComponent<Collider>().enabled = false;
        }
    }

    IEnumerator pauzaZrychlenie()
    {
        yield return new WaitForSeconds(3);
        Main.kratke_zrychlenie = false;
    }

    IEnumerator pauzaKlik()
    {
        yield return new WaitForSeconds(0.2F);
        Main.zakliknuty1 = false;
        Main.zakliknuty2 = false;
        Main.zakliknuty3 = false;
        Main.zakliknuty4 = false;
        Main.zakliknuty5 = false;

        if (num_button == 6)
        {
            Main.jepauza = !Main.jepauza;
            // The saved state is copied back only on resuming; becoming paused here leaves
            // stav_game untouched.
            if (!Main.jepauza)
                Main.stav_game = Main.zalstav_game;
        }
        if (num_button == 5)
        {
            Main.restart_now = true;
        }
    }

    void OnMouseDown()
    {
        if (num_button == 4)
        {
            Main.kratke_zrychlenie = true;
            StartCoroutine(pauzaZrychlenie());
        }
        // pauzaKlik runs for every num_button, so the zakliknuty flags are cleared even for
        // buttons with no case of their own.
        StartCoroutine(pauzaKlik());
    }
}
