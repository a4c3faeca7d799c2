using UnityEngine;

/// <summary>The form confirming the parent's details after an activation code.</summary>
public class ConfirmInfomation : MonoBehaviour
{
    [SerializeField] private GameObject _panelConfirmUser;

    public void GoToConfirmUserPanel()
    {
        _panelConfirmUser.SetActive(true);
    }
}
