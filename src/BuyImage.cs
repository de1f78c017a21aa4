/*
 * Shows a popup that offers to buy one bar. Appear displays the price and scales and fades the
 * window in. BuyBar spends through BuyCostManager; on success it marks the bar bought and closes,
 * otherwise it shakes the window. Disappear reopens bar tapping, fades out, and destroys the
 * window after 0.25 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyImage : MonoBehaviour
{
    public Text needMoneyText;

    private GameObject _go;
    // Set by Disappear: the buttons of a window that is fading out do nothing.
    private bool _isClosing = false;

    // Start is called before the first frame update
    void Start()
    {
        // Starts at zero scale, so nothing shows until Appear's tween grows it.
        this.transform.localScale = new Vector3(0, 0, 0);

    }

    public void Appear(GameObject go)
    {
        // The text is set once here; BuyBar recomputes the actual cost when pressed.
        int needMoney = BuyCostManager.GetBuyBar1Cost();
        needMoneyText.text = "" + needMoney;
        this._go = go;

        this.gameObject.SetActive(true);
        iTween.ScaleTo(this.gameObject, iTween.Hash("scale", new Vector3(1,1,1), "time", 0.4f,"easetype", "easeOutBack"));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.3f, "onupdate","SetAlpah"));
    }

    public void Disappear()
    {
        if(_isClosing) { return; }
        _isClosing = true;
        // Clears the static one-window flag, so any bar can open a window again.
        _go.GetComponent<BarPf>().isWindowFalse();
        iTween.ScaleTo(this.gameObject, iTween.Hash("scale", new Vector3(0.1f, 0.1f, 0.1f), "time", 0.4f));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.25f, "onupdate","SetAlpah"));
        Destroy(this.gameObject,0.25f);
    }

    public void BuyBar()
    {
        if(_isClosing) { return; }
        bool isBuy = BuyCostManager.BuyBar1();
        if(isBuy)
        {
            BarPf barScript = _go.GetComponent<BarPf>();
            barScript.BuyBar();
            this.Disappear();
        }
        else
        {
          iTween.ShakeScale(this.gameObject, iTween.Hash("x", 0.2f, "time", 0.1f));
        }
    }

    /// <summary>
    /// iTween calls this by name on every update with the tweened alpha.
    /// </summary>
    private void SetAlpah(float n){
        Color color = GetComponent<Image>().color;
        color.a = n;
        GetComponent<Image>().color = color;
    }
}
