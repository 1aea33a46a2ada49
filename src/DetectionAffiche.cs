using UnityEngine;
using Vuforia;

// Sur chaque affiche (image target) : transmet ce que voit la camera AR a l'EventsManager
public class DetectionAffiche : MonoBehaviour, ITrackableEventHandler
{
    public DuringEventLogic.eTagAffiche tagAffiche;

    void Start()
    {
        GetComponent<TrackableBehaviour>().RegisterTrackableEventHandler(this);
    }

    public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
    {
        if (newStatus == TrackableBehaviour.Status.DETECTED || newStatus == TrackableBehaviour.Status.TRACKED)
        {
            EventsManager.OnTrackingFound(tagAffiche);
        }
        else
        {
            EventsManager.OnTrackingLost(tagAffiche);
        }
    }
}
