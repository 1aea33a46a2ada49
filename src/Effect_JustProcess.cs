/*
 * Calls the callback on every running frame with progress 0, the elapsed time as the value, and
 * previous progress 0, with no duration check of its own.
 */
using UnityEngine;
using System;

public class Effect_JustProcess : EffectBase
{
    public enum eType
    {
        In = 0,
        Out,
    };

    private eType mType;
    bool mFirstFrameSent;
    bool mMidFrameSent;

    public Effect_JustProcess(GameObject go, eType type, float waitDuration, float duration, eAmortissement am, Func<float, float, float, eFrameType, bool> callback) : base(go, waitDuration, duration, am, callback)
    {
        mType = type;
    }

    public override void Process()
    {
        switch (mState)
        {
            case eState.Nothing:
                break;

            // Wait...
            case eState.Runing:
                // This class never sends Middle or End; a false return from the callback, on any
                // frame including the first, calls Terminate(true).
                if (mCallback != null)
                {
                    if (mFirstFrameSent == false)
                    {
                        if (mCallback(0, mElapsedTime, 0, eFrameType.First) == false)
                        {
                            Terminate(true);
                        }
                        // The flag is set even when the first call asked to stop.
                        mFirstFrameSent = true;
                    }
                    else if (mCallback(0, mElapsedTime, 0, eFrameType.Normal) == false)
                    {
                        Terminate(true);
                    }
                }
                break;

            case eState.Terminated:
                break;
            case eState.Error:
                break;
        }

        base.Process();
    }

}
