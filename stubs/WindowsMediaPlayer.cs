// Stand-in for Windows Media Player's control (WMPLib), which exists on no machine here. It plays
// no sound. Setting URL opens the file and reads its duration with TagLibSharp; while playing, the
// position moves on with the clock and stops at the duration, where the state becomes media-ended,
// then stopped. It has no thread of its own: the end is noticed when the state or the position is
// next read, and each change of state raises PlayStateChange on the thread that caused it.
using System;
using System.Diagnostics;

namespace WMPLib
{
    public enum WMPPlayState
    {
        wmppsStopped = 1,
        wmppsPaused = 2,
        wmppsPlaying = 3,
        wmppsScanForward = 4,
        wmppsScanReverse = 5,
        wmppsBuffering = 6,
        wmppsWaiting = 7,
        wmppsMediaEnded = 8
    }

    public delegate void PlayStateChangeEventHandler(int NewState);

    public class WMPMedia
    {
        public double duration;
    }

    public class WMPSettings
    {
        public int volume = 50;
    }

    public class WMPControls
    {
        private readonly WindowsMediaPlayer m_Player;

        internal WMPControls(WindowsMediaPlayer player)
        {
            m_Player = player;
        }

        public void play()
        {
            m_Player.Play();
        }

        public void pause()
        {
            m_Player.Pause();
        }

        public void stop()
        {
            m_Player.Stop();
        }

        public double currentPosition
        {
            get { return m_Player.Position; }
            set { m_Player.Position = value; }
        }

        /// <summary>The position as mm:ss, for example 75.4 s gives "01:15".</summary>
        public string currentPositionString
        {
            get
            {
                int seconds = (int)m_Player.Position;
                return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
            }
        }
    }

    public class WindowsMediaPlayer
    {
        private string m_URL = string.Empty;
        private WMPPlayState m_State = WMPPlayState.wmppsStopped;
        // Position when the clock was last started or set; the clock runs only while playing.
        private double m_StartPosition;
        private readonly Stopwatch m_Clock = new Stopwatch();

        public event PlayStateChangeEventHandler PlayStateChange;

        public WindowsMediaPlayer()
        {
            controls = new WMPControls(this);
            settings = new WMPSettings();
        }

        public WMPControls controls { get; private set; }

        public WMPSettings settings { get; private set; }

        /// <summary>Null until a file is opened.</summary>
        public WMPMedia currentMedia { get; private set; }

        /// <summary>
        /// Opens the file and reads its duration. A file that TagLibSharp can't read throws and
        /// leaves the current media as it was.
        /// </summary>
        public string URL
        {
            get { return m_URL; }
            set
            {
                double duration;
                using (TagLib.File file = TagLib.File.Create(value))
                {
                    duration = file.Properties.Duration.TotalSeconds;
                }
                Stop();
                m_URL = value;
                currentMedia = new WMPMedia { duration = duration };
            }
        }

        public WMPPlayState playState
        {
            get
            {
                CheckEnd();
                return m_State;
            }
        }

        internal double Position
        {
            get
            {
                CheckEnd();
                return Math.Min(ClockPosition, Duration);
            }
            set
            {
                m_StartPosition = Math.Max(0, Math.Min(value, Duration));
                if (m_Clock.IsRunning)
                {
                    m_Clock.Restart();
                }
            }
        }

        private double ClockPosition
        {
            get { return m_StartPosition + m_Clock.Elapsed.TotalSeconds; }
        }

        private double Duration
        {
            get { return currentMedia == null ? 0 : currentMedia.duration; }
        }

        internal void Play()
        {
            if (currentMedia == null || playState == WMPPlayState.wmppsPlaying)
            {
                return;
            }
            m_Clock.Restart();
            SetState(WMPPlayState.wmppsPlaying);
        }

        internal void Pause()
        {
            if (playState != WMPPlayState.wmppsPlaying)
            {
                return;
            }
            m_StartPosition = ClockPosition;
            m_Clock.Reset();
            SetState(WMPPlayState.wmppsPaused);
        }

        internal void Stop()
        {
            m_Clock.Reset();
            m_StartPosition = 0;
            if (m_State != WMPPlayState.wmppsStopped)
            {
                SetState(WMPPlayState.wmppsStopped);
            }
        }

        /// <summary>
        /// While playing, reaching the duration ends the media: media-ended, then stopped at 0.
        /// </summary>
        private void CheckEnd()
        {
            if (m_State != WMPPlayState.wmppsPlaying || ClockPosition < Duration)
            {
                return;
            }
            m_Clock.Reset();
            m_StartPosition = Duration;
            SetState(WMPPlayState.wmppsMediaEnded);
            Stop();
        }

        private void SetState(WMPPlayState state)
        {
            m_State = state;
            if (PlayStateChange != null)
            {
                PlayStateChange((int)state);
            }
        }
    }
}
