using UnityEngine.SceneManagement;

/// <summary>
/// Opens the menu scene. additive keeps the current scene loaded; showLoading shows the current
/// scene's LoadingPanel first (that scene must hold one).
/// </summary>
public static class MenuScene
{
    public static void LoadScene(bool additive, bool showLoading)
    {
        if (showLoading)
        {
            LoadingPanel.Show(1f);
        }

        SceneManager.LoadScene(AppConst.menuSceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
    }

    public static void LoadSceneAsync(bool additive, bool showLoading)
    {
        if (showLoading)
        {
            LoadingPanel.Show(1f);
        }

        SceneManager.LoadSceneAsync(AppConst.menuSceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
    }
}
