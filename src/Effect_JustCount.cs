/*
 * Runs the same timing and easing as the fade effects without touching any object, only passing
 * the values to the callback. Progress is elapsed time over duration plus mStartValue, which this
 * class never sets itself, and the eased value is inverted for Out. First, Middle, Normal and End
 * frames are reported as in the other effects, and a false return from the callback stops the
 * effect.
 */
using UnityEngine;
using System;

public class Effect_JustCount : EffectBase
{
    public enum eType
    {
        In = 0,
        Out,
    };

    private eType mType;
    bool mFirstFrameSent;
    bool mMidFrameSent;

    public Effect_JustCount(GameObject go, eType type, float waitDuration, float duration, eAmortissement am, Func<float, float, float, eFrameType, bool> callback) : base(go, waitDuration, duration, am, callback)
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
                if (mElapsedTime < mDuration)
                {
                    // Example: elapsed 0.5 of duration 2 with mStartValue 0 gives progress 0.25, a
                    // Linear value of 0.25, or 0.75 for Out.
                    float progress = mElapsedTime / mDuration + mStartValue;

                    float smoothOut = Mathf.Sin(progress * Mathf.PI / 2);
                    float smoothIn = 1 + Mathf.Cos(progress * Mathf.PI / 2 + Mathf.PI);
                    float smoothInOut = (1 + Mathf.Cos(progress * Mathf.PI + Mathf.PI)) / 2;

                    float amValue = progress;

                    switch (mAmortssement)
                    {
                        case eAmortissement.Linear:
                            amValue = progress;
                            break;
                        case eAmortissement.SmoothIn:
                            amValue = smoothIn;
                            break;
                        case eAmortissement.SmoothInOut:
                            amValue = smoothInOut;
                            break;
                        case eAmortissement.SmoothOut:
                            amValue = smoothOut;
                            break;
                    }

                    if (mType == eType.Out)
                    {
                        amValue = 1 - amValue;
                    }

                    if (mCallback != null)
                    {
                        bool cbRet;
                        // Middle comes at most once and never on the same frame as First.
                        if (mFirstFrameSent == false)
                        {
                            cbRet = mCallback(progress, amValue, mPreviousProgress, eFrameType.First);
                            mFirstFrameSent = true;
                        }
                        else if ((mMidFrameSent == false) && (mElapsedTime >= (mDuration / 2)))
                        {
                            cbRet = mCallback(progress, amValue, mPreviousProgress, eFrameType.Middle);
                            mMidFrameSent = true;
                        }
                        else
                        {
                            cbRet = mCallback(progress, amValue, mPreviousProgress, eFrameType.Normal);
                        }

                        if (cbRet == false)
                        {
                            Terminate(true);
                        }
                    }

                    mPreviousProgress = progress;
                }
                else
                {
                    // End reports progress 1 and value 1 for In or 0 for Out, whatever the easing.
                    mState = eState.Terminated;
                    if (mCallback != null)
                    {
                        if (!mCallback(1, (mType == eType.In) ? 1 : 0, mPreviousProgress, eFrameType.End))
                        {
                            Terminate(false); // End deja envoye
                        }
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
