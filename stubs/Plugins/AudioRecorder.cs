// Stand-in for Plugin.AudioRecorder: there is no microphone, so a recording is silence. It lasts
// from StartRecording to StopRecording (or to the timeout when StopRecordingAfterTimeout is set:
// the silence timeout, all of it being silence, capped by the total timeout) and is written as a
// 16 kHz mono 16-bit WAV at FilePath. The player "plays" a WAV for its length and then raises
// FinishedPlaying; what it plays is written to standard output.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.AudioRecorder
{
    public class AudioRecorderService
    {
        const int SampleRate = 16000;
        TaskCompletionSource<string> recording;
        Stopwatch clock;
        bool written;

        public bool StopRecordingAfterTimeout { get; set; } = true;

        public TimeSpan TotalAudioTimeout { get; set; } = TimeSpan.FromSeconds(30);

        public TimeSpan AudioSilenceTimeout { get; set; } = TimeSpan.FromSeconds(2);

        public string FilePath { get; set; }

        // Completes once recording has begun; the task it gives completes with the file's path
        // when the recording ends.
        public Task<Task<string>> StartRecording()
        {
            written = false;
            clock = Stopwatch.StartNew();
            var current = recording = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (StopRecordingAfterTimeout)
            {
                var limit = AudioSilenceTimeout < TotalAudioTimeout ? AudioSilenceTimeout : TotalAudioTimeout;
                Task.Delay(limit).ContinueWith(_ => Finish(current));
            }
            return Task.FromResult(current.Task);
        }

        public Task StopRecording()
        {
            Finish(recording);
            return Task.CompletedTask;
        }

        // Null until a recording has been written.
        public string GetAudioFilePath()
        {
            return written ? FilePath : null;
        }

        void Finish(TaskCompletionSource<string> current)
        {
            lock (this)
            {
                if (current == null || current.Task.IsCompleted)
                {
                    return;
                }
                var samples = (int)(clock.Elapsed.TotalSeconds * SampleRate);
                var path = FilePath ?? (FilePath = Path.Combine(Path.GetTempPath(), "ARS_recording.wav"));
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                using (var writer = new BinaryWriter(File.Create(path)))
                {
                    writer.Write("RIFF"u8);
                    writer.Write(36 + samples * 2);
                    writer.Write("WAVEfmt "u8);
                    writer.Write(16);
                    writer.Write((short)1);
                    writer.Write((short)1);
                    writer.Write(SampleRate);
                    writer.Write(SampleRate * 2);
                    writer.Write((short)2);
                    writer.Write((short)16);
                    writer.Write("data"u8);
                    writer.Write(samples * 2);
                    writer.Write(new byte[samples * 2]);
                }
                written = true;
                current.SetResult(path);
            }
        }
    }

    public class AudioPlayer
    {
        CancellationTokenSource playing;

        public event EventHandler FinishedPlaying;

        public void Play(string pathToAudioFile)
        {
            Pause();
            Console.WriteLine("AUDIO: playing " + pathToAudioFile);
            TimeSpan length;
            using (var reader = new BinaryReader(File.OpenRead(pathToAudioFile)))
            {
                // A WAV's byte rate sits at offset 28, its samples after the 44-byte header.
                reader.BaseStream.Position = 28;
                length = TimeSpan.FromSeconds(Math.Max(0, reader.BaseStream.Length - 44) / (double)reader.ReadInt32());
            }
            var current = playing = new CancellationTokenSource();
            Task.Delay(length, current.Token).ContinueWith(t => FinishedPlaying?.Invoke(this, EventArgs.Empty), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        public void Pause()
        {
            playing?.Cancel();
        }
    }
}
