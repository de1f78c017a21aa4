/*
 * Runs a timed ad boost. A finished rewarded video sets the shared multiplier AdEffect to 2 for 60
 * seconds and hides the ad button. Update counts that time down each frame, then resets the
 * multiplier to 1 and shows the button again. ShowAd is the click entry point, and Result handles
 * the ad callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour
{
  /// <summary>
  /// Read through AdEffect by other classes. 1 means no boost: BarPf divides its tick interval by
  /// this value and BarBackManager multiplies its level reward by it.
  /// </summary>
  static int adEffect = 1;
  int setAdEffect = 2;
  
  int errorCount = 0;
  public GameObject adButton;
  public Text adRemainTime;
  /// <summary>
  /// Seconds of boost left. Starting at 0, it drops below zero on the first frame, so the button
  /// shows from the start.
  /// </summary>
  [SerializeField] float _time = 0;
  float _effectTime = 60; //効果時間
  

  public static int AdEffect
  {
    get { return adEffect;}
    set{}
  }

    // Start is called before the first frame update
    void Start()
    {
       Advertisement.Initialize("YOUR_GAME_ID",false);
    }

    // Update is called once per frame
    void Update()
    {
      _time -= Time.deltaTime;

      // After expiry _time keeps falling, so this branch re-applies the same reset values on every
      // frame.
      if(_time < 0)
      {
        adEffect = 1;//広告効果を初期化
        adButton.SetActive(true);
        adRemainTime.text = string.Empty;
      }
      else
      {
        AdRemainText();
      }
    }

    private void AdRemainText()
    {
      // Example: _time 75.3 gives seconds 14.8 and minutes (75.3 - 14.8) / 60 = 1.008, shown as
      // "1:15" because f0 rounds.
      float seconds = _time % 60f - 0.5f;    // 60で割った余り（秒数）
      float minutes = (_time - seconds) / 60f;  // 全体の秒数から余りを引いて60で割る（分）

      // 秒数の10の位が0のとき
      string adZero;
      // Below 9.5, rounding gives one digit, so a zero is prefixed: 65.2 shows "1:05". A value
      // pushed negative by the 0.5 shift is shown as 0.
      if(seconds < 9.5f)
      {
        adZero = "0";
        if(seconds < 0)
        {
          seconds = 0;
        }
      } else
      {
        adZero = string.Empty;
      }


      adRemainTime.text = minutes.ToString("f0") + ":" + adZero + seconds.ToString("f0");
    }

    /// <summary>
    /// Only a fully watched video grants the boost; failures are counted for ShowAd.
    /// </summary>
    private void Result(ShowResult result)
    {
        switch(result)
        {
            case ShowResult.Finished:
                Debug.Log("広告表示成功");
                AdEffectStart();
                break;
            case ShowResult.Skipped:
                Debug.Log("スキップされました");
                break;
            case ShowResult.Failed:
                Debug.LogError("失敗しました。");
                errorCount++;
                break;
        }
    }

    private void AdEffectStart()
    {
      print("start");
      _time = _effectTime;
      adEffect = setAdEffect;
      adButton.SetActive(false);
      errorCount = 0;
    }

    public void ShowAd()
    {
      //クリックされた時の対応
      if(Advertisement.isInitialized)
      {
        iTween.ShakeScale(adButton, iTween.Hash("y", 0.2f, "time", 0.1f));
      }
      //広告が表示されない時
      if(!Advertisement.IsReady())
      {
        iTween.ShakeScale(adButton, iTween.Hash("x", 0.2f, "time", 0.1f));
        return;
      }

        // 広告の呼び出し
      if (Advertisement.IsReady("rewardedVideo") && errorCount < 4)
      {
        var showOptions = new ShowOptions
        {
          resultCallback = Result
        };
        Advertisement.Show("rewardedVideo",showOptions);
      }
      //広告を失敗したカウントを忘れる
      else if (errorCount > 3)
      {
        // Once four failures have piled up, a click clears the count instead of showing an ad.
        errorCount = 0;
      }
    }
}
