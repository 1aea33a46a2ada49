/*
 * Base for timed effects that counts elapsed time per frame and reports through a callback.
 * Construction picks Waiting when a delay is given, otherwise Runing; Process moves from Waiting
 * to Runing once the delay has elapsed, restarting the clock, and Terminate ends the effect and
 * can send a final End frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EffectBase
{
    public enum eState
    {
        Nothing = 0,
        Waiting,
        Runing,
        Terminated,
        Error,
        AskRemoved,
    };

    public enum eFrameType
    {
        First = 0,
        Middle,
        End,
        Normal,
    };


    public enum eAmortissement
    {
        Linear = 0,
        SmoothIn,
        SmoothOut,
        SmoothInOut,
    }

    public eState mState;
    protected eAmortissement mAmortssement;
    protected GameObject mGo;
    protected float mPreviousProgress;
    protected float mDuration;
    protected float mWaitDuration;
    protected float mStartValue;
    protected float mElapsedTime;
    /// <summary>
    /// Called with progress, elapsed time, previous progress and frame type; Terminate passes 1 as
    /// progress.
    /// </summary>
    protected Func<float, float, float, eFrameType, bool> mCallback;

    public EffectBase(GameObject go, float waitDuration, float duration, eAmortissement am, Func<float, float, float, eFrameType, bool> callback)
    {
        mGo = go;
        mDuration = duration;
        mWaitDuration = waitDuration;
        mCallback = callback;
        mAmortssement = am;
        mPreviousProgress = 0;

        mState = (mWaitDuration > 0) ? eState.Waiting : eState.Runing;
    }

    public virtual void Process()
    {
        if (mState == eState.Waiting)
        {
            if (mElapsedTime >= mWaitDuration)
            {
                mState = eState.Runing;
                mElapsedTime = 0;
                // The switching frame adds no time, so running starts counting from zero on the
                // next frame.
                return;
            }
        }

        mElapsedTime += Time.deltaTime;
    }

    public void Terminate(bool sendEndCallback = true)
    {
        mState = eState.Terminated;
        if (mCallback!= null && sendEndCallback)
        {
            mCallback.Invoke(1, mElapsedTime, mPreviousProgress, eFrameType.End);
        }
    }
};
