/*
 * Owns the point balance and a 4 × 25 grid of bars. Earned points go first into a pool, filled by
 * bars and by a level reward every 16 fixed steps. AddPointSmooth moves that pool into the
 * displayed balance a little at a time. Start loads the saved balance, then builds the bars from
 * SaveManager's purchase flags. When the purchase count reaches a nonzero multiple of 100, LevelUp
 * sends the old bars away, rebuilds them all unbought, and raises the level two seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class BarBackManager : MonoBehaviour
{
  public Text moneyText;
  public GameObject barPf;
  
  private float _time = 0;
  /// <summary>
  /// Indexed by barNum = j + i * 25, so slots 0 to 99 are filled; each CreateBar call overwrites
  /// every slot.
  /// </summary>
  private BarPf[] _barManager = new BarPf[100];
  private SaveJson _saveJson;

  private const int POINT_INIT = 0;

  /// <summary>
  /// Static, so BuyCostManager and SaveManager read and spend this same balance.
  /// </summary>
  private static int _point = POINT_INIT;
  private static int _pointPool = 0;
  private static int maxPoint = 100000000; //消去されるデータを減らすため
  /// <summary>
  /// Makes LevelUp fire once per multiple of 100, not on every frame the count stays there.
  /// </summary>
  private bool _isLevelUpDone = false;
  public static bool isFirstTime = true;

  public static int Point{get => _point;}

  // Start is called before the first frame update
  void Start()
  {
    LoadJson();
    CreateBar();
  }

  // Update is called once per frame
  void Update()
  {
    LevelUp();

    if (Input.GetKey(KeyCode.UpArrow))
    {
      BuyCostManager.buyCount++;
      print(BuyCostManager.buyCount);
    }
  }

  private void FixedUpdate() {
    // This counts fixed steps, and the reward lands when the count passes 15, on every 16th step.
    // At level 1 the reward is 0; at level 3 with the boost it is 25 * 2 * 2 = 100.
    _time++;
    if(_time > 15f)
    {
      //id取得報酬
      _pointPool += 25 * (SaveManager.Level - 1) * AdManager.AdEffect;
      _time = 0;
    }
    moneyText.text = "" + _point; 

    if(_pointPool > 0)
    {
      AddPointSmooth();
    }
  }

  //四角形の床を作成する
  private void CreateBar()
  {
    //4ステージ存在する
    for(int i = 0; i < 4; i++) 
    {
      //1ステージ内には，25個の四角形が存在する
      for(int j = 0; j < 25; j++) 
      {
        //barManager配列のどのインデックスか
        int barNum = j + i * 25;
        //x座標
        float x = -255 + i * 170;
        //y座標
        float y = -510 + j * 40;

        // Example: i = 1, j = 2 gives barNum 27 at (-85, -430).
        Vector3 position = new Vector3(x, y, 0);
        // On a new save or during a level-up, each flag is cleared before being read, so every bar
        // starts unbought.
        if(isFirstTime)
        {
          //4ステージのIsBuyBar情報を初期化する
          SaveManager.InitBar(barNum);
        }
        bool isBuyBar = SaveManager.GetIsBuyBar(barNum);
        InstantiateBar(position, isBuyBar, barNum);
      }
    }
  }

  private void InstantiateBar(Vector3 vec, bool isBuyBar, int barNum)
  {
    GameObject instantiateBar = Instantiate(barPf, transform);
    instantiateBar.transform.localPosition = vec;
    BarPf _barPf = instantiateBar.GetComponent<BarPf>();
    _barPf.CreateBar(isBuyBar, barNum);
    //Barを格納する
    _barManager[barNum] = _barPf;
    
  }

  //得たポイントを足し合わせる
  public static void AddPoint(int v)
  {
    //poolに格納する
    _pointPool += v;
  }

  private static void AddPointSmooth()
  {
    //一度に加算するポイント量
    if(_pointPool > 10)
    {
      // Moves a tenth of the pool, rounded down: a pool of 57 adds 5 and leaves 52. At 10 or less
      // it moves 1 per step, so the pool empties exactly.
      int addPoint = (_pointPool - (_pointPool % 10)) / 10;
      //pointに加算する
      _point += addPoint;
      _pointPool -= addPoint;
    }
    else if(_pointPool > 0)
    {
      _pointPool--;
      _point++;
    }

    if(_point >= maxPoint)
    {
      _point = maxPoint - 1;
    }


  }

  /// <summary>
  /// Subtracts first, then restores the balance and returns false if it went negative, so a failed
  /// spend leaves the balance unchanged.
  /// </summary>
  public static bool isUsePoint(int v)
  {
    _point -= v;
    if(_point < 0)
    {
      _point = _point + v;
      return false;
    }
    else
    {
      return true;
    }
  }

  private void LoadJson()
  {
    _saveJson = SaveManager.LoadJson();
    // On a new save isFirstTime stays true, so CreateBar clears every purchase flag.
    if(_saveJson.isFirstTime)
    {
      _point = POINT_INIT;
    }
    else
    {
      _point = _saveJson.point;
      isFirstTime = false;
    }
  }

  private void LevelUp()
  {
    //課金回数が100の倍数（0回を除く）だったらレベルアップ
    if(BuyCostManager.buyCount % 100 == 0 && BuyCostManager.buyCount != 0)
    {
      if(_isLevelUpDone) { return; }
      //アニメーションさせたいからInvoke
      Invoke( "LevelUpChangeText", 2.0f );
      //全てのバーを上昇
      for(int i = 0; i < _barManager.Length; i++)
      {
        // Each old bar animates away and destroys itself after 1.7 s; CreateBar then fills every
        // array slot with new bars.
        _barManager[i].LevelUp();
      }
      isFirstTime = true;
      //再度生成させる
      CreateBar();
      isFirstTime = false;
      _isLevelUpDone = true;
    }
    else
    {
      _isLevelUpDone = false;
    }
  }

  private void LevelUpChangeText()
  {
    // Runs two seconds after the rebuild through Invoke; from then on the FixedUpdate reward uses
    // the new level.
    SaveManager.Level++;
  }

}
