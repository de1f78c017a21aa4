/*
 * Keeps game state in one static SaveJson, stored as JSON under a single PlayerPrefs key. LoadJson
 * reads and parses that string and copies the purchase count into BuyCostManager. SaveJson copies
 * the count and balance back before writing. Start must create saveJson before LoadJson or any bar
 * accessor runs.
 */
using UnityEngine;

[System.Serializable]
public class SaveJson
{
  public int point;                      //現在のポイント
  /// <summary>
  /// Set by LoadJson: true when no stored save was parsed.
  /// </summary>
  public bool isFirstTime = false;
  public int buyCount;                    //課金回数
  /// <summary>
  /// One purchase flag per bar, indexed by barNum 0 to 99.
  /// </summary>
  public bool[] isBuyArr = new bool[100]; //購入履歴
  public int level = 1;                  //現在のレベル
}

public class SaveManager : MonoBehaviour
{
  private static string _saveKey = "userID";

  public static SaveJson saveJson;
  
  // Start is called before the first frame update
  void Start()
  {
    saveJson = new SaveJson();
  }
  //逆シリアライズ
  public static SaveJson LoadJson()
  {
    string dataStr = PlayerPrefs.GetString(_saveKey);
    SaveJson myObject = JsonUtility.FromJson<SaveJson>(dataStr);

    //初めて起動する場合
    if(myObject == null)
    {
      // With no save, the fresh object from Start is kept and only this flag is marked.
      saveJson.isFirstTime = true;
      print("初めての起動です");
    }
    else
    {
      saveJson = myObject;
      saveJson.isFirstTime = false;
      print("セーブデータがありました");
    }

    BuyCostManager.buyCount = saveJson.buyCount;
    return saveJson;
  } 

  //シリアライズ
  public static void SaveJson()
  {
    //セーブデータの更新
    saveJson.buyCount = BuyCostManager.buyCount;
    saveJson.point = BarBackManager.Point;

    //object型からjson型へシリアライズ化する
    string json = JsonUtility.ToJson(saveJson);
    PlayerPrefs.SetString(_saveKey, json);
    print("セーブしました");
  }

  //Jsonをリセットする
  public static void ResetJson()
  {
    SaveJson initData = new SaveJson();
    string json = JsonUtility.ToJson(initData);
    // Only the stored string is replaced; the in-memory saveJson is left as it is.
    PlayerPrefs.SetString(_saveKey, json);
    print("Jsonをリセットしました");
  }

  //バーを購入したかどうか
  public static void BuyBar(int barNum)
  {
    saveJson.isBuyArr[barNum] = true;
  }

  //バーを初期化
  public static void InitBar(int barNum)
  {
    saveJson.isBuyArr[barNum] = false;
  }

  //Barのボタンを押したかどうか
  public static bool GetIsBuyBar(int barNum)
  {
    return saveJson.isBuyArr[barNum];
  }

  public static int Level
  {
    get { return saveJson.level; }
    set { saveJson.level = value; }
  }

}
