using UnityEngine;

public class StartTapNav : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Bobs the hint up and down until one of the conditions below removes it.
        iTween.MoveTo(this.gameObject, iTween.Hash("y", 30f, "time", 0.7f, "looptype", "pingpong","isLocal", true));
    }

    // Update is called once per frame
    void Update()
    {
        //タップできるようになったら消える
        if(BarPf.isFirstTap)
        {
            Destroy(this.gameObject);
        }

        // The hint is only kept on a first run. It is also removed after a level-up finishes
        // rebuilding the grid.
        if(!BarBackManager.isFirstTime)
        {
          Destroy(this.gameObject);
        }
    }
}
