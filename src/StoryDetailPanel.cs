using UnityEngine;

/// <summary>
/// A story's detail panel in the categories. A free user's register tap leaves for the buy-VIP
/// scene, the flash-sale one while the sale is on.
/// </summary>
public class StoryDetailPanel : MonoBehaviour
{
    public void GoToMHBL()
    {
        DataManager.Instance.jalnenixState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.CATEGORY;
        WaitingCycle.WaitingForResponse();
        TaskUtil.Delay(this, () =>
        {
            Define.loadScene(Flashsale.isON() ? Define.SCENE_MHBL_FLASH_SALE : Define.SCENE_MHBL_NORMAL_VER_2);
        }, IxtaNix.DEFINE.TIME_LOADING);
    }
}
