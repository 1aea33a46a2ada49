/*
 * Drives the fade extensions, EffectsPro effects and task chains, and AsynchronousTaskManager main
 * tasks in this process by stepping Engine frames with Run. After each step the tests check alpha,
 * active state, callback counts or the frames recorded in callbacks. AsynchronousTaskManager is
 * reached only through static calls, so its task ids carry over between calls. Within one test,
 * the "Again" ids are killed and created again on purpose. The other ids are each used by only one
 * test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// UITools, EffectsPro and the task manager, run frame by frame in this process
public class EffectsTests
{
    static void Run(float seconds)
    {
        // The frame count is seconds / Time.Step rounded to the nearest whole number (Math.Round,
        // ties to even), so a duration under half a step runs no frame at all.
        for (int i = (int)Math.Round(seconds / Time.Step); i > 0; i--)
            Engine.Frame();
    }

    [Fact]
    public void APageShownThenHiddenFadesItsAlphaAndCallsBackOnceEach()
    {
        GameObject page = new GameObject("Page");
        page.SetActive(false);
        int ends = 0;
        // No CanvasGroup is added by the test, so the alpha checks rely on the fade having given
        // the page one. The page must turn active at once, before any frame runs.
        page.ShowFadingAnimated(true, 0.3f, () => ends++);
        Assert.True(page.activeSelf);
        Run(0.15f);
        float alpha = page.GetComponent<CanvasGroup>().alpha;
        // Halfway through the 0.3 s fade the alpha must be strictly between the ends; the wide
        // 0.2–0.8 range allows for the frame rounding in Run.
        Assert.InRange(alpha, 0.2f, 0.8f);
        Run(0.3f);
        Assert.Equal(1, page.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1, ends);

        page.ShowFadingAnimated(false, 0.3f, () => ends++);
        Run(0.15f);
        // A hiding fade keeps the object active while the alpha drops and deactivates it only when
        // the fade ends.
        Assert.True(page.activeSelf);
        Assert.InRange(page.GetComponent<CanvasGroup>().alpha, 0.2f, 0.8f);
        Run(0.3f);
        Assert.False(page.activeSelf);
        Assert.Equal(2, ends);
    }

    [Fact]
    public void ANewerFadeReplacesTheOneStillRunning()
    {
        GameObject page = new GameObject("Page");
        int shown = 0, hidden = 0;
        page.ShowFadingAnimated(true, 1f, () => shown++);
        Run(0.2f);
        page.ShowFadingAnimated(false, 0.3f, () => hidden++);
        // The 0.3 s hide, started 0.2 s into a 1 s show, must cancel the show: its callback never
        // fires, even though 2 s is far past its end.
        Run(2f);
        Assert.Equal(0, shown);
        Assert.Equal(1, hidden);
        Assert.False(page.activeSelf);
    }

    [Fact]
    public void WaitCallsBackOnceAfterItsDuration()
    {
        int calls = 0;
        UITools.Wait(1f, () => calls++);
        Run(0.9f);
        Assert.Equal(0, calls);
        // 0.9 s is not yet the duration and 1.2 s is past it; the extra second afterwards shows
        // the callback is not repeated.
        Run(0.3f);
        Assert.Equal(1, calls);
        Run(1f);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void ATemporaryShowFadesInStaysThenHides()
    {
        GameObject picto = new GameObject("Picto");
        picto.SetActive(false);
        int ends = 0;
        picto.ShowObjectTemporairement(1f, 0.2f, () => ends++);
        // With 1 and 0.2 as arguments, the object is fully visible at 0.6 s and has been hidden
        // with its callback run once by 1.8 s.
        Run(0.6f);
        Assert.True(picto.activeSelf);
        Assert.Equal(1, picto.GetComponent<CanvasGroup>().alpha);
        Run(1.2f);
        Assert.False(picto.activeSelf);
        Assert.Equal(1, ends);
    }

    // Each frame's type and value, as the callback receives them
    static List<Tuple<EffectBase.eFrameType, float>> Record(GameObject go, eEffectType type, float wait, float duration)
    {
        // Each call adds another EffectsPro to the same object, so the Image in the effect-types
        // test ends up with two.
        List<Tuple<EffectBase.eFrameType, float>> frames = new List<Tuple<EffectBase.eFrameType, float>>();
        go.AddComponent<EffectsPro>().StartEffect(type, wait, duration, EffectBase.eAmortissement.Linear, (progress, value, previous, frame) =>
        {
            frames.Add(Tuple.Create(frame, value));
            // Returning true lets the effect keep running; the JustProcess test below relies on
            // false stopping it.
            return true;
        });
        // The 0.2 s past wait + duration leaves room for the End frame to be recorded.
        Run(wait + duration + 0.2f);
        return frames;
    }

    static void AssertFrames(List<Tuple<EffectBase.eFrameType, float>> frames, float first, float end)
    {
        // Expects exactly one Middle frame, a First frame carrying the start value and an End
        // frame carrying the end value.
        Assert.Equal(Tuple.Create(EffectBase.eFrameType.First, first), frames[0]);
        Assert.Single(frames, f => f.Item1 == EffectBase.eFrameType.Middle);
        Assert.Equal(Tuple.Create(EffectBase.eFrameType.End, end), frames[frames.Count - 1]);
        for (int i = 1; i < frames.Count; i++)
            Assert.True(Math.Sign(end - first) * (frames[i].Item2 - frames[i - 1].Item2) > 0);
    }

    [Fact]
    public void EachEffectTypeGivesItsValuesAndFrames()
    {
        GameObject image = new GameObject("Image", typeof(Image));
        AssertFrames(Record(image, eEffectType.FadeIn, 0, 0.3f), 0, 1);
        // Beyond the frames, the effect must leave the Image's colour alpha at the end value.
        Assert.Equal(1, image.GetComponent<Image>().color.a);
        AssertFrames(Record(image, eEffectType.FadeOut, 0, 0.3f), 1, 0);
        Assert.Equal(0, image.GetComponent<Image>().color.a);

        List<Tuple<EffectBase.eFrameType, float>> counted = Record(new GameObject("Count"), eEffectType.JustCount, 0.5f, 0.3f);
        AssertFrames(counted, 0, 1);
        // This effect has a 0.5 s wait before its 0.3 s run; the whole recording must come to
        // between 9 and 12 frames.
        Assert.InRange(counted.Count, 9, 12);

        int calls = 0;
        float elapsed = 0;
        new GameObject("Process").AddComponent<EffectsPro>().StartEffect(eEffectType.JustProcess, 1, EffectBase.eAmortissement.Linear, (progress, value, previous, frame) =>
        {
            calls++;
            elapsed = value;
            // Returning false stops the effect. The first non-End call with a value of 0.5 or more
            // is therefore the last, which puts elapsed between 0.5 and 0.6.
            return frame == EffectBase.eFrameType.End || value < 0.5f;
        });
        Run(1f);
        Assert.InRange(elapsed, 0.5f, 0.6f);
        int atEnd = calls;
        Run(0.5f);
        // No call may come after the stop, even over another half second.
        Assert.Equal(atEnd, calls);
    }

    [Theory]
    [InlineData(0f, eEffectType.CrossFadeAB, 1f)]
    [InlineData(1f, eEffectType.CrossFadeBA, 0f)]
    [InlineData(0.5f, eEffectType.CrossFadeAB, 1f)]
    [InlineData(0.5f, eEffectType.CrossFadeBA, 0f)]
    public void ACrossFadeMovesPowerSmoothlyToItsEndWithinTheDuration(float from, eEffectType type, float to)
    {
        GameObject go = new GameObject("CrossFade");
        Material material = new Material();
        // The cases starting at 0.5 show the cross-fade moves from the material's current _Power
        // rather than from a fixed start.
        material.SetFloat("_Power", from);
        go.AddComponent<Renderer>().sharedMaterial = material;
        bool ended = false;
        go.AddComponent<EffectsPro>().StartEffect(type, 1f, EffectBase.eAmortissement.Linear, (progress, value, previous, frame) =>
        {
            ended |= frame == EffectBase.eFrameType.End;
            return true;
        });
        float last = from;
        // The loop stops as soon as the End frame is seen; the asserts below then require that it
        // came within 31 frames and landed exactly on the target.
        for (int i = 0; i < 31 && !ended; i++)
        {
            Engine.Frame();
            float power = material.GetFloat("_Power");
            // No frame may move _Power by more than 0.05 or past either end. Going from 0 to 1
            // therefore takes at least 20 frames, within the 31 allowed.
            Assert.InRange(Math.Abs(power - last), 0, 0.05f);
            Assert.InRange(power, Math.Min(from, to), Math.Max(from, to));
            last = power;
        }
        Assert.True(ended);
        Assert.Equal(to, material.GetFloat("_Power"));
    }

    [Fact]
    public void ATaskChainCallsBackOnceAllItsEffectsHaveEndedAndAKilledOneNever()
    {
        EffectsPro effects = new GameObject("Chain").AddComponent<EffectsPro>();
        int ends = 0, killedEnds = 0;
        effects.CreateTaskEffect("Chain");
        effects.AddEffectOnTask("Chain", "Court", eEffectType.JustCount, 0, 0.2f, EffectBase.eAmortissement.Linear, null);
        // "Long" waits 0.2 s and runs 0.4 s, so it ends near 0.6 s, after "Court" at 0.2 s. At 0.3
        // s the chain is unfinished; by 0.9 s it has called back once.
        effects.AddEffectOnTask("Chain", "Long", eEffectType.JustCount, 0.2f, 0.4f, EffectBase.eAmortissement.Linear, null);
        effects.StartTaskEffect("Chain", () => ends++);
        effects.CreateTaskEffect("Killed");
        effects.AddEffectOnTask("Killed", "Long", eEffectType.JustCount, 0, 0.4f, EffectBase.eAmortissement.Linear, null);
        effects.StartTaskEffect("Killed", () => killedEnds++);
        Run(0.3f);
        // "Killed" is stopped at 0.3 s, before its 0.4 s effect ends, and its callback must never
        // fire.
        effects.KillTaskEffect("Killed");
        Assert.Equal(0, ends);
        Run(0.6f);
        Assert.Equal(1, ends);
        Assert.Equal(0, killedEnds);
    }

    // A main task whose subtasks end on these frames
    static void Task(string id, params int[] lastFrames)
    {
        AsynchronousTaskManager.CreateMainTask(id);
        for (int i = 0; i < lastFrames.Length; i++)
        {
            // Copying into a local gives each lambda its own end frame; capturing i would make
            // every lambda read the loop counter's final value.
            int last = lastFrames[i];
            // Each subtask "S"+index keeps running until the frame value passed to it reaches its
            // end frame, then terminates.
            AsynchronousTaskManager.AddSubTask(id, "S" + i, (s, frame, t, d) => frame >= last ? AsynchronousTaskManager.eSubTaskReturn.Terminate : AsynchronousTaskManager.eSubTaskReturn.ContinuToExecute, null);
        }
    }

    [Fact]
    public void AMainTaskCallsBackOnceAllItsSubTasksHaveEndedHoweverTheyEnd()
    {
        int ends = 0;
        // asked to end after it has ended
        Task("Ended", 1, 6);
        AsynchronousTaskManager.StartMainTask("Ended", id => ends++);
        Run(0.1f);
        // S0 ended on frame 1, so this request targets a finished subtask. The main task must
        // still call back exactly once, when S1 ends at frame 6.
        AsynchronousTaskManager.AskToTerminateSubTask("Ended", "S0");
        Run(0.3f);
        Assert.Equal(1, ends);

        // killed, then created again before the next update, started at once or a frame later
        for (int late = 0; late < 2; late++)
        {
            Task("Again", 100);
            // The +10 callback belongs to a task killed below. The final count of 3 (1 from
            // "Ended" plus 1 per loop pass) proves it never fires.
            AsynchronousTaskManager.StartMainTask("Again", id => ends += 10);
            Run(0.1f);
            AsynchronousTaskManager.KillMainTask("Again");
            // The task is rebuilt under the same id with a 2-frame subtask. The second pass runs
            // one frame before starting it, to cover both timings.
            Task("Again", 2);
            if (late == 1)
                Engine.Frame();
            AsynchronousTaskManager.StartMainTask("Again", id => ends++);
            Run(0.2f);
        }
        Assert.Equal(3, ends);

        // a subtask that adds another to its own task
        bool other = false;
        AsynchronousTaskManager.CreateMainTask("Adds");
        AsynchronousTaskManager.AddSubTask("Adds", "A", (s, frame, t, d) =>
        {
            // A subtask adds C to its own task while it runs. B still runs on the first frame, and
            // the task still ends once, taking ends to 4.
            AsynchronousTaskManager.AddSubTask("Adds", "C", (s2, f2, t2, d2) => AsynchronousTaskManager.eSubTaskReturn.Terminate, null);
            return AsynchronousTaskManager.eSubTaskReturn.Terminate;
        }, null);
        AsynchronousTaskManager.AddSubTask("Adds", "B", (s, frame, t, d) => { other = true; return AsynchronousTaskManager.eSubTaskReturn.Terminate; }, null);
        AsynchronousTaskManager.StartMainTask("Adds", id => ends++);
        Engine.Frame();
        Assert.True(other);
        Run(0.2f);
        Assert.Equal(4, ends);
    }

    [Fact]
    public void AKilledEffectCallsNoMore()
    {
        EffectsPro effects = new GameObject("Kill").AddComponent<EffectsPro>();
        int calls = 0;
        EffectBase effect = effects.StartEffect(eEffectType.JustCount, 1f, EffectBase.eAmortissement.Linear, (p, v, pp, f) => { calls++; return true; });
        Run(0.2f);
        // Once killed, the effect must make no more callbacks, even though its 1 s duration is not
        // yet over.
        effects.KillEffect(effect);
        int before = calls;
        Run(1.5f);
        Assert.Equal(before, calls);
    }

    [Fact]
    public void TheLayoutHelpersFollowTheirChildren()
    {
        GameObject content = new GameObject("Content", typeof(RectTransform), typeof(ExpandLikeChild));
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 10);
        content.GetComponent<ExpandLikeChild>().expandVerticaly = true;
        // Only vertical expansion is on, with 20 added. The content keeps its width of 500, and
        // its height becomes the layout's height plus 20.
        content.GetComponent<ExpandLikeChild>().addVerticaly = 20;
        GameObject layout = new GameObject("Layout", typeof(RectTransform), typeof(ExpandLikeChildsBound));
        layout.transform.SetParent(content.transform);
        foreach (float y in new[] { 0f, -150f, -300f })
        {
            GameObject item = new GameObject("Item", typeof(RectTransform));
            item.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 150);
            // Three 400×150 items at y 0, -150 and -300 stack into bounds of 400×450, so the
            // content is expected at 500×470.
            item.GetComponent<RectTransform>().anchoredPosition = new Vector2(10, y);
            item.transform.SetParent(layout.transform);
        }
        // The content's size comes from the layout's, which comes from the items, so two frames
        // are run before the checks.
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(new Vector2(400, 450), UITools.GetSize(layout));
        Assert.Equal(new Vector2(500, 470), UITools.GetSize(content));
    }
}
