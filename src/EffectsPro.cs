/*
 * Creates effects on its own GameObject, keeps them in a list, advances each one not marked
 * AskRemoved on every Update, and removes the marked ones afterwards. The task methods pass a
 * main-task name through to AsynchronousTaskManager; AddEffectOnTask wraps an effect as a sub-task
 * that starts the effect when run and asks for its own termination when the effect reports its End
 * frame, and StartTaskEffect runs a caller callback when the main task reports back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EffectsPro : MonoBehaviour
{
    private List<EffectBase> mList = new List<EffectBase>();

    /// <summary>
    /// Shorthand with no wait delay, so the effect starts in Runing.
    /// </summary>
    public EffectBase StartEffect(eEffectType type, float duration, EffectBase.eAmortissement amortissement, Func<float, float, float, EffectBase.eFrameType, bool> callback)
    {
        return StartEffect(type, 0, duration, amortissement, callback);
    }

    public EffectBase StartEffect(eEffectType type, float waitDuration, float duration, EffectBase.eAmortissement amortissement, Func<float, float, float, EffectBase.eFrameType, bool> callback)
    {
        // The two fades and the two cross-fades each share one class, differing only by the
        // direction argument.
        switch (type)
        {
            case eEffectType.JustProcess:
                mList.Add(new Effect_JustProcess(gameObject, Effect_JustProcess.eType.In, waitDuration, duration, amortissement, callback));
                break;
            case eEffectType.JustCount:
                mList.Add(new Effect_JustCount(gameObject, Effect_JustCount.eType.In, waitDuration, duration, amortissement, callback));
                break;
            case eEffectType.FadeIn:
                mList.Add(new Effect_ImageUIFade(gameObject, Effect_ImageUIFade.eType.In, waitDuration, duration, amortissement, callback));
                break;
            case eEffectType.FadeOut:
                mList.Add(new Effect_ImageUIFade(gameObject, Effect_ImageUIFade.eType.Out, waitDuration, duration, amortissement, callback));
                break;
            case eEffectType.CrossFadeAB:
                mList.Add(new Effect_CrossFade(gameObject, Effect_CrossFade.eType.In, waitDuration, duration, amortissement, callback));
                break;
            case eEffectType.CrossFadeBA:
                mList.Add(new Effect_CrossFade(gameObject, Effect_CrossFade.eType.Out, waitDuration, duration, amortissement, callback));
                break;
        }
        // For each listed type the new effect was just appended, so the last element is that
        // effect.
        return mList[mList.Count-1];
    }

    public void CreateTaskEffect(string mainTaskName)
    {
        AsynchronousTaskManager.CreateMainTask(mainTaskName);
    }

    public void AddEffectOnTask(string mainTaskName, string subTaskName, eEffectType type, float waitDuration, float duration, EffectBase.eAmortissement amortissement, Func<float, float, float, EffectBase.eFrameType, bool> callback)
    {
        AsynchronousTaskManager.AddSubTask(mainTaskName, subTaskName, (subTask, frameCount, elapsedTime, datas) => {
            StartEffect(type, waitDuration, duration, amortissement, (progress, value, previousProgress, aType) =>
            {
                if (callback != null)
                {
                    callback(progress, value, previousProgress, aType);
                }

                // end...
                if (aType == EffectBase.eFrameType.End) {
                    // An End frame closes this sub-task in the named main task.
                    AsynchronousTaskManager.AskToTerminateSubTask(mainTaskName, subTask.id);
                }

                return true;
            });
            // Keeps the sub-task open after starting the effect, so it stays until the End frame
            // asks to terminate it.
            return AsynchronousTaskManager.eSubTaskReturn.StopCallbackButNotTerminate;
        }, null);
    }

    public void StartTaskEffect(string mainTaskName, Action cbEnd)
    {
        AsynchronousTaskManager.StartMainTask(mainTaskName,(id) => {
            if (cbEnd != null) {
                cbEnd();
            }
        });
    }

    public void KillTaskEffect(string mainTaskName)
    {
        AsynchronousTaskManager.KillMainTask(mainTaskName);
    }

    public void KillEffect(EffectBase eff)
    {
        // Only marks the effect; the next removal pass in Update drops it, and no End frame is
        // sent.
        eff.mState = EffectBase.eState.AskRemoved;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        for (int i = 0; i < mList.Count; i++)
        {
            // Effects marked this frame or earlier are skipped here and removed below.
            if (mList[i].mState != EffectBase.eState.AskRemoved)
            {
                mList[i].Process();
            }
        }

        // Runs backwards so RemoveAt shifts only entries already checked.
        for (int i = mList.Count - 1; i >= 0; i--)
        {
            if (mList[i].mState == EffectBase.eState.AskRemoved)
            {
                mList.RemoveAt(i);
            }
        }
    }
}
