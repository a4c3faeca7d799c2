/*
 * Unity component with no methods, only public UI object references and data fields for other code
 * to set and read.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemTopicLiveClass : MonoBehaviour
{
    #region Live & PRO

    public GameObject Bg;
    public GameObject ImgTitle;
    public GameObject IconLive;
    public Text textTitle;
    public GameObject groupScore;
    public GameObject groupTime;
    public GameObject groupNotify;
    public GameObject[] listStar;
    
    
    public string description;
    public int status;
    public int liveIndex = 0;

    public string idTopicLiveClass;
    
    /// <summary>
    /// Times stay as unparsed strings, two for start and two for end.
    /// </summary>
    public string timeStart1;
    public string timeStart2;
    public string timeEnd1;
    public string timeEnd2;

    #endregion
}
