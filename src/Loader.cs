using System.Collections;
using UnityEngine;

public class Loader : MonoBehaviour 
{
    void Start()
    {
        // The OBB path is null while the main expansion file is missing.
        string expPath = GooglePlayDownloader.GetExpansionFilePath();
        string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        // Main is not here so start download
        if (mainPath == null)
        {
			DEBUG.LOG("downloading obb file");

            // Begin download of the OBB file
            GooglePlayDownloader.FetchOBB();

            // Start a coroutine to wait for the OBB to download (then load the level)
            StartCoroutine(LoadLevelOnOBBDownload());
        }
        else
        {
            // OBB is already downloaded, just load the level
            Application.LoadLevel(1);
        }
    }

    /// <summary>
    /// Polls every 0.1 seconds with no timeout; if the download never finishes the level never
    /// loads.
    /// </summary>
    private IEnumerator LoadLevelOnOBBDownload()
    {
        string expPath = GooglePlayDownloader.GetExpansionFilePath();
        string mainPath = null;
        while (mainPath == null)
        {
            yield return new WaitForSeconds(0.1f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        }

        DEBUG.LOG("loading level");
        // Scene 1 in the build order is the first real scene after this loader.
        Application.LoadLevel(1);
    }
}
