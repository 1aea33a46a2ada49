/*
 * Extension helpers for UI objects. Fades change the alpha of a CanvasGroup through an EffectsPro
 * effect, both components being added on first use, and mFadings keeps the running fade of each
 * object so a new fade kills the old one first. Wait runs a timed AsynchronousTaskManager task,
 * and ShowObjectTemporairement chains a fade in, a Wait and a fade out. The last helpers read or
 * set RectTransform size and position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class UITools
{
    // Fondu en cours sur chaque objet (un nouveau fondu remplace le précédent)
    static Dictionary<GameObject, EffectBase> mFadings = new Dictionary<GameObject, EffectBase>();
    /// <summary>
    /// Numbers each Wait task so ids stay unique: UITools.Wait_0, then UITools.Wait_1.
    /// </summary>
    static int mWaitCount = 0;

    // Montre (alpha de 0 à 1) ou cache (alpha de 1 à 0 puis désactive) l'objet, par l'alpha de son CanvasGroup
    public static void ShowFadingAnimated(this GameObject go, bool show, float duration, Action cbEnd = null)
    {
        EffectsPro effPro = go.GetComponent<EffectsPro>();
        if (effPro == null)
        {
            effPro = go.AddComponent<EffectsPro>();
        }

        CanvasGroup group = go.GetComponent<CanvasGroup>();
        if (group == null)
        {
            group = go.AddComponent<CanvasGroup>();
        }

        EffectBase previous;
        if (mFadings.TryGetValue(go, out previous))
        {
            // Otherwise two effects would write the alpha of the same group at once.
            effPro.KillEffect(previous);
            mFadings.Remove(go);
        }

        // Deja cache : rien a animer
        if (!show && !go.activeSelf)
        {
            if (cbEnd != null)
            {
                cbEnd();
            }
            return;
        }

        // The start alpha is forced, so a fade interrupted midway restarts from 0 (in) or 1 (out).
        group.alpha = show ? 0 : 1;
        // Activated for a fade-out too, so it stays visible while fading; the End frame sets the
        // final state.
        go.SetActive(true);

        // Declared before the call so the lambda can kill its own effect.
        EffectBase effect = null;
        effect = effPro.StartEffect(eEffectType.JustCount, duration, EffectBase.eAmortissement.Linear, (progress, value, previousProgress, type) =>
        {
            group.alpha = show ? value : 1 - value;

            if (type == EffectBase.eFrameType.End)
            {
                // Removed before cbEnd, which may start a new fade on go and store it here;
                // removing after would drop that new entry.
                mFadings.Remove(go);
                effPro.KillEffect(effect);
                go.SetActive(show);

                if (cbEnd != null)
                {
                    cbEnd();
                }
            }
            return true;
        });
        mFadings[go] = effect;
    }

    // Montre l'objet pendant duration, avec un fondu a l'entree et a la sortie
    public static void ShowObjectTemporairement(this GameObject go, float duration, float fadeDuration, Action cbEnd)
    {
        go.ShowFadingAnimated(true, fadeDuration, () =>
        {
            Wait(duration, () =>
            {
                go.ShowFadingAnimated(false, fadeDuration, cbEnd);
            });
        });
    }

    public static void ResetScale(this GameObject go)
    {
        go.transform.localScale = Vector3.one;
    }

    // Appelle cbEnd une fois, duration secondes plus tard
    public static void Wait(float duration, Action cbEnd)
    {
        string id = "UITools.Wait_" + mWaitCount++;
        AsynchronousTaskManager.CreateMainTask(id);
        AsynchronousTaskManager.AddSubTask(id, "Wait", (subTask, frameCount, elapsedTime, datas) =>
        {
            return (elapsedTime >= duration) ? AsynchronousTaskManager.eSubTaskReturn.Terminate : AsynchronousTaskManager.eSubTaskReturn.ContinuToExecute;
        }, null);
        AsynchronousTaskManager.StartMainTask(id, (mainId) =>
        {
            cbEnd();
        });
    }

    public static Vector2 GetSize(GameObject go)
    {
        // GetSize reads rect.size but SetSize writes sizeDelta; they agree only when the anchors
        // meet at one point.
        return go.GetComponent<RectTransform>().rect.size;
    }

    public static void SetSize(GameObject go, Vector2 size)
    {
        go.GetComponent<RectTransform>().sizeDelta = size;
    }

    public static Vector2 GetPosition(GameObject go)
    {
        return go.GetComponent<RectTransform>().anchoredPosition;
    }
}
