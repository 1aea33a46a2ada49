/*
 * Fades a UI Image's alpha from 0 to 1 for In or from 1 to 0 for Out over the effect's duration,
 * keeping the red, green and blue captured at construction. Each running frame writes an eased
 * alpha and reports it to the callback with a First, Middle or Normal tag. Once the time is up,
 * the alpha is set exactly and End is reported. A false return from the callback ends the effect
 * early.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Effect_ImageUIFade : EffectBase
{
    public enum eType
    {
        In = 0,
        Out,
    };

    private eType mType;
    private Image mImg;
    private Color mInitialColor;
    bool mFirstFrameSent;
    bool mMidFrameSent;

    public Effect_ImageUIFade(GameObject go, eType type, float waitDuration, float duration, eAmortissement am, Func<float, float, float, eFrameType, bool> callback) : base(go, waitDuration, duration, am, callback)
    {
        mType = type;
        // A missing Image puts the effect in Error, and the running branch also switches to Error
        // if the reference is gone.
        mImg = mGo.GetComponent<Image>();
        if (mImg == null)
        {
            this.mState = eState.Error;
        }
        else
        {
            mInitialColor = mImg.color;
        }
    }

    public override void Process()
    {
        switch (mState)
        {
            case eState.Nothing:
                break;

            // Wait...
            case eState.Runing:
                if (mImg == null)
                {
                    mState = eState.Error;
                    return;
                }

                if (mElapsedTime < mDuration)
                {
                    // Unlike the cross-fade, progress always starts at 0, so a fade in begins at
                    // alpha 0 whatever the image showed before. Example: elapsed 0.3 of duration
                    // 1.2 gives progress 0.25.
                    float progress = mElapsedTime / mDuration;

                    float smoothOut = Mathf.Sin(progress * Mathf.PI / 2);
                    float smoothIn = 1 + Mathf.Cos(progress * Mathf.PI / 2 + Mathf.PI);
                    float smoothInOut = (1 + Mathf.Cos(progress * Mathf.PI + Mathf.PI)) / 2;

                    // Starting from the captured color each frame means changes made to the
                    // image's RGB during the fade are overwritten.
                    Color color = mInitialColor;
                    float alpha = progress;

                    switch (mAmortssement)
                    {
                        case eAmortissement.Linear:
                            alpha = progress;
                            break;
                        case eAmortissement.SmoothIn:
                            alpha = smoothIn;
                            break;
                        case eAmortissement.SmoothInOut:
                            alpha = smoothInOut;
                            break;
                        case eAmortissement.SmoothOut:
                            alpha = smoothOut;
                            break;
                    }

                    if (mType == eType.Out)
                    {
                        // For Out at progress 0.25 with Linear, the alpha becomes 0.75.
                        alpha = 1 - alpha;
                    }

                    color.a = alpha;
                    mImg.color = color;

                    if (mCallback != null)
                    {
                        bool cbRet;
                        // Middle is sent at most once, on a frame after First, as soon as half the
                        // duration has passed.
                        if (mFirstFrameSent == false)
                        {
                            cbRet = mCallback(progress, alpha, mPreviousProgress, eFrameType.First);
                            mFirstFrameSent = true;
                        }
                        else if ((mMidFrameSent == false) && (mElapsedTime >= (mDuration / 2)))
                        {
                            cbRet = mCallback(progress, alpha, mPreviousProgress, eFrameType.Middle);
                            mMidFrameSent = true;
                        }
                        else
                        {
                            cbRet = mCallback(progress, alpha, mPreviousProgress, eFrameType.Normal);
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
                    // The last running frame's progress is below 1, so the final alpha is set
                    // exactly here, and End passes that alpha.
                    Color color = mInitialColor;
                    if (mType == eType.In)
                    {
                        color.a = 1;
                    }
                    if (mType == eType.Out)
                    {
                        color.a = 0;
                    }
                    mImg.color = color;

                    // Set before the End call, so the effect is already finished when the callback
                    // runs.
                    mState = eState.Terminated;
                    if (mCallback != null)
                    {
                        if (!mCallback(1, color.a, mPreviousProgress, eFrameType.End))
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
