using UnityEngine;

// Managers of the games that come whole in an asset bundle, wired by the part manager.
namespace TracingGame
{
    public class GameManager : IGame
    {
        public void SetBundleData(AssetBundle bundle)
        {
            SetAssetBundle(bundle);
        }
    }
}

namespace RacingGame
{
    public class GameManager : IGame
    {
        public void SetBundleData(AssetBundle bundle)
        {
            SetAssetBundle(bundle);
        }
    }
}

namespace StoryGame
{
    /// <summary>The level-3 story: its narration pauses with the part.</summary>
    public class StoryCtrl : IGame
    {
        public CustomSpeechRecognizer customSpeechRecognizer;
        public AudioSource mVoicePlayer;

        public void AssignBundle(AssetBundle bundle)
        {
            SetAssetBundle(bundle);
        }

        public void OnPauseGame()
        {
            mVoicePlayer?.Pause();
        }

        public void OnResumeGame()
        {
            mVoicePlayer?.UnPause();
        }
    }
}

/// <summary>The speaking teacher of a bundle mini-game: it listens through the device's recognizer.</summary>
public class LorrorixSmartTeacherCtrl : MonoBehaviour
{
    private CustomSpeechRecognizer mSpeechRecognizer;

    public void SetSpeechPlugin(CustomSpeechRecognizer recognizer)
    {
        mSpeechRecognizer = recognizer;
    }
}
