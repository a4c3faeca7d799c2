/// <summary>Which normal popup a free user's install flow shows next.</summary>
public class NonVipInstall
{
    public enum TYPE_POPUP_NORMAL
    {
        None
    }

    public static TYPE_POPUP_NORMAL typePopupNormal;
}
