// Stand-in for RenderHeads AVPro Video (RenderHeads.Media.AVProVideo): nothing is decoded. A video is a blank
// placeholder of a fixed length that plays while it is not paused; the subtitles keep the file asked for.
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode { None }

    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType { MetaDataReady, FirstFrameReady, FinishedPlaying }
    }

    public interface IMediaControl
    {
        void Play();
        void Pause();
        bool IsPaused();
        void Stop();
        void Rewind();
        bool IsPlaying();
        float GetCurrentTimeMs();
    }

    public class MediaPlayer : MonoBehaviour, IMediaControl
    {
        public enum FileLocation { AbsolutePathOrURL, RelativeToStreamingAssetsFolder }

        /// <summary>
        /// Every video lasts this fixed 5 seconds and its file is never read, where AVPro plays the
        /// file at its own length.
        /// </summary>
        public const float PlaceholderLength = 5f;

        readonly MediaPlayerEvent mEvents = new MediaPlayerEvent();
        bool mPlaying, mPaused, mStartPending;
        float mTime;

        public string videoPath { get; private set; }
        public string subtitlesPath { get; private set; }
        public MediaPlayerEvent Events { get { return mEvents; } }
        public IMediaControl Control { get { return this; } }

        /// <summary>
        /// Accepts any path and always returns true, with no error event, where AVPro reports a
        /// file it cannot open.
        /// </summary>
        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay)
        {
            videoPath = path;
            mTime = 0;
            mPlaying = autoPlay;
            mPaused = false;
            mStartPending = true;
            return true;
        }

        public bool EnableSubtitles(FileLocation location, string path)
        {
            subtitlesPath = path;
            return true;
        }

        public void DisableSubtitles() { subtitlesPath = null; }

        public void Play() { mPlaying = true; mPaused = false; }
        public void Pause() { if (mPlaying) { mPlaying = false; mPaused = true; } }
        public bool IsPaused() { return mPaused; }
        public void Stop() { mPlaying = false; mPaused = false; }
        public void Rewind() { mTime = 0; }
        public bool IsPlaying() { return mPlaying; }
        public float GetCurrentTimeMs() { return mTime * 1000; }

        void Update()
        {
            if (mStartPending)
            {
                mStartPending = false;
                mEvents.Invoke(this, MediaPlayerEvent.EventType.MetaDataReady, ErrorCode.None);
                mEvents.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None);
            }
            if (!mPlaying)
                return;
            mTime += Time.deltaTime;
            if (mTime >= PlaceholderLength)
            {
                mTime = PlaceholderLength;
                mPlaying = false;
                mEvents.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
            }
        }
    }
}
