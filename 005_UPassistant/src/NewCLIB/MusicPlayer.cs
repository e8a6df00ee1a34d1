using System;
using System.Collections.Generic;
using System.Threading;
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace UPassistant.NewCLIB
{
    /// <summary>
    /// 播放器 (NAudio): plays one file at a time through the output App.audioOutPut picks and the
    /// device rqmc.SelectedDeviceNumber picks.
    /// </summary>
    public class MusicPlayer
    {
        public enum PlayerStatus
        {
            Stopped,
            Playing,
            Paused
        }

        /// <summary>
        /// The player of the song now loaded; null before the first song.
        /// </summary>
        public IWavePlayer wavePlayer;

        /// <summary>
        /// The output plugin made by LoadPlugin.
        /// </summary>
        public IOutputPlugin wp;

        /// <summary>
        /// Volume, 0 to 1.
        /// </summary>
        public float SetVolume = 0.5f;

        /// <summary>
        /// Longest song in minutes; 0: no limit.
        /// </summary>
        public int OverLimitLength = 0;

        /// <summary>
        /// Raised when a song ends, is cut or fails.
        /// </summary>
        public event EventHandler<StoppedEventArgs> PlaybackStopped;

        private AudioFileReader reader;

        /// <summary>
        /// 加载输出插件 for App.audioOutPut: 0 WaveOut, 1 DirectSound, 2 WASAPI.
        /// </summary>
        public void LoadPlugin()
        {
            switch (App.audioOutPut)
            {
                case 1:
                    wp = new DirectSoundPlugin();
                    break;
                case 2:
                    wp = new WasapiPlugin();
                    break;
                default:
                    wp = new WaveOutPlugin();
                    break;
            }
        }

        /// <summary>
        /// Plays a file from the start; returns its length.
        /// </summary>
        public TimeSpan Play(string file)
        {
            _doStop();
            if (wavePlayer != null)
                wavePlayer.Dispose();
            if (reader != null)
                reader.Dispose();
            reader = new AudioFileReader(file) { Volume = SetVolume };
            wavePlayer = wp.CreatePlayer(App.rqmc.SelectedDeviceNumber);
            wavePlayer.Init(reader);
            // Handed on from a pool thread: some outputs raise it on their playing thread, which
            // Stop waits for.
            wavePlayer.PlaybackStopped += (s, e) => ThreadPool.QueueUserWorkItem(_ =>
            {
                if (PlaybackStopped != null)
                    PlaybackStopped(this, e);
            });
            wavePlayer.Play();
            return reader.TotalTime;
        }

        /// <summary>
        /// Where the song now playing is, and its length.
        /// </summary>
        public TimeSpan[] GetTimes()
        {
            AudioFileReader r = reader;
            return r == null ? new[] { TimeSpan.Zero, TimeSpan.Zero } : new[] { r.CurrentTime, r.TotalTime };
        }

        public void VolumeChange(float volume)
        {
            SetVolume = volume;
            if (reader != null)
                reader.Volume = volume;
        }

        public PlayerStatus GetPlayerStu()
        {
            if (wavePlayer == null)
                return PlayerStatus.Stopped;
            switch (wavePlayer.PlaybackState)
            {
                case PlaybackState.Playing:
                    return PlayerStatus.Playing;
                case PlaybackState.Paused:
                    return PlayerStatus.Paused;
                default:
                    return PlayerStatus.Stopped;
            }
        }

        /// <summary>
        /// 停止: ends the song now loaded (PlaybackStopped follows).
        /// </summary>
        public void _doStop()
        {
            if (wavePlayer != null && wavePlayer.PlaybackState != PlaybackState.Stopped)
                wavePlayer.Stop();
        }
    }

    /// <summary>
    /// One kind of audio output: its devices, and a player on one of them.
    /// </summary>
    public interface IOutputPlugin
    {
        List<string> GetDevicies();
        IWavePlayer CreatePlayer(int device);
    }

    class WaveOutPlugin : IOutputPlugin
    {
        public List<string> GetDevicies()
        {
            List<string> names = new List<string>();
            for (int i = 0; i < WaveOut.DeviceCount; i++)
                names.Add(WaveOut.GetCapabilities(i).ProductName);
            return names;
        }

        public IWavePlayer CreatePlayer(int device)
        {
            return new WaveOutEvent { DeviceNumber = device < WaveOut.DeviceCount ? device : 0 };
        }
    }

    class DirectSoundPlugin : IOutputPlugin
    {
        public List<string> GetDevicies()
        {
            List<string> names = new List<string>();
            foreach (DirectSoundDeviceInfo d in DirectSoundOut.Devices)
                names.Add(d.Description);
            return names;
        }

        public IWavePlayer CreatePlayer(int device)
        {
            List<DirectSoundDeviceInfo> devices = new List<DirectSoundDeviceInfo>(DirectSoundOut.Devices);
            return device < devices.Count ? new DirectSoundOut(devices[device].Guid) : new DirectSoundOut();
        }
    }

    class WasapiPlugin : IOutputPlugin
    {
        private List<MMDevice> Devices()
        {
            return new List<MMDevice>(new MMDeviceEnumerator().EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active));
        }

        public List<string> GetDevicies()
        {
            return Devices().ConvertAll(d => d.FriendlyName);
        }

        public IWavePlayer CreatePlayer(int device)
        {
            List<MMDevice> devices = Devices();
            return device < devices.Count ? new WasapiOut(devices[device], AudioClientShareMode.Shared, true, 200) : new WasapiOut();
        }
    }
}
