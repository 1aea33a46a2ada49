// Stand-in for Vuforia: the AR camera's focus and the image targets' tracking. Nothing is seen through a camera:
// the host says when a poster is found or lost, and the target reports it to the handlers registered with it.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public class CameraDevice
    {
        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_CONTINUOUSAUTO }

        static readonly CameraDevice mInstance = new CameraDevice();

        public static CameraDevice Instance { get { return mInstance; } }
        public FocusMode focusMode { get; private set; }

        public bool SetFocusMode(FocusMode mode)
        {
            focusMode = mode;
            return true;
        }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND, DETECTED, TRACKED }

        readonly List<ITrackableEventHandler> mHandlers = new List<ITrackableEventHandler>();

        public Status CurrentStatus { get; private set; }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { mHandlers.Add(handler); }

        // Host: what the tracker found on the camera's picture
        public void SetStatus(Status newStatus)
        {
            Status previous = CurrentStatus;
            CurrentStatus = newStatus;
            foreach (ITrackableEventHandler h in mHandlers.ToArray())
                h.OnTrackableStateChanged(previous, newStatus);
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
    }
}
