using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
  public Text levelNumText;
  public GameObject autoSaveImagePf;
  public GameObject UIBack;
  
  private float _time = 0;

  // Start is called before the first frame update
  void Start()
  {
      _time = 0;
  }

  // Update is called once per frame
  void Update()
  {
    levelNumText.text = "" + SaveManager.Level;//レベル読み込み

    // This drives an autosave every 30 seconds. Each save also spawns a notice on UIBack.
    _time += Time.deltaTime;

    //スペースキーが押された時 or 30秒経ったら
    if(Input.GetKeyDown(KeyCode.Space) || _time > 30f)
    {
      _time = 0;
      SaveManager.SaveJson();
      Instantiate(autoSaveImagePf, UIBack.transform);
    }

    //デバック用
    if(Input.GetKeyDown(KeyCode.UpArrow))
    {
      // Pushes the timer past 30s so the save happens on the next frame.
      _time += 30f;
    }

    //デバック用
    if(Input.GetKeyDown(KeyCode.R))
    {
      // Only the stored data is overwritten, and the in-memory state is not changed. The reset
      // takes effect on the next load.
      SaveManager.ResetJson();
    }
  }

}
