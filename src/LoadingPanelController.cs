using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game scene's loading panel. While the part's games download (isStartGetResourcesGame) it
/// shows the share of the download's files loaded as "LOADING n%"; StatusManagerWhilePlayingGame
/// removes it once the games are built.
/// </summary>
public class LoadingPanelController : MonoBehaviour
{
    public GameObject panelLoading;
    public bool isStartGetResourcesGame;
    [SerializeField] private TMP_Text _txtProgress;
    [SerializeField] private Image _imgProgress;

    private DataGameMapper currentDownloadGames;

    public void SetCurrentDownloadGames(DataGameMapper dataGameMapper)
    {
        currentDownloadGames = dataGameMapper;
    }

    void Update()
    {
        if (isStartGetResourcesGame && currentDownloadGames != null)
        {
            ShowProgress(currentDownloadGames.Progress);
        }
    }

    public void OnListGameLoadingDone()
    {
        isStartGetResourcesGame = false;
        ShowProgress(1);
    }

    private void ShowProgress(float progress)
    {
        _imgProgress.fillAmount = progress;
        _txtProgress.text = $"LOADING {Mathf.RoundToInt(progress * 100)}%";
    }
}
