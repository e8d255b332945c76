/*
 * Turns mouse presses on this object into swipe directions, sharing state through Main's static
 * fields. OnMouseDown stores the press time and position, OnMouseOver compares the pointer with
 * that anchor while the button is held, and OnMouseUp clears the click and drag flags.
 */
using UnityEngine;

public class Obrazovka : MonoBehaviour
{
    float starttime;
    Vector3 startpos;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnMouseUp()
    {
        Main.isclick = false;
        Main.zalisclick = false;
        Main.drag = false;
    }
    private void OnMouseDown()
    {
        starttime = Time.time;
        Main.startpos = Input.mousePosition;
        startpos = Main.startpos;
        Main.isclick = true;
    }
    private void OnMouseOver()
    {
        if (Main.isclick==true && Main.zalisclick!=true)
        {
            Main.endpos = Input.mousePosition;
            // Start minus current, so a positive deltaX means the pointer moved left and a
            // positive deltaY means it moved down.
            float deltaX = Main.startpos.x - Main.endpos.x;
            float deltaY = Main.startpos.y - Main.endpos.y;

            if (Time.time - starttime > 0.25f)
            {
                Main.drag = true;
            }
            // Only the larger axis counts; with Main.scale.x of 1, a deltaX of 30 and a deltaY of
            // 5 pass the limit of 20 and set ovladanie to 2.
            float sc = 20f*Main.scale.x;
            if (Mathf.Abs(deltaX)>Mathf.Abs(deltaY))
            {                
                if (deltaX > sc)
                {
                    Main.ovladanie = 2;
                    Main.drag = true;
                }
                if (deltaX < -sc)
                {
                    Main.ovladanie = 0;
                    Main.drag = true;
                }
            }
            else
            {
                if (deltaY > sc)
                {
                    Main.ovladanie = 3;
                    Main.drag = true;
                }
                if (deltaY < -sc)
                {
                    Main.ovladanie = 1;
                    Main.drag = true;
                }
            }             
            // Lerp clamps elapsed seconds to 0..1, so the anchor drifts toward the pointer and a
            // slow swipe must keep moving.
            float fracComplete = (Time.time - starttime);
            Main.startpos = Vector3.Lerp(startpos, Main.endpos, fracComplete);
            // Every half second the anchor restarts from its drifted position.
            if (fracComplete > 0.5f)
            {
                starttime = Time.time;
                startpos = Main.startpos;
            }
        }
    }
}
