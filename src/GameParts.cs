using UnityEngine;

/// <summary>A round sticker already shown in this part.</summary>
public class StickerRoundDisplay
{
    public int stepId;
    public int roundId;
}

/// <summary>
/// The characters a game step may show: a character's code in the game data names one of these,
/// and its value is the index of its prefab in StatusManagerWhilePlayingGame.listCharacter.
/// </summary>
public class CharacterID
{
    public enum TypeChar
    {
        Owl,
    }
}

/// <summary>The speaking game's microphone: the record button, its blinking while the child speaks, and the "thinking" dots.</summary>
public class MicroIconController : MonoBehaviour
{
    [SerializeField] private GameObject recordButton;
    [SerializeField] private GameObject micOn;
    [SerializeField] private GameObject dots;

    public void ShowRecordButton()
    {
        recordButton.SetActive(true);
    }

    public void HideRecordButton()
    {
        StopSwitching();
        recordButton.SetActive(false);
    }

    public void StartSwitching()
    {
        InvokeRepeating(nameof(Switch), 0f, 0.5f);
    }

    public void StopSwitching()
    {
        CancelInvoke(nameof(Switch));
        micOn.SetActive(false);
    }

    public void ShowDots(bool isShow)
    {
        dots.SetActive(isShow);
    }

    private void Switch()
    {
        micOn.SetActive(!micOn.activeSelf);
    }
}

/// <summary>The stars flying for a spoken round: ea stars, one each 0.5 s; isEnd once they are all out.</summary>
public class starFxController : MonoBehaviour
{
    public int ea;
    public bool isEnd;

    private System.Collections.IEnumerator Start()
    {
        yield return new WaitForSeconds(0.5f * ea);
        isEnd = true;
    }
}
