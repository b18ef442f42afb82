/*
 * Wraps a Windows Media Player COM object to play, pause, stop and seek within local media files.
 * Each change between playing and not playing is reported back to the MainForm passed to the
 * constructor. The constructor subscribes to the player's PlayStateChange event, and Dispose
 * removes that handler and stops playback, so the form only gets state reports between those two
 * calls.
 */
using System;
using WMPLib;
using System.IO;

namespace EvvaFen
{
    public partial class AudioPlayer : IDisposable
    {
        public WMPLib.WindowsMediaPlayer m_Player;
        private MainForm m_MainForm;

        public AudioPlayer(MainForm mainForm)
        {
            m_MainForm = mainForm;
            m_Player = new WMPLib.WindowsMediaPlayer();
            // The handler runs on every state change and passes only "playing" or "not playing" to
            // m_MainForm.UpdatePlayState.
            m_Player.PlayStateChange += new WMPLib.PlayStateChangeEventHandler(Player_PlayStateChange);
        }

        public void Dispose()
        {
            m_Player.PlayStateChange -= new WMPLib.PlayStateChangeEventHandler(Player_PlayStateChange);
            m_Player.controls.stop();
        }

        /// <summary>
        /// Moves the position by delta seconds, clamped between zero and the media's duration; a
        /// delta of zero changes nothing. For example, at 100 s of a 110 s file a delta of 15 gives
        /// 115, which is not below 110, so the position becomes 110. Any exception ends the call
        /// with the position unchanged.
        /// </summary>
        public void RewindFastForward(double delta)
        {
            try
            {
                if (delta > 0)
                {
                    if (m_Player.controls.currentPosition + delta < m_Player.currentMedia.duration)
                    {
                        m_Player.controls.currentPosition += delta;
                    }
                    else
                    {
                        m_Player.controls.currentPosition = m_Player.currentMedia.duration;
                    }
                }
                else if (delta < 0)
                {
                    if (m_Player.controls.currentPosition + delta > 0)
                    {
                        m_Player.controls.currentPosition += delta;
                    }
                    else
                    {
                        m_Player.controls.currentPosition = 0;
                    }
                }

            }
            catch (Exception exc)
            {

            }
        }

        public void Play(String filename)
        {            
            // A missing file is ignored: the URL and play state stay as they were, so the form
            // gets no state change.
            if (File.Exists(filename))
            {                
                m_Player.URL = filename;                
                m_Player.controls.play();
            }
        }

        /// <summary>
        /// true pauses; false resumes through play(), which also starts media that was stopped.
        /// </summary>
        public void TogglePause(bool bPause)
        {
            if (bPause)
            {
                m_Player.controls.pause();
            }
            else
            {
                m_Player.controls.play();
            }
        }

        public void Stop()
        {
            // Only a playing player is stopped; a paused one stays paused.
            if (m_Player.playState == WMPPlayState.wmppsPlaying)
            {
                m_Player.controls.stop();
            }
        }

        void Player_PlayStateChange(int NewState)
        {
            switch (NewState)
            {
                // Stopped, paused and ended all report "not playing". Scanning, buffering, waiting
                // and any other state leave the form's display as it was.
                case (int)WMPPlayState.wmppsStopped:
                    m_MainForm.UpdatePlayState(false);
                    break;
                case (int)WMPPlayState.wmppsPaused:
                case (int)WMPPlayState.wmppsMediaEnded:
                    m_MainForm.UpdatePlayState(false);
                    break;
                case (int)WMPPlayState.wmppsPlaying:
                    m_MainForm.UpdatePlayState(true);
                    break;
                case (int)WMPPlayState.wmppsScanForward:
                case (int)WMPPlayState.wmppsScanReverse:
                case (int)WMPPlayState.wmppsBuffering:
                case (int)WMPPlayState.wmppsWaiting:
                default:
                    break;
            }           

        }
    }
}
