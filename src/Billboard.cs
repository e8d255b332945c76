using UnityEngine;

/// <summary>
/// A coin. Once Main.DestroyGoldik sets znic, the coin goes a moment after stimer and is counted
/// off Main.ostava_minci.
/// </summary>
public class Billboard : MonoBehaviour
{
    public bool znic = false;
    public float stimer = 0;
    float cas_zaniku = 0.1f;

    // Update is called once per frame
    void Update()
    {
        if (znic && Time.time - stimer >= cas_zaniku)
        {
            znic = false;
            Main.ostava_minci--;
            Destroy(gameObject);
        }
    }
}
