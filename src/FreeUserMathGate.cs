using TMPro;
using UnityEngine;

/// <summary>
/// A free user's age check before the maths registration: the birth year is checked as it is typed.
/// </summary>
public abstract class FreeUserMathGate : MonoBehaviour
{
    [SerializeField] protected TMP_InputField ipfYear;
    [SerializeField] protected TMP_Text txtYearConfirm;

    private void Start()
    {
        ipfYear.onValueChanged.AddListener(_ => CheckYear());
    }

    protected abstract void CheckYear();

    protected void ShowTextYearConfirm()
    {
        txtYearConfirm.text = ipfYear.text;
        txtYearConfirm.gameObject.SetActive(true);
    }
}
