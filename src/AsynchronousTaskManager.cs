/*
 * Runs named groups of per-frame callbacks from a single lazily created GameObject whose Update
 * drives everything. Callers create a main task by id, add sub-tasks with a per-frame function and
 * a data object, then start the task with a completion callback. The static dictionary and list
 * hold the same cMainItem objects: the dictionary finds a task by id, and the list is walked and
 * trimmed. Each frame, every started main task runs its sub-tasks, either all together or one at a
 * time, and turns their return codes into sub-task states. When none are left, the completion
 * callback fires and the task is dropped from both collections.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



// ---------------------------------------------------------------------------------------
// Permet de créer des tâches asynchrones.
// Les taches sont composé de sous-tâches qui seront jouées en parallèle et automatiquement terminées quand elle ne rappelle plus le callback.
//
// Création de de l'élément principal.
// CreateMainTask (string mainId);
//
// AddSubTask (string mainId, string subId, perFrameCb.... , data);
//              perFrameCb :
//              -> return 0 : continue.
//              -> return 1 : end SubTask
//              -> return 2 : mais on a plus besoin du callback.
// ---------------------------------------------------------------------------------------



public class AsynchronousTaskManager : MonoBehaviour
{
    // ---------------------------------------------------------------------------------------
    public enum eItemState
    {
        /// <summary>
        /// Only Processing tasks run their sub-tasks. Terminate makes the manager drop the item on
        /// its next sweep, and CreateMainTask can put a terminated item back to NotStarted.
        /// </summary>
        NotStarted = 0,
        Processing,
        Terminate
    };

    /// <summary>
    /// ContinuToExecute calls the callback again next frame. Terminate finishes the sub-task and
    /// counts it done. StopCallbackButNotTerminate stops the calls, but the sub-task still counts
    /// as unfinished, so its main task cannot complete until AskToTerminateSubTask is used on it.
    /// </summary>
    public enum eSubTaskReturn
    {
        ContinuToExecute = 0,
        Terminate,
        StopCallbackButNotTerminate
    };

    // ---------------------------------------------------------------------------------------
    public class cSubItem
    {
        /// <summary>
        /// Processing calls the callback each frame, and ProcessingButNoCallCallbackEachFrame only
        /// advances the counters. AskToTerminate makes the next Process return Terminate. Terminate
        /// means the sub-task is already counted off in remainingToProcess and is skipped by its
        /// main task.
        /// </summary>
        public enum eState
        {
            Processing = 0,
            ProcessingButNoCallCallbackEachFrame,
            Terminate,
            AskToTerminate,
        };

        public String id;
        public eState terminateState;
        /// <summary>
        /// Called with the sub-task itself, the 1-based frame count, the time accumulated before
        /// this frame, and the caller's data object.
        /// </summary>
        Func<cSubItem, int, float, object, eSubTaskReturn> perFrameCb = null;
        object data;
        public float elapsedTime;
        public int frameCounter;

        public cSubItem(String _id, Func<cSubItem, int, float, object, eSubTaskReturn> _perFrameCb, object _data)
        {
            terminateState = eState.Processing;
            id = _id;
            perFrameCb = _perFrameCb;
            data = _data;
            elapsedTime = 0;
            frameCounter = 0;
        }

        /// <summary>
        /// Returns the code that the owning cMainItem acts on this frame. elapsedTime grows by
        /// Time.deltaTime only after the callback, so the first call sees frameCounter 1 and
        /// elapsedTime 0, and the second sees 2 and the first frame's delta.
        /// </summary>
        public eSubTaskReturn Process()
        {
            if (terminateState == eState.Terminate)
            {
                // cMainItem.Process skips Terminate sub-tasks, so it does not reach this branch;
                // returning ContinuToExecute makes the caller's switch do nothing.
                Debug.LogError("Ca ne doit pas arriver...");
                return eSubTaskReturn.ContinuToExecute;
            }
            else if (terminateState == eState.AskToTerminate)
            {
                return eSubTaskReturn.Terminate;
            }
            else if (perFrameCb != null && terminateState != eState.ProcessingButNoCallCallbackEachFrame)
            {
                frameCounter++;
                eSubTaskReturn ret = perFrameCb(this, frameCounter, elapsedTime, data);
                // The callback may call AskToTerminateSubTask on its own sub-task. That request
                // overrides whatever the callback returned, and elapsedTime is then left
                // unchanged.
                if (terminateState == eState.AskToTerminate)
                {
                    return eSubTaskReturn.Terminate;
                }
                else
                {
                    elapsedTime += Time.deltaTime;
                    return ret;
                }
            }
            else
            {
                // With no callback, or after StopCallbackButNotTerminate, the sub-task only counts
                // frames and time and always reports ContinuToExecute, so it can end only through
                // AskToTerminate.
                frameCounter++;
                elapsedTime += Time.deltaTime;

                return eSubTaskReturn.ContinuToExecute;
            }
        }
    }



    // ---------------------------------------------------------------------------------------
    public class cMainItem
    {
        /// <summary>
        /// Finished sub-tasks stay in here with state Terminate; only ClearAllSubTask removes
        /// entries.
        /// </summary>
        public Dictionary<string, cSubItem> subTasks = new Dictionary<string, cSubItem>();
        public string id;
        public Action<String> callback;
        public bool toDelete;
        /// <summary>
        /// Counts added sub-tasks not yet terminated with a decrement; StopCallbackButNotTerminate
        /// does not lower it.
        /// </summary>
        public int remainingToProcess;
        public eItemState state;

        /// <summary>
        /// Is 1 in consecutive mode and int.MaxValue otherwise: the number of unfinished sub-tasks
        /// Process may run in one frame.
        /// </summary>
        public int maxSubtaskSimultaneously;
        public bool processTaskConsecutively;

        public cMainItem(string _id, bool _processTaskConsecutively)
        {
            id = _id;
            remainingToProcess = 0;
            state = eItemState.NotStarted;
            callback = null;

            processTaskConsecutively = _processTaskConsecutively;
            maxSubtaskSimultaneously = processTaskConsecutively ? 1 : int.MaxValue;
        }

        /// <summary>
        /// Ends the task without calling its completion callback. Clearing the sub-tasks stops any
        /// further per-frame calls, and the manager removes the item on its next sweep.
        /// </summary>
        public void TerminateImmeditaly()
        {
            state = eItemState.Terminate;
            ClearAllSubTask();
        }

        public void SetProcessTaskConsecutively(bool _processTaskConsecutively)
        {
            processTaskConsecutively = _processTaskConsecutively;
            maxSubtaskSimultaneously = processTaskConsecutively ? 1 : int.MaxValue;
        }

        // ---------------------------------------------------------------------------------------
        public void AddSubTask(string subId, Func<cSubItem, int, float, object, eSubTaskReturn> perFrameCb, object data)
        {
            // A duplicate subId is logged and dropped, leaving the first sub-task and the counter
            // unchanged.
            if (subTasks.ContainsKey(subId))
            {
                Debug.LogError("AsynchronousTaskManager AddSubTask subId already exist  !!! : " + subId);
                return;
            }

            subTasks.Add(subId, new cSubItem(subId, perFrameCb, data));
            remainingToProcess++;
        }

        /// <summary>
        /// With decrementProcessCounter true, the sub-task counts as finished and is skipped from
        /// then on. With false, it stays counted and keeps being processed, but without its
        /// callback.
        /// </summary>
        public void TerminateSubTask(string subId, bool decrementProcessCounter = true)
        {
            if (!subTasks.ContainsKey(subId))
            {
                Debug.LogError("AsynchronousTaskManager TerminateSubTask subId not exist  !!! : " + subId);
                return;
            }

            if (decrementProcessCounter)
            {
                remainingToProcess--;
                subTasks[subId].terminateState = cSubItem.eState.Terminate;
            }
            else
            {
                subTasks[subId].terminateState = cSubItem.eState.ProcessingButNoCallCallbackEachFrame;
            }
        }

        /// <summary>
        /// subId must already exist here, since the dictionary indexer throws for an unknown key.
        /// The change takes effect at the sub-task's next Process.
        /// </summary>
        public void AskToTerminateSubTask(string subId)
        {
            // Deja terminee : deja decomptee
            if (subTasks[subId].terminateState != cSubItem.eState.Terminate)
            {
                subTasks[subId].terminateState = cSubItem.eState.AskToTerminate;
            }
        }

        // ---------------------------------------------------------------------------------------
        public void ClearAllSubTask()
        {
            subTasks.Clear();
            // Resetting the counter along with the dictionary keeps remainingToProcess equal to
            // the number of unfinished entries.
            remainingToProcess = 0;
        }

        // ---------------------------------------------------------------------------------------

        public void Start(Action<String> _callback)
        {
            // Sub-tasks run only from this point on; they may be added before or after, and the
            // callback receives the main id when the task completes.
            state = eItemState.Processing;
            callback = _callback;
        }

        public void Process()
        {
            // ---------------------------
            if (state == eItemState.Processing)
            {
                // Counts the sub-tasks run this frame, including one that just returned Terminate,
                // so completion waits one more frame. Example: a single sub-task ends on frame N,
                // leaving remainingToProcess 0 but concurentCount 1; on frame N+1 it is skipped,
                // the count is 0, and the callback fires.
                int concurentCount = 0;

                // Copie : un callback peut ajouter une sous-tache
                foreach (KeyValuePair<string, cSubItem> subTask in new List<KeyValuePair<string, cSubItem>>(subTasks))
                {
                    // With a limit of 1, only the first unfinished sub-task met in the enumeration
                    // runs, and the next one starts the frame after it terminates. A sub-task
                    // stopped with StopCallbackButNotTerminate still takes the slot.
                    if (subTask.Value.terminateState != cSubItem.eState.Terminate && concurentCount < maxSubtaskSimultaneously)
                    {
                        // call sub process !!!
                        switch (subTask.Value.Process())
                        {
                            case eSubTaskReturn.ContinuToExecute:
                                break;
                            case eSubTaskReturn.Terminate:
                                TerminateSubTask(subTask.Key, true);
                                break;
                            case eSubTaskReturn.StopCallbackButNotTerminate:
                                TerminateSubTask(subTask.Key, false);
                                break;
                        }

                        concurentCount++;
                    }
                }
                // ---------------------------
                if (remainingToProcess == 0 && concurentCount == 0)
                {
                    if (callback != null)
                    {
                        callback(id);
                    }
                    state = eItemState.Terminate;
                }
            }
        }
    };

    // --------------------------------------------------------------------------------------
    public static GameObject mObj = null;
    /// <summary>
    /// Both collections hold the same cMainItem objects, and each add and each removal here touches
    /// both.
    /// </summary>
    public static Dictionary<string, cMainItem> mTaskDic = new Dictionary<string, cMainItem>();
    public static List<cMainItem> mTaskList = new List<cMainItem>();

    // --------------------------------------------------------------------------------------
    public int currentRunningTask;

    // --------------------------------------------------------------------------------------
    void Start()
    {
        Debug.Log("Start AsynchronousTaskManager");
    }

    // --------------------------------------------------------------------------------------
    void Update()
    {
        Process();
    }

    // --------------------------------------------------------------------------------------
    public static void InitIfNecessary()
    {
        // Creates the host object once; its component's Update is what drives all the static
        // processing.
        if (mObj == null)
        {
            mObj = new GameObject("AsynchronousTaskManager");
            mObj.AddComponent<AsynchronousTaskManager>();
        }
    }

    // --------------------------------------------------------------------------------------
    public static void CreateMainTask(string mainId, bool processTaskConsecutively = false)
    {
        InitIfNecessary();

        if (mTaskDic.ContainsKey(mainId))
        {
            Debug.Log("AsynchronousTaskManager CreateMainTask that already exist : " + mainId);

            // A killed task stays in the collections until the next sweep. Reusing its id before
            // then resets it to NotStarted with no sub-tasks instead of adding a new one, and the
            // sweep then keeps it.
            if (mTaskDic[mainId].state == eItemState.Terminate)
            {
                mTaskDic[mainId].ClearAllSubTask();
                mTaskDic[mainId].SetProcessTaskConsecutively(processTaskConsecutively);
                mTaskDic[mainId].state = eItemState.NotStarted;
            }

            // An existing NotStarted task falls through unchanged, keeping its sub-tasks and its
            // previous consecutive setting.
            if(mTaskDic[mainId].state == eItemState.Processing) {
                Debug.LogError("AsynchronousTaskManager CreateMainTask Id already Exist and Processing !!! : " + mainId + "   --> Ignored");
                return;
            }
        }
        else
        {
            Debug.Log("AsynchronousTaskManager CreateMainTask : " + mainId);
            cMainItem newItem = new cMainItem(mainId, processTaskConsecutively);
            mTaskDic.Add(mainId, newItem);
            mTaskList.Add(newItem);
        }
    }


    /// <summary>
    /// The main id must already be created. Starting a task that is already Processing just
    /// replaces its callback.
    /// </summary>
    public static void StartMainTask(string mainId, Action<String> cb)
    {
        InitIfNecessary();
        if (!mTaskDic.ContainsKey(mainId))
        {
            Debug.LogError("AsynchronousTaskManager StartMainTask mainId not exist  !!! : " + mainId);
            return;
        }

        Debug.Log("AsynchronousTaskManager StartMainTask : " + mainId);
        mTaskDic[mainId].Start(cb);
    }

    /// <summary>
    /// Unknown ids are ignored without a log, and the completion callback is not called.
    /// </summary>
    public static void KillMainTask(string mainId)
    {
        if (mTaskDic.ContainsKey(mainId))
        {
            Debug.Log("KilltMainTask : " + mainId);
            mTaskDic[mainId].TerminateImmeditaly();
        }
    }

    /// <summary>
    /// Only marks the tasks; removal happens in the next Process sweep, so the direction of this
    /// loop has no effect.
    /// </summary>
    public static void KillAllTask()
    {
        for (int i = mTaskList.Count - 1; i >= 0; i--)
        {
            mTaskList[i].TerminateImmeditaly();
        }
    }

    public static void AddSubTask(string mainId, string subId, Func<cSubItem, int, float, object, eSubTaskReturn> perFrameCb, object data)
    {
        InitIfNecessary();
        if (!mTaskDic.ContainsKey(mainId))
        {
            Debug.LogError("AsynchronousTaskManager AddSubTask mainId not exist  !!! : " + mainId);
            return;
        }

        mTaskDic[mainId].AddSubTask(subId, perFrameCb, data);
    }

    /// <summary>
    /// Counts the sub-task off at once, unlike AskToTerminateSubTask, which waits for the
    /// sub-task's next Process.
    /// </summary>
    private static void TerminateSubTask(string mainId, string subId)
    {
        InitIfNecessary();
        if (!mTaskDic.ContainsKey(mainId))
        {
            Debug.LogError("AsynchronousTaskManager TerminateSubTask mainId not exist  !!! : " + mainId);
            return;
        }

        mTaskDic[mainId].TerminateSubTask(subId);
    }

    public static void AskToTerminateSubTask(string mainId, string subId)
    {
        InitIfNecessary();
        if (!mTaskDic.ContainsKey(mainId))
        {
            Debug.LogError("AsynchronousTaskManager AskToTerminateSubTask mainId not exist  !!! : " + mainId);
            return;
        }

        mTaskDic[mainId].AskToTerminateSubTask(subId);
    }

    private static void Process()
    {
        mObj.GetComponent<AsynchronousTaskManager>().currentRunningTask = mTaskList.Count;

        // Iter on reversed array...
        for (int i = mTaskList.Count - 1; i >= 0; i--)
        {
            mTaskList[i].Process();
            // Drops tasks that completed this frame or were killed earlier from both collections.
            if (mTaskList[i].state == eItemState.Terminate)
            {
                Debug.Log("Automatic TASK Remove: " + mTaskList[i].id);
                mTaskDic.Remove(mTaskList[i].id);
                mTaskList.RemoveAt(i);
            }
        }
    }
}
