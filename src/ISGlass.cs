/*
 * Pauses the game while the Tilt Five glasses or the wand are unavailable, showing the glas or
 * wand object while its device is missing and hiding it again once the device returns.
 */
using UnityEngine;
using TiltFive;
using Input = TiltFive.Input;

public class ISGlass : MonoBehaviour 
{
    private bool pauseGlas = false;
    private bool pauseWand = false;
    public GameObject glas;
    public GameObject wand;
    public static bool istriger3 = false;
    public static bool istriger2 = false;




    // Use this for initialization
    void Start () 
	{
		
	}	
	
	// Update is called once per frame
	void Update () 
    {
        if (!Glasses.glassesAvailable)
        {
            if(glas.activeSelf == false)
            {
                glas.SetActive(true);
            }
            pauseGlas = true;
        } else
        {
            if (glas.activeSelf == true)
            {
                glas.SetActive(false);
            }
            pauseGlas = false;
        }

        if (!Input.GetWandAvailability())
        {
            if (wand.activeSelf == false)
            {
                wand.SetActive(true);
            }
            pauseWand = true;
        } else
        {
            if (wand.activeSelf == true)
            {
                wand.SetActive(false);
            }
            pauseWand = false;
        }

        if (pauseGlas == true || pauseWand == true)
        {
            // Both flags are recomputed every frame, so timeScale returns to 1 as soon as both
            // devices are back, and any value set elsewhere is overwritten on the next Update.
            Time.timeScale = 0;
        } else
        {
            Time.timeScale = 1;
        }
    }
}
