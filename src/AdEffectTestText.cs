using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the current ad multiplier on screen every frame.
/// </summary>
public class AdEffectTestText : MonoBehaviour
{
    Text adText;
    // Start is called before the first frame update
    void Start()
    {
        adText = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        adText.text = "adEffect = " + AdManager.AdEffect;
    }
}
