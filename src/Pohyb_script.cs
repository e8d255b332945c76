/*
 * Moves a train or wagon one grid cell at a time over the track codes in Main.kolaje. Each
 * FixedUpdate places the transform and, when no step is pending, asks train_test_pohybu about the
 * cell ahead, which also fills Odkial, Kam and any turn data. train_move then interpolates across
 * the cell and clears testnute when the step ends. Start begins a blink of the Train and Vagon
 * renderers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pohyb_script : MonoBehaviour
{
    Vector2 Odkial;
    Vector2 Kam;
    Vector2 Cozmenit;
    Vector2 zalCozmenit;
    float FTIME;
    //poloha 
    public Vector2 Train_poloha;
    /// <summary>
    /// True once the cell ahead has been tested; cleared only when a step completes.
    /// </summary>
    bool testnute;
    int vysledok;

    /// <summary>
    /// Heading: 0 steps +x, 1 steps -y, 2 steps -x, 3 steps +y in grid coordinates.
    /// </summary>
    int Train_natocenie;
    int Train_natoc;

    Quaternion pohlad1;
    float novypohlad1;
    /// <summary>
    /// 1 publishes to Main.Train_*, 2 to Main.Enemy_*; type 2 also ignores the short speed-up.
    /// </summary>
    public int Typ_Vlaku = 0;
    int blik = 0;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(pauzaZhasni());
    }
    IEnumerator pauzaZasviet()
    {

        foreach (Renderer renderer in GetComponentsInChildren(typeof(Renderer)))
        {
            if (renderer.name == "Train")
            {
                renderer.enabled = true;
            }
            if (renderer.name == "Vagon")
            {
                renderer.enabled = true;
            }
        }


        yield return new WaitForSeconds(0.2F);
        blik++;
        // Zhasni and Zasviet start each other, so blik < 5 ends the chain after five hidden and
        // five shown phases, about two seconds, with the renderers left visible.
        if (blik < 5)
            StartCoroutine(pauzaZhasni());
    }

    IEnumerator pauzaZhasni()
    {
        foreach (Renderer renderer in GetComponentsInChildren(typeof(Renderer)))
        {
            if (renderer.name == "Train")
            {
                renderer.enabled = false;
            }
            if (renderer.name == "Vagon")
            {
                renderer.enabled = false;
            }
        }
        yield return new WaitForSeconds(0.2F);
        StartCoroutine(pauzaZasviet());

    }

    void FixedUpdate()
    {

        if (Typ_Vlaku == 1)
        {
            Main.Train_poloha = Train_poloha;
            Main.Train_natocenie = Train_natocenie;
        }
        if (Typ_Vlaku == 2)
        {
            Main.Enemy_poloha = Train_poloha;
            Main.Enemy_natocenie = Train_natocenie;
        }


        // Grid to world: x maps to -14 + x and y to 6 - y, so cell (10, 20) lands at (-4, 2.6,
        // -14).
        transform.position = new Vector3(-14+Train_poloha.x, 2.6F, 6F -Train_poloha.y);

        if (!testnute)
        {
            // Train_poloha comes from a float lerp, so it is rounded to array indices.
            vysledok = train_test_pohybu(Mathf.RoundToInt(Train_poloha.x), Mathf.RoundToInt(Train_poloha.y));
        }
        if (testnute && vysledok == 1)
        {
            
            train_move();

        }
    }


    public int train_test_pohybu(int x, int y)
    {
        int retvysledok = 0;

        // Row index is y and column x, so heading 0 reads the cell to the right; 11, 111 and 211
        // pass straight through.
        if (Train_natocenie == 0)
        {
            if (Main.kolaje[y, x + 1] == 11)
                retvysledok = 1;
            if (Main.kolaje[y, x + 1] == 111)
                retvysledok = 1;
            if (Main.kolaje[y, x + 1] == 211)
                retvysledok = 1;

            Odkial = Train_poloha;
            Kam = Train_poloha;
            Kam.x++;

            // A curve code sets the turn, and the same code can turn differently by entry heading:
            // 70 gives heading 3 from heading 0 but heading 2 from heading 1.
            if (Main.kolaje[y, x + 1] == 170 || Main.kolaje[y, x + 1] == 70 || Main.kolaje[y, x + 1] == 470)
            {
                retvysledok = 1;
                pohlad1 = transform.rotation;
                novypohlad1 = 90;
                Train_natoc = 3;
            }
            if (Main.kolaje[y, x + 1] == 90 || Main.kolaje[y, x + 1] == 290 || Main.kolaje[y, x + 1] == 490)
            {
                retvysledok = 1;
                pohlad1 = transform.rotation;
                novypohlad1 = -90;
                Train_natoc = 1;
            }
        }

        
        if (Train_natocenie == 1)
        {
            if (Main.kolaje[y-1, x] == 12)
                retvysledok = 1;
            if (Main.kolaje[y-1, x] == 312)
                retvysledok = 1;
            if (Main.kolaje[y-1, x] == 412)
                retvysledok = 1;
            Odkial = Train_poloha;
            Kam = Train_poloha;
            Kam.y--;

            if (Main.kolaje[y-1, x] == 160 || Main.kolaje[y-1, x] == 60 || Main.kolaje[y-1, x] == 360)
            {
                retvysledok = 1;
                pohlad1 = transform.rotation;
                novypohlad1 = 90;
                Train_natoc = 0;
            }
            if (Main.kolaje[y-1, x] == 70 || Main.kolaje[y-1, x] == 470 || Main.kolaje[y-1, x] == 170)
            {
                retvysledok = 1;
                pohlad1 = transform.rotation;
                novypohlad1 = -90;
                Train_natoc = 2;
            }
        }


        if (Train_natocenie == 2)
        {
            if (Main.kolaje[y, x - 1] == 11)
                retvysledok = 1;
            if (Main.kolaje[y, x - 1] == 111)
                retvysledok = 1;
            if (Main.kolaje[y, x - 1] == 211)
                retvysledok = 1;

            Odkial = Train_poloha;
            Kam = Train_poloha;
            Kam.x--;

            if (Main.kolaje[y, x - 1] == 80 || Main.kolaje[y, x - 1] == 280 || Main.kolaje[y, x - 1] == 380)
            {
                retvysledok = 1;
                pohlad1 = transform.rotation;
                novypohlad1 = 90;
                Train_natoc = 1;
            }
            if (Main.kolaje[y, x - 1] == 60 || Main.kolaje[y, x - 1] == 160 || Main.kolaje[y, x - 1] == 360)
            {
                retvysledok = 1;
                pohlad1 = transform.rotation;
                novypohlad1 = -90;
                Train_natoc = 3;
            }
        }
        if (Train_natocenie == 3)
        {
            if (Main.kolaje[y+1, x] == 12)
                retvysledok = 1;

            if (Main.kolaje[y + 1, x] == 312)
                retvysledok = 1;
            if (Main.kolaje[y + 1, x] == 412)
                retvysledok = 1;

            Odkial = Train_poloha;
            Kam = Train_poloha;
            Kam.y++;

            if (Main.kolaje[y+1, x] == 290 || Main.kolaje[y+1, x] == 90 || Main.kolaje[y+1, x] == 490)
            {                
                retvysledok = 1;
                pohlad1 = transform.rotation;
                novypohlad1 = 90;
                Train_natoc = 2;
            }
            if (Main.kolaje[y+1, x] == 280 || Main.kolaje[y+1, x] == 80 || Main.kolaje[y+1, x] == 380)
            {
                retvysledok = 1;
                pohlad1 = transform.rotation;
                novypohlad1 = -90;
                Train_natoc = 0;
            }
        }


        // Set even when the result is 0, so FixedUpdate does not call this again until a step
        // completes.
        testnute = true;



        return retvysledok;

    }


    public void train_move()
    {
        float cts = 0.7F;
        int rych = 0;

        // Speed level: +2 during Main.kratke_zrychlenie (except type 2), plus Main.rychlost,
        // capped at 8, or at 6 while a wagon spawns.
        if (Main.kratke_zrychlenie && Typ_Vlaku != 2)
            rych += 2;

        rych += Main.rychlost;
        if (rych > 8)
            rych = 8;

        if (Main.limitSpeedForSpawning && rych > 6)
            rych = 6;


        // FTIME grows by 0.01 / cts per call: level 0 needs about 70 calls per cell, level 8 adds
        // 0.25 and needs 4; levels outside 0..8 keep 0.7.
        if (rych == 0)
            cts = 0.7F;        
        if (rych == 1)
            cts = 0.6F;
        if (rych == 2)
            cts = 0.5F;
        if (rych == 3)
            cts = 0.4F;
        if (rych == 4)
            cts = 0.3F;
        if (rych == 5)
            cts = 0.2F;
        if (rych == 6)
            cts = 0.1F;
        if (rych == 7)
            cts = 0.06F;
        if (rych == 8)
            cts = 0.04F;



        if (!Main.jepauza)
        {
            // Progress stops while Main.jepauza is set, and in any stav_game above 3 other than
            // statusGame.pauza.
            if (Main.stav_game <= 3 || Main.stav_game == (int)statusGame.pauza)
                FTIME += 0.01F / cts;
        }

        float fowtime = FTIME;
        if (fowtime > 1)
            fowtime = 1;


        Train_poloha = Vector2.Lerp(Odkial, Kam, fowtime);
        

        // Rotation is rebuilt from pohlad1 each call, so yaw equals novypohlad1 times progress,
        // e.g. 45 degrees halfway through a 90 degree turn.
        if (Train_natoc != Train_natocenie)
        {
            float uhol = Mathf.Lerp(0, novypohlad1, fowtime);
            transform.rotation = pohlad1;
            transform.Rotate(0, uhol, 0);
            // The heading changes only when the step ends, so the next test looks ahead along the
            // new direction.
            if (Train_natoc == 1 && fowtime >= 1)
                Train_natocenie = 1;
            if (Train_natoc == 2 && fowtime >= 1)
                Train_natocenie = 2;
            if (Train_natoc == 3 && fowtime >= 1)
                Train_natocenie = 3;
            if (Train_natoc == 0 && fowtime >= 1)
                Train_natocenie = 0;
        }

        if (fowtime >= 1)
        {
            testnute = false;
            if(Typ_Vlaku == 1)
            {

                // Only the type 1 train advances Main.pocitadlo; Vagon_script spawns a wagon when
                // it reaches 2 after the tail comes close.
                Main.pocitadlo++;            
            }
            FTIME = 0;
        }
        
    }

    public void initSpawned()
    {
        // Runs one FixedUpdate at once, so a just-spawned object is placed and tests its first
        // cell immediately.
        FixedUpdate();
    }
}
