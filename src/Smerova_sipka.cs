using UnityEngine;

public class Smerova_sipka : MonoBehaviour
{
    GameObject vl;
    Quaternion startrot;
    // Start is called before the first frame update
    void Start()
    {
        
        // The train is looked up by the name "VlakOk". Update looks it up again every frame while a
        // direction is held.
        vl = GameObject.Find("VlakOk");


        startrot = transform.rotation;



    }

    // Update is called once per frame
    void Update()
    {
        
        // If "VlakOk" is missing, the renderer keeps its last state.
        if (Main.ovladanie != -1)
        {
            vl = GameObject.Find("VlakOk");
            if (vl)
            {
                Vector3 poloha = vl.transform.position;
                poloha.y += 1.25F;
                transform.position = poloha;

                // Resetting to the starting rotation first keeps the turns from stacking.
                // Direction 1 keeps the base rotation.
                transform.rotation = startrot;
                if (Main.ovladanie == 2)
                    transform.Rotate(0, 0, 90);
                if (Main.ovladanie == 3)
                    transform.Rotate(0, 0, 180);
                if (Main.ovladanie == 0)
                    transform.Rotate(0, 0, 270);

                


                GetComponent<Renderer>().enabled = true;

            }
        }
        else
            GetComponent<Renderer>().enabled = false;
    }
}
