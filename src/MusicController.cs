using UnityEngine;

/// <summary>
/// Maps game events to Master Audio playlist and sound calls.
/// </summary>
public class MusicController : MonoBehaviour
{
    public const float MUSIC_FADE_IN_TIME = 1;

    public void Begin()
    {
        // We save the volume in the playlist, as it's parented to a Master Audio Manager - saving it to the prefab messes up when in the editor!
        DarkTonic.MasterAudio.PlaylistController.Instances[0].PlaylistVolume = 0;
        DarkTonic.MasterAudio.MasterAudio.StartPlaylist("~only~", "Main");
        DarkTonic.MasterAudio.MasterAudio.FadePlaylistToVolume(1, MUSIC_FADE_IN_TIME);
    }

    public void StartGame()
    {
        // Pause, start and game over each just move to the next playlist clip.
        DarkTonic.MasterAudio.MasterAudio.TriggerNextPlaylistClip();
    }
    
    public void OnGameOver()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("GameOver");
        DarkTonic.MasterAudio.MasterAudio.TriggerNextPlaylistClip();
    }

    public void OnPause()
    {
        DarkTonic.MasterAudio.MasterAudio.TriggerNextPlaylistClip();
    }

    public void OnRushModeTimeOutBeep()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("RushTime");
    }
}
