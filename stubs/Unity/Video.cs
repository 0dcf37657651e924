// Stand-in for UnityEngine.Video.VideoPlayer: state only (url, playing); no picture.
namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip,
        Url
    }

    public class VideoPlayer : Behaviour
    {
        public string url;
        public VideoSource source;
        public bool playOnAwake;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play and Pause only set isPlaying and write a "[video]" log line; Unity's VideoPlayer
        /// decodes and shows the video from its source and writes no such log line.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            Debug.Log("[video] play " + url);
        }

        public void Pause()
        {
            isPlaying = false;
            Debug.Log("[video] pause " + url);
        }
    }
}
