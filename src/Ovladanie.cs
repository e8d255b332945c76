using UnityEngine;

public class Ovladanie : MonoBehaviour
{
    public int typ_button = 0;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// -1 means no direction is held, and the direction arrow hides itself.
    /// </summary>
    void OnMouseUp()
    {
        Main.ovladanie = -1;
        Main.stlacene = false;
        Debug.Log("mouse up " );

    }
    void OnMouseDown()
    {
        
    

        // typ_button stays the steering input until the mouse is released.
        Main.ovladanie = typ_button;
        Main.stlacene = true;

        Debug.Log("mouse down ");


        
    }
}
