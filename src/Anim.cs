using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows sprite number cislo of its own list on the Image of this object.
/// </summary>
public class Anim : MonoBehaviour
{
    public int cislo = 0;
    public Sprite[] obrazky;

    // Update is called once per frame
    void Update()
    {
        GetComponent<Image>().sprite = obrazky[cislo];
    }
}
