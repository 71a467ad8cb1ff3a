/*
 * Plays a media file for a fixed time, but only when the UI is shown and beeping is configured.
 * Each call opens a new MediaPlayer, plays it, then stops and closes it.
 */
using System;
using System.Threading;

namespace Taldarix.Common
{
    public class SoundPlayer
    {
        private System.Windows.Media.MediaPlayer _mediaPlayer;

        public static void PlaySound(string filePath, UriKind uriKind = UriKind.Relative)
        {
            if (UIHelpers.ShowUI && InstrumentConfiguration.Application_Beep)
            {
                new SoundPlayer(filePath, uriKind).PlaySound();
            }
        }

        private SoundPlayer(string filePath, UriKind uriKind = UriKind.Relative)
            : this(new Uri(filePath, uriKind))
        {
        }

        private SoundPlayer(Uri uri)
        {
            _mediaPlayer = new System.Windows.Media.MediaPlayer();
            _mediaPlayer.Open(uri);
        }

        public void PlaySound(int playTime = 1200)
        {
            // Any failure while playing is swallowed, so a missing or bad file does not interrupt
            // the caller.
            Exceptions.ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
            {
                _mediaPlayer.Volume = 1.0;
                _mediaPlayer.Play();
                // Blocks the calling thread for playTime milliseconds (1200 by default), and the
                // sound is cut off at that point.
                Thread.Sleep(playTime);
                _mediaPlayer.Stop();
                _mediaPlayer.Close();
            }, true);
        }
    }
}
