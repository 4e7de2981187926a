// Stand-in for Master Audio (DarkTonic.MasterAudio.MasterAudio): the static sound and playlist
// calls. Sounds are printed ("[audio] sound <name>"); playlist calls go to the playlist controller.
using System;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : UnityEngine.MonoBehaviour
    {
        /// <param name="controllerName">a controller's object name, or "~only~" for the only one</param>
        public static void StartPlaylist(string controllerName, string playlistName)
        {
            PlaylistController controller = Find(controllerName);
            if (controller != null)
                controller.StartPlaylist(playlistName);
        }

        public static void FadePlaylistToVolume(float targetVolume, float fadeTime)
        {
            foreach (PlaylistController controller in PlaylistController.Instances)
                controller.FadeToVolume(targetVolume, fadeTime);
        }

        public static void TriggerNextPlaylistClip()
        {
            foreach (PlaylistController controller in PlaylistController.Instances)
                controller.NextClip();
        }

        public static void PlaySound(string soundGroupName)
        {
            Console.WriteLine("[audio] sound " + soundGroupName);
        }

        static PlaylistController Find(string name)
        {
            foreach (PlaylistController controller in PlaylistController.Instances)
            {
                if (name == "~only~" || controller.gameObject.name == name)
                    return controller;
            }
            UnityEngine.Debug.LogError("no playlist controller named " + name);
            return null;
        }
    }
}
