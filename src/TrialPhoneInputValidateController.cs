/// <summary>The phone and OTP steps of the trial registration.</summary>
public class TrialPhoneInputValidateController : PhoneValidateNewController
{
    /// <summary>Empties both fields and returns to the phone step.</summary>
    public void ClearInput()
    {
        inputPhone.text = string.Empty;
        inputOTP.text = string.Empty;
        HideOTPOnBack();
    }
}
