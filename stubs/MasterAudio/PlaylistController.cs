// Stand-in for Master Audio (DarkTonic.MasterAudio.PlaylistController): the scene's playlist
// player. It plays no sound; it prints what would play ("[audio] ...") and fades its volume over time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class PlaylistController : MonoBehaviour
    {
        static readonly List<PlaylistController> s_instances = new List<PlaylistController>();

        string m_playlist;
        int m_clip;
        float m_fadeTarget, m_fadeSpeed;

        public float PlaylistVolume { get; set; } = 1;

        /// <summary>The scene's controllers; a level without one gets a "PlaylistController" object made for it.</summary>
        public static List<PlaylistController> Instances
        {
            get
            {
                s_instances.RemoveAll(c => c == null);
                if (s_instances.Count == 0)
                    new GameObject("PlaylistController").AddComponent<PlaylistController>();
                return s_instances;
            }
        }

        void Awake()
        {
            s_instances.Add(this);
        }

        internal void StartPlaylist(string playlist)
        {
            m_playlist = playlist;
            m_clip = 1;
            Console.WriteLine("[audio] playlist " + playlist);
            PrintClip();
        }

        /// <summary>Clips have no names here, so they are numbered within the playlist.</summary>
        internal void NextClip()
        {
            if (m_playlist == null)
                return;
            m_clip++;
            PrintClip();
        }

        internal void FadeToVolume(float volume, float time)
        {
            m_fadeTarget = volume;
            m_fadeSpeed = time > 0 ? Math.Abs(volume - PlaylistVolume) / time : float.PositiveInfinity;
            Console.WriteLine("[audio] playlist volume " + PlaylistVolume + " -> " + volume + " over " + time + " s");
        }

        void PrintClip()
        {
            Console.WriteLine("[audio] clip " + m_playlist + " #" + m_clip);
        }

        void Update()
        {
            if (PlaylistVolume != m_fadeTarget && m_fadeSpeed > 0)
            {
                float step = m_fadeSpeed * Time.deltaTime;
                if (Math.Abs(m_fadeTarget - PlaylistVolume) > step)
                    PlaylistVolume += Math.Sign(m_fadeTarget - PlaylistVolume) * step;
                else
                {
                    PlaylistVolume = m_fadeTarget;
                    m_fadeSpeed = 0;
                }
            }
        }
    }
}
