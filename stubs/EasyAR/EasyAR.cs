// EasyAR stand-in: the AR SDK's behaviours as the host places them in a scene. A plain stand-in: the page's size,
// the camera's size and its world centre are values; the video player keeps its state and decodes nothing.
using System;
using UnityEngine;

namespace EasyAR
{
    public enum StorageType { Absolute }

    public class VideoPlayerBaseBehaviour : MonoBehaviour
    {
        public string Path;
        public StorageType Storage;
        public event EventHandler VideoReadyEvent;
        public event EventHandler VideoReachEndEvent;
        bool opened, readySent;
        internal bool playing;

        /// <summary>Opens the video; it is ready from the next frame (VideoReadyEvent).</summary>
        public void Open() { opened = true; readySent = false; }
        public void Close() { opened = playing = false; }
        public void Play() { if (opened) playing = true; }
        public void Stop() => playing = false;
        public bool Seek(int position) => opened;

        void Update()
        {
            if (opened && !readySent)
            {
                readySent = true;
                VideoReadyEvent?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class ImageTargetBaseBehaviour : MonoBehaviour
    {
        public Vector2 Size { get; set; }
    }

    public class CameraDeviceBaseBehaviour : MonoBehaviour
    {
        public Vector2 CameraSize { get; set; }
    }

    public class ARCameraBaseBehaviour : MonoBehaviour
    {
        public enum CenterMode { FirstTarget, Camera }
        public CenterMode WorldCenter { get; set; }
    }
}
