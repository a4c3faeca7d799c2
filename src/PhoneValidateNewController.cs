using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A phone-number step followed by an OTP step: the server sends a code to the number and the user
/// types it back. Subclasses decide what a checked number leads to.
/// </summary>
public class PhoneValidateNewController : MonoBehaviour
{
    public TMP_InputField inputPhone;
    public TMP_InputField inputOTP;
    public Button sendPhoneBtn;
    public GameObject panelPhone;
    public GameObject panelOTP;
    public TMP_Text txtPhoneOTP;
    public TMP_Text txtErrorPhone;
    public TMP_Text txtErrorOTP;

    public string GetPhoneNumbersInput()
    {
        return inputPhone.text.Replace(" ", "");
    }

    public string GetOTPInput()
    {
        return inputOTP.text.Trim();
    }

    public void GetOTP(string phone, Action<bool, string> callback)
    {
        StartCoroutine(APIRequest.instance.ApiGetOTP(phone, callback));
    }

    public void CheckOTP(string phone, string otp, Action<bool, string> callback)
    {
        StartCoroutine(APIRequest.instance.ApiCheckOTP(phone, otp, callback));
    }

    public void ShowOTP(string phone)
    {
        panelPhone.SetActive(false);
        panelOTP.SetActive(true);
        txtPhoneOTP.text = phone;
        inputOTP.text = string.Empty;
        txtErrorOTP.gameObject.SetActive(false);
    }

    public bool IsCurrentStepOTP()
    {
        return panelOTP.activeSelf;
    }

    /// <summary>From the OTP step, goes back to the phone step and answers true; otherwise false.</summary>
    public bool HideOTPOnBack()
    {
        if (!IsCurrentStepOTP())
        {
            return false;
        }
        panelOTP.SetActive(false);
        panelPhone.SetActive(true);
        return true;
    }

    public void ShowErrorPhoneInput(string message)
    {
        txtErrorPhone.text = message;
        txtErrorPhone.gameObject.SetActive(true);
    }

    public void ShowErrorOTPInput(string message)
    {
        txtErrorOTP.text = message;
        txtErrorOTP.gameObject.SetActive(true);
    }
}
