/*
 * Floats its object up one unit while fading its Image alpha from 1 to 0 over two seconds, then
 * destroys it. SetAlpah is the iTween update callback.
 */
using UnityEngine;

public class UpDestroy : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        iTween.MoveBy(this.gameObject, iTween.Hash("y", 1f, "time", 2f, "isLocal", true));

        Destroy(this.gameObject,2);

        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 2f, "onupdate","SetAlpah"));
    }

    void SetAlpah(float n){
        Color color = GetComponent<UnityEngine.UI.Image>().color;
        color.a = n;
        GetComponent<UnityEngine.UI.Image>().color = color;
    }
}
