using TMPro;
using UnityEngine;

/// <summary>
/// When the train's tail comes within 0.5 of this object, it waits two completed player cells and
/// then adds a wagon.
/// </summary>
public class Vagon_script : MonoBehaviour
{
    public GameObject Vagon_prefab;
    GameObject Vagonx;

    GameObject vl;

    int moze = 1;
    int odpocitaj = 0;
    bool test = false;
    float spawnTimeout = 1;

    public TextMeshProUGUI tm_vypis;
    int i = 0;
    // Start is called before the first frame update
    void Start()
    {
        i = 0;
    }


    void FixedUpdate()
    {

        // In FixedUpdate, deltaTime is the fixed step, so a timeout of 1 lasts about 10 s.
        if (spawnTimeout > 0)
        {
            spawnTimeout -= Time.deltaTime * 0.1f;
            return;
        }
        
        vl = null;
        // Wagon n is named "Vagon_n", so the tail is Vagon_{pocet_vagonov}, or the train itself
        // while there are no wagons.
        if (Main.pocet_vagonov == 0) // vagon priamo za vlakom nemá id
        {
            vl = GameObject.Find("VlakOk");
        }
        else //zistíme vagon pred momentálnym vagónom na základe jeho čísla (ID) 
        {
            vl = GameObject.Find("Vagon_" + Main.pocet_vagonov);
        }

      
            // This is an exact float compare, so a slightly turned tail is not taken on approach;
            // a countdown already started runs on whichever way the tail faces.
            if (vl && (vl.transform.localRotation.y == 0 || odpocitaj == 1))
            {

            
                float vzdial = Vector3.Distance(transform.position, vl.transform.position);

                // Caps the speed at 6; SpawnVagon clears this flag.
                if (vzdial < 0.75F && moze == 1)
                {
                    Main.limitSpeedForSpawning = true;
                }

                // moze latches to fire once per approach. It is re-armed only beyond 1, so jitter
                // between 0.5 and 1 cannot trigger again.
                if (vzdial < 0.5F && moze == 1)
                {
                    Debug.Log("VlakOk" + vzdial);
                    moze = 0;
                    Main.pocitadlo = 0;
                    odpocitaj = 1;
                }

                // The player train raises pocitadlo from 0 once per finished cell.
                if (odpocitaj == 1 && Main.pocitadlo == 2)
                {
                    SpawnVagon();
                    odpocitaj = 0;
                }

                if (vzdial > 1 && moze == 0)
                {                
                    moze = 1;
                 
                }
            }
        
    }

    /// <summary>
    /// The count is raised before naming, so the new wagon becomes the tail looked up next. pos1 is
    /// grid cell (10,20).
    /// </summary>
    public void SpawnVagon()
    {
        Main.pocet_vagonov++;
        Vector3 pos1 = new Vector3(-4, 2.6F, -14);
        Vagonx = Instantiate(Vagon_prefab, pos1, Quaternion.identity);
        i = i + 1;

        if (Vagonx != null)
        {
            Vagonx.name = "Vagon_" + Main.pocet_vagonov;
            Vagonx.tag = "Vagon";
            Debug.Log("create Vagon_" + Main.pocet_vagonov + " pos " + Vagonx.transform.position);
            Pohyb_script skript_vag = Vagonx.GetComponent<Pohyb_script>();
            skript_vag.Train_poloha = new Vector2(10, 20);
            Main.limitSpeedForSpawning = false;
            skript_vag.initSpawned();
            spawnTimeout = 1;
        }
    }
}
