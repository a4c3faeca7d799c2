using UnityEngine;

/// <summary>
/// The step bar over the phone forms: the phone step alone, or both steps once the OTP is sent.
/// </summary>
public class TopController : MonoBehaviour
{
    [SerializeField] private GameObject _stepOTP;

    public void ResetTop()
    {
        _stepOTP.SetActive(false);
    }

    public void SetFullStep()
    {
        _stepOTP.SetActive(true);
    }
}
