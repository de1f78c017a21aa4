/*
 * Drives one bar in the grid. Once bought, the bar fills one of its ten point images per tick,
 * every 0.2 s divided by AdEffect. On the tenth tick it empties, adds 2 points to BarBackManager's
 * pool and spawns a jewel at its position. Tapping an unbought bar opens a BuyImage window, and a
 * static flag allows one window at a time. A successful purchase calls BuyBar, which makes the bar
 * opaque and records it in SaveManager.
 */
using UnityEngine;
using UnityEngine.UI;

//バーのプレハブの挙動
public class BarPf : MonoBehaviour
{
    public GameObject _buyImage;
    public GameObject _jwerly;

    /// <summary>
    /// Set by any tap on any bar; StartTapNav watches it to remove itself.
    /// </summary>
    public static bool isFirstTap = false;
    private GameObject _background;
    private int _barNum;
    private int _barCount = 0;
    private bool _isBuyBar = false;
    private float _time = 0;
    /// <summary>
    /// Shared by all bars, so only one buy window is open across the grid. BuyImage.Disappear
    /// clears it through isWindowFalse.
    /// </summary>
    private static bool _isWindow = false;
    private float _timeAddPoint = 0.2f;
    private int _getPoint = 2;
    private Color _color = Color.white;
    /// <summary>
    /// Filled from the bar's children in order; UpdateBar and BarActive use indices 0 to 9.
    /// </summary>
    private GameObject[] pointImage = new GameObject[10];

    // Start is called before the first frame update
    void Start()
    {
        _background = GameObject.Find("Background");
        this.gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        _time += Time.deltaTime;
        //一回にポイントゲットする間隔
        float timeAddPoint = _timeAddPoint / AdManager.AdEffect;

      if(_time > timeAddPoint)
      {
          AddPoint();
          // Resetting to 0 drops any time beyond the interval instead of carrying it over.
          _time = 0;
      }

    }

    private void AddPoint()
    {
      // Unbought bars still accumulate time, but their ticks are discarded here.
      if(!_isBuyBar) { return; }

      _barCount++;
      //10個たまったらポイント加算を入力
      if(_barCount >= 10)
      {
          _barCount = 0;

          BarBackManager.AddPoint(_getPoint);

          MakeJwelry();//宝箱生成

      }
      // Shows _barCount images. After the tenth tick the count is 0, so all images are hidden.
      UpdateBar();
    }

    private void MakeJwelry()
    {
        GameObject go = Instantiate(_jwerly, _background.transform);
        go.transform.localPosition = this.transform.localPosition;
    }

    //バーをロードする
    public void CreateBar(bool isBuyBar, int barNum)
    {
        _barNum = barNum;
        //バーの色を薄くする
        _color.a = 0.1f;

        //バーを購入したかどうか
        this._isBuyBar = isBuyBar;

        // Must come before BarActive and UpdateBar, since both index pointImage.
        SetGameObjectArray();
        //バーを購入していたら
        if(isBuyBar)
        {
            BarActive();
        }
        //バーを購入していなかったら
        else
        {
            // Unbought bars are drawn at 10% alpha, and their point images stay hidden because the
            // count is 0.
            GetComponent<Image>().color = _color;
        }

        UpdateBar();
    }

    //バーを更新する
    public void UpdateBar()
    {
        if(_barCount > 0 && !gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        //バーの中を更新
        for(int i = 0; i < 10; i++)
        {
            if(i < _barCount)
            {
                pointImage[i].SetActive(true);
            }
            else
            {
                pointImage[i].SetActive(false);
            }
        }
    }

    //バー内のポイント画像を取得する
    private void SetGameObjectArray()
    {

      int i = 0;
      foreach(Transform child in this.gameObject.transform)
      {
        pointImage[i] = child.gameObject;
        i++;
      }
    }

    //バーをタップした時
    public void TapBar()
    {
        // Set before the window check, so every tap counts, even one ignored by an open window.
        isFirstTap = true;

        //子供が表示されていたら何もしない
        if(_isWindow) { return; }
        
        //バーを買われていない時
        if(!_isBuyBar)
        {
            //子供を生成
            GameObject go = Instantiate(_buyImage, _background.transform);
            // Centres the window horizontally at the bar's height.
            go.transform.localPosition = new Vector3(0,this.transform.localPosition.y,0);

            BuyImage buyImage = go.GetComponent<BuyImage>();
            // Hands this bar to the window so it can later call BuyBar and isWindowFalse.
            buyImage.Appear(this.gameObject);
            _isWindow = true;
        }
    }

    public void BuyBar()
    {
        _isBuyBar = true;
        BarActive();
        // Only the in-memory save changes; PlayerPrefs gets it at the next SaveManager.SaveJson.
        SaveManager.BuyBar(_barNum);
    }

    private void BarActive()
    {
        _color.a = 1f;
        GetComponent<Image>().color = _color;
        for (int i = 0; i < 10; i++)
        {
          pointImage[i].GetComponent<Image>().color = _color;
        }
    }

    public void isWindowFalse()
    {
        _isWindow = false;
    }

    public void LevelUp()
    {
        // Duration is random between 1 and 2 s, but the object is destroyed at 1.7 s. Bars
        // therefore vanish at different points of their shrink.
        float tiemSpeed = Random.Range(1f, 2f);
        iTween.MoveTo(this.gameObject, iTween.Hash("x", 46.6f, "y", -586f, "time", tiemSpeed, "isLocal", true));
        iTween.ScaleTo(this.gameObject, iTween.Hash("x", 0f, "y", 0f, "time", tiemSpeed));
        Destroy(this.gameObject, 1.7f);
    }

}
