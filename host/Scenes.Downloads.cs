// The lesson download panel, as the school scenes hold it (the _panelDownload of School_AllLesson and School_Home).
using QuanoLio;
using UnityEngine;
using UnityHost;

public static partial class SceneTable
{
    /// <summary>The download panel under parent, inactive until a lesson that is not on disk is opened.</summary>
    public static GameObject DownloadPanel(Transform parent)
    {
        GameObject panel = null;
        Player.Build(() =>
        {
            panel = Player.Spawn("PanelDownload", parent, typeof(PanelDownloadController), typeof(DownloadAllSourceForLessonSchool));
            panel.SetActive(false);
        });
        return panel;
    }
}
