// Stand-in for the device speech-recognition plug-in component (the app only hands it to its speaking games).
using UnityEngine;

public class CustomSpeechRecognizer : MonoBehaviour
{
}
