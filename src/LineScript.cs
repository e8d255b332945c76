/*
 * Casts a 25-unit ray along this object's forward axis against layermask and draws it with the
 * LineRenderer. A Tilt Five trigger pull becomes one pointer click on a Button or Toggle the ray
 * hits, and the hitbol latch limits each pull to a single click.
 */
using UnityEngine;
using UnityEngine.UI;
using TiltFive;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Input = TiltFive.Input;

public class LineScript : MonoBehaviour
{
    public GraphicRaycaster canvasRaycaster;
    public List<RaycastResult> list;
    public Vector2 screenPoint;
    private PointerEventData ed;
    private bool lasthit = false;
    private GameObject lasthit_obj;
    private AudioSource tick;
    public float size = 1f;
    public LineRenderer lr;
    public LayerMask layermask;
    private int zalid = 0;
    public bool lefthand = false;
    public Camera cam;
    private RaycastHit hit;
    private float dostrel = 25f;
    private float triger;
    private bool hitbol;

    // Use this for initialization
    void Start()
    {
        Component[] components = GetComponents(typeof(AudioSource));
        // Takes the first AudioSource on this object, so the object needs at least one.
        tick = (AudioSource)components[0];
    }

    // Update is called once per frame
    void Update()
    {
        dostrel = 25f;
        Vector3 spot = transform.position + transform.forward * dostrel;
        triger = Input.GetTrigger();
        if (Physics.Raycast(transform.position, transform.forward, out hit, dostrel, layermask))
        {
            // Clicks fire only above 0.5 and the latch clears only at 0.4 or below, so a trigger
            // resting at 0.45 after a click sends no second click.
            if ((triger > 0.5f) && (hitbol == false))
            {
                Debug.Log(hit.collider.gameObject.name + "  " + triger);
                hitbol = true;
                ed = new PointerEventData(EventSystem.current);
                if (hit.collider.gameObject.GetComponent<Button>() != null)
                {
                    hit.collider.gameObject.GetComponent<Button>().OnPointerClick(ed);
                }
                if (hit.collider.gameObject.GetComponent<Toggle>() != null)
                {
                    hit.collider.gameObject.GetComponent<Toggle>().OnPointerClick(ed);
                }
            }
            spot = hit.point;
        }

        // This check sits outside the raycast, so releasing the trigger clears the latch even when
        // the ray hits nothing.
        if ((triger <= 0.4f) && (hitbol == true))
        {
            hitbol = false;
        }

        //show the beam
        lr.SetPosition(0, transform.position);
        // The beam ends at the hit point, or 25 units ahead when nothing is hit.
        lr.SetPosition(1, spot);
    }
}
