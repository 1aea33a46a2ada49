/*
 * Runs a ball-throwing game as a static state machine. Init caches scene objects and wires the UI
 * buttons, and Process must then be called once per frame to drive the current eState. SetState
 * runs OnExitState and OnEnterState, which fade panels, move the camera and reset counters. Button
 * listeners and animation-end callbacks also call SetState, so transitions happen both inside and
 * outside Process. GameInputs turns a mouse drag (or a debug key) into a force and a direction,
 * and Launch hands the ball to physics together with the callbacks that later count throws, hits
 * and target changes. All data lives in static fields, so only one game exists at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Linq;

public class PaperLaunch
{
    /// <summary>
    /// States in the order the flow normally visits them. Explain, both Waiting states and End do
    /// nothing per frame; they are left only when a button, an animation end or a game event calls
    /// SetState.
    /// </summary>
    public enum eState
    {
        Nothing, Explain, WaitingStartTraining, Training, WaitingStartGame, Game, End,
    }

    /// <summary>
    /// Init and ReStart write this directly, without running enter or exit handlers; everywhere
    /// else it changes only through SetState. Nothing makes the next Process call move to Explain.
    /// </summary>
    static eState mState = eState.Nothing;
    /// <summary>
    /// Seconds since the last SetState. It is reset there and advanced at the end of every Process
    /// call, so in Game it measures time spent in that state, which the maturity gauge needs.
    /// </summary>
    static float mElapsedTime = 0;


    public static GameObject mModelBall;
    /// <summary>
    /// Launch point. New balls spawn at its position, its parent carries the yaw set by mouse
    /// aiming, its own local x angle carries the pitch, and its forward vector is the throw
    /// direction.
    /// </summary>
    public static GameObject mStartLaucnh;
    /// <summary>
    /// Helper created by Init as a child of the camera; it is only used to LookAt the aimed point
    /// so its rotation can be copied to the launch point's parent.
    /// </summary>
    public static GameObject mDummy;
    public static GameObject mCorbeille;
    public static Main mMain;
    public static GameObject mCam;
    public static Text mTextDebug;
    public static Text mTextScore;
    public static GameObject mExplain;
    public static GameObject mButtonStartTraining;
    public static GameObject mButtonStartGame;


    public static GameObject mCompteurMaturite;
    public static GameObject mCompteurPerformance;
    public static GameObject mCompteurBalles;
    public static GameObject mTimeDisplay;
    public static GameObject mBlack;
    /// <summary>
    /// Four clock digits, filled one character each from BuildStringTime.
    /// </summary>
    public static Text[] mTextTime = new Text[4];

    public static GameObject mRoot;
    public static GameObject mTargets;
    public static GameObject mCanvas;


    /// <summary>
    /// Drag start data, recorded on each left-button press. mDragging becomes true only if a ball
    /// was waiting at that press, and a release launches only when it is true.
    /// </summary>
    public static Vector2 mPosAtDragStart;
    public static float mTimeAtDragStart;
    public static bool mDragging = false;

    /// <summary>
    /// Counts down only in Game; reaching 0 ends the game.
    /// </summary>
    public static float mGameRemainingTime = 0;

    /// <summary>
    /// Game throws are counted at launch and hits in the success callback; Training uses
    /// mTrainingBallsRemaining instead.
    /// </summary>
    public static int mLaunchCount = 0;
    public static int mSuccesLaunchCount = 0;
    public static int mTrainingBallsRemaining = 0;

    /// <summary>
    /// Gauge values where 1 means a full needle; maturity is not clamped and can exceed 1.
    /// </summary>
    public static float mCurrentPerformance = 0;
    public static float mCurrentMaturite = 0;

    /// <summary>
    /// True while an animated camera move runs; the buttons and GameInputs ignore input during that
    /// time.
    /// </summary>
    public static bool mAnimating = false;

    /// <summary>
    /// Tuning for one target: the impulse scale and the y (yaw) and x (pitch) euler angles used for
    /// an ideal throw, plus how close a drag's mapped force must be to that ideal to snap onto it.
    /// </summary>
    public class cTargetCorbeille
    {
        public GameObject mTarget;
        public float mIdealForce;
        public float mYIdealAngle;
        public float mXIdealAngle;
        public float mAuthorizedDepassementFromIdealSpeedValue;


        public cTargetCorbeille(GameObject target, float idealForce, float yIdealAngle, float xIdealAngle, float authorizedDepassementFromIdealSpeedValue)
        {
            mTarget = target;
            mIdealForce = idealForce;
            mYIdealAngle = yIdealAngle;
            mXIdealAngle = xIdealAngle;
            mAuthorizedDepassementFromIdealSpeedValue = authorizedDepassementFromIdealSpeedValue; 
        }
    }

    /// <summary>
    /// Filled by Init in the listed order; an index into this list is what SetTarget and the hit
    /// cycling in Game use.
    /// </summary>
    public static List<cTargetCorbeille> mTargetList = new List<cTargetCorbeille>();
    public static int mCurrentTargetIndex = 0;
    /// <summary>
    /// Null until the first SetTarget, which reads the previous value to know where an animated
    /// move starts.
    /// </summary>
    public static cTargetCorbeille mCurrentTarget;


    /// <summary>
    /// Every created ball, launched or not. Hits remove their ball here, and RemoveAllBalls
    /// destroys whatever remains.
    /// </summary>
    public static List<GameObject> mBalls = new List<GameObject>();
    /// <summary>
    /// Ball waiting frozen at the launch point; set to null after launch so one ball is thrown only
    /// once.
    /// </summary>
    public static GameObject mCurrentBall;


    /// <summary>
    /// Invoked when End's camera move finishes, with (performance, hit count, maturity).
    /// </summary>
    public static System.Action<float, int, float> mCallbackEndGame;

    /// <summary>
    /// Must run before Process or any other method. It resolves the scene under GAME/Root by fixed
    /// child names and paths and registers the button listeners.
    /// </summary>
    public static void Init(GameObject boule, GameObject startLaunch, Main main, GameObject cam, Action<float, int, float> cbEnd)
    {
        mState = eState.Nothing;
        mMain = main;
        mModelBall = boule;
        mCam = cam;
        mStartLaucnh = startLaunch;
        mCallbackEndGame = cbEnd;
        

        // Placed at the camera origin with identity rotation, so its LookAt gives directions
        // measured from the camera position.
        mDummy = new GameObject("Dummy");
        mDummy.transform.SetParent(mCam.transform);
        mDummy.transform.localPosition = Vector3.zero;
        mDummy.transform.localRotation = Quaternion.identity;


        mRoot = GameObject.Find("GAME").transform.FindChild("Root").gameObject;
        mTargets = mRoot.transform.FindChild("Targets").gameObject;
        mCanvas = mRoot.transform.FindChild("Canvas").gameObject;

        // Each row gives force, yaw, pitch and snap tolerance. List order sets the order in which
        // targets follow each other, and the last two rows get a wider snap window (0.09 instead
        // of 0.06).
        mTargetList.Add(new cTargetCorbeille(mTargets.transform.FindChild("Target04").gameObject, 0.37f, 4.89f, -39, 0.06f));
        mTargetList.Add(new cTargetCorbeille(mTargets.transform.FindChild("Target02").gameObject, 0.381f, -9, -44, 0.06f));
        mTargetList.Add(new cTargetCorbeille(mTargets.transform.FindChild("Target01").gameObject, 0.46f, 0, -39, 0.06f));
        mTargetList.Add(new cTargetCorbeille(mTargets.transform.FindChild("Target03").gameObject, 0.47f, -10.5f, -39, 0.06f));
        mTargetList.Add(new cTargetCorbeille(mTargets.transform.FindChild("Target05").gameObject, 0.493f, -8.4f, -39, 0.09f));
        mTargetList.Add(new cTargetCorbeille(mTargets.transform.FindChild("Target06").gameObject, 0.55f, -9.6f, -39, 0.09f));


        mCorbeille = mRoot.transform.FindChild("RootCorbeille").gameObject;


        mTextDebug = mCanvas.transform.FindChild("TextDebug").GetComponent<Text>();
        mTextScore = mCanvas.transform.FindChild("Top/Compteur_balles/Text").GetComponent<Text>();

        mTimeDisplay = mCanvas.transform.FindChild("Top/Time").gameObject;
        mTextTime[0] = mCanvas.transform.FindChild("Top/Time/Text1").GetComponent<Text>();
        mTextTime[1] = mCanvas.transform.FindChild("Top/Time/Text2").GetComponent<Text>();
        mTextTime[2] = mCanvas.transform.FindChild("Top/Time/Text3").GetComponent<Text>();
        mTextTime[3] = mCanvas.transform.FindChild("Top/Time/Text4").GetComponent<Text>();



        mCompteurMaturite = mCanvas.transform.FindChild("Top/Compteur_maturite").gameObject; 
        mCompteurPerformance = mCanvas.transform.FindChild("Top/Compteur_performance").gameObject; 
        mCompteurBalles = mCanvas.transform.FindChild("Top/Compteur_balles").gameObject;
        mBlack = mCanvas.transform.FindChild("Black").gameObject;
        // Black overlay starts hidden; later states fade it in and out to cover phase changes.
        mBlack.SetActive(false);


        mTextDebug.text = string.Empty;
        mTextScore.text = "0";

        mButtonStartTraining = mCanvas.transform.FindChild("ButtonStartTraining").gameObject;
        mButtonStartTraining.SetActive(false);

        mButtonStartGame = mCanvas.transform.FindChild("ButtonStartGame").gameObject;
        mButtonStartGame.SetActive(false);

        mExplain = mCanvas.transform.FindChild("Explain").gameObject;
        mExplain.SetActive(false);
        // All three buttons ignore clicks while mAnimating, so no transition can start in the
        // middle of a camera move. The Explain panel itself acts as the button that leads on to
        // WaitingStartTraining.
        mExplain.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (mAnimating)
            {
                return;
            }
            SetState(eState.WaitingStartTraining);
        });

        mButtonStartTraining.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (mAnimating)
            {
                return;
            }
            SetState(eState.Training);
        });

        mButtonStartGame.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (mAnimating)
            {
                return;
            }
            SetState(eState.Game);
        });
    


        // Debug button that toggles the active state of the SimplyOffice child under Root.
        mCanvas.transform.FindChild("Debug/ButtonHide3D").GetComponent<Button>().onClick.AddListener(() =>
        {
            bool visible = !mRoot.transform.FindChild("SimplyOffice").gameObject.activeSelf;
            mRoot.transform.FindChild("SimplyOffice").gameObject.SetActive(visible);
        });
    }

    /// <summary>
    /// Returns to Nothing without running exit handlers, so the next Process enters Explain again.
    /// It also swaps the gauge sprites for the given language suffix.
    /// </summary>
    public static void ReStart(string language, Action<float, int, float> cbEnd)
    {
        mState = eState.Nothing;
        mCallbackEndGame = cbEnd;

        mCompteurPerformance.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/GAME/compteur_performance_" + language);
        mCompteurMaturite.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/GAME/compteur_maturite_" + language);
    }

    public static void UpdateGameIfLanguageChange(string language)
    {
        mCompteurPerformance.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/GAME/compteur_performance_" + language);
        mCompteurMaturite.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/GAME/compteur_maturite_" + language);
    }

    /// <summary>
    /// Call once per frame. Training and Game feed GameInputs different callbacks, and Game also
    /// runs the clock and gauges.
    /// </summary>
    public static void Process()
    {
        switch (PaperLaunch.mState)
        {
            case eState.Nothing:
                // First frame after Init or ReStart.
                SetState(eState.Explain);
                break;

            case eState.Explain:
                {
                    
                }
                break;

            case eState.WaitingStartTraining:
                {
                    
                }
                break;

            case eState.Training:
                {
                    GameInputs(
                        (ball) =>
                        {
                            // Each Training launch uses up one ball and schedules a replacement
                            // after Settings.DurationBeforeNewBall.
                            mTrainingBallsRemaining--;
                            UITools.Wait(Settings.DurationBeforeNewBall, () =>
                            {
                                // Re-checked when the delay ends, so a late callback places no
                                // ball once the balls have run out or the phase has changed.
                                if (mTrainingBallsRemaining > 0 && GetState() == eState.Training)
                                {
                                    PlaceNewBall();
                                }
                            });
                        },
                        (ball) =>
                        {
                            // Training ends on the first collision of a ball thrown after the
                            // counter reached zero, so the last throw lands before
                            // WaitingStartGame begins.
                            if (mTrainingBallsRemaining <= 0)
                            {
                                SetState(eState.WaitingStartGame);
                            }
                        },
                        (ball) =>
                        {
                            PlaySound_Applause();
                            PlayParticles_Success();
                            // The hit ball is destroyed and dropped from mBalls, which keeps
                            // RemoveAllBalls from handling it again.
                            GameObject.Destroy(ball);

                            if (mBalls.Contains(ball))
                            {
                                mBalls.Remove(ball);
                            }
                        });

                    // During Training the score text shows the balls left.
                    mTextScore.text = string.Empty + mTrainingBallsRemaining;
                }
                break;

            case eState.WaitingStartGame:
                {
                    
                }
                break;

            case eState.Game:
                {
                    // Right mouse button zeroes the clock, which ends the game further down in
                    // this same frame.
                    if (Input.GetMouseButtonDown(1))
                    {
                        mGameRemainingTime = 0;
                    }


                    GameInputs(
                        (ball) =>
                        {
                            // Counted at launch, so a ball still in the air lowers performance
                            // until it scores.
                            mLaunchCount++;
                            UITools.Wait(Settings.DurationBeforeNewBall, () =>
                            {
                                if (GetState() == eState.Game)
                                {
                                    PlaceNewBall();
                                }
                            });
                        },

                        (ball) =>
                        {

                        },

                        (ball) =>
                        {
                            Debug.Log("SUCESS");
                            PlaySound_Applause();
                            PlayParticles_Success();
                            GameObject.Destroy(ball);
                            if (mBalls.Contains(ball))
                            {
                                mBalls.Remove(ball);
                            }

                            // Each hit moves to the next target and wraps around: with six
                            // targets, index 5 becomes 6 and then 0. A forceTarget of 0 or more
                            // pins the target to that index instead.
                            mCurrentTargetIndex++;
                            if (mCurrentTargetIndex >= mTargetList.Count)
                            {
                                mCurrentTargetIndex = 0;
                            }

                            if (mMain.forceTarget >= 0)
                            {
                                mCurrentTargetIndex = mMain.forceTarget;
                            }

                            // Animates mCorbeille from the old target to the new one.
                            SetTarget(mCurrentTargetIndex, true, null);

                            mSuccesLaunchCount++;
                        });


                    // When avoidTime is set, the clock does not move.
                    if (!mMain.avoidTime)
                    {
                        mGameRemainingTime -= Time.deltaTime;
                    }
                    // Clamped and ended. The rest of this case still runs this frame, so the clock
                    // shows 0000 and the gauges get their final values.
                    if (mGameRemainingTime <= 0)
                    {
                        mGameRemainingTime = 0;
                        SetState(eState.End);
                    }

                    // Example: 125.7 s gives min 2 and sec 5, so "0205" fills the four digits in
                    // order.
                    string strTime = BuildStringTime(mGameRemainingTime);
                    mTextTime[0].text = strTime[0].ToString();
                    mTextTime[1].text = strTime[1].ToString();
                    mTextTime[2].text = strTime[2].ToString();
                    mTextTime[3].text = strTime[3].ToString();

                    mTextScore.text = string.Empty + mSuccesLaunchCount;

                    // Keeps its previous value until the first launch. Example: 3 hits out of 4
                    // launches gives 0.75.
                    if (mLaunchCount > 0)
                    {
                        mCurrentPerformance = (float) mSuccesLaunchCount / mLaunchCount;
                    }

                    // Maturity is launches divided by (rate × seconds in Game). Example: a rate of
                    // 0.5 over 20 s gives 10, so 5 launches give 0.5. The elapsed > 0 check avoids
                    // dividing by zero on the first frame after SetState resets the timer.
                    if (mElapsedTime > 0)
                    {
                        float maxLaunchForBestMaturite = Settings.LaunchCountPerSecondForBestMaturite * mElapsedTime;
                        mCurrentMaturite = mLaunchCount / maxLaunchForBestMaturite;
                    }

                    // Needles turn from 0 to -232 degrees. Mathf.Lerp clamps t to [0,1], so 0.75
                    // gives -174 and any maturity above 1 stops at -232.
                    mCompteurPerformance.transform.GetChild(0).localEulerAngles = new Vector3(0, 0, Mathf.Lerp(0,-232, mCurrentPerformance));
                    mCompteurMaturite.transform.GetChild(0).localEulerAngles = new Vector3(0, 0, Mathf.Lerp(0,-232, mCurrentMaturite));
                }
                break;

            case eState.End:
                {
                    
                }
                break;
        }

        // Added after the switch, so a state entered during this frame already starts with one
        // deltaTime.
        mElapsedTime += Time.deltaTime;
    }


    public static void PlaySound_Applause()
    {
        // Looks up the audio source by path on every call.
        mRoot.transform.FindChild("Sounds/SoundApplause").GetComponent<AudioSource>().Play();   
    }

    public static void PlayParticles_Success()
    {
        mRoot.transform.FindChild("RootCorbeille/Fireline").GetComponent<ParticleSystem>().Play();
    }

    /// <summary>
    /// Destroys every tracked ball, including one still waiting at the launch point.
    /// </summary>
    public static void RemoveAllBalls()
    {
        
        foreach (var it in mBalls)
        { 
            GameObject.Destroy(it);
        }

        mBalls.Clear();
    }

    /// <summary>
    /// Reads this frame's input. cbLaunch runs just before a throw with the ball about to go; the
    /// other two callbacks are handed to Launch for that ball. Any early return for mAnimating
    /// skips the remaining checks this frame.
    /// </summary>
    public static void GameInputs(Action<GameObject> cbLaunch, Action<GameObject> cbOnFirstCollision, Action<GameObject> cbOnSucess)
    {
        if(Input.GetKeyDown(KeyCode.A))
        {
            if (mAnimating)
            {
                return;
            }

            // Debug key A spawns a ball and makes it current; a ball that was already waiting
            // stays in mBalls.
            PlaceNewBall();
        }

        if (Input.GetKeyDown(KeyCode.Space) && mCurrentBall != null)
        {
            if (mAnimating)
            {
                return;
            }

            // Debug throw with Space uses mMain's speed and angles, which SetTarget fills with the
            // current target's ideals. It sets both yaw and pitch, overriding the mouse aim.
            float force = mMain.speedForDebug;
            mStartLaucnh.transform.parent.transform.localEulerAngles = new Vector3(0, mMain.yAngleForDebug, 0);
            mStartLaucnh.transform.localEulerAngles = new Vector3(mMain.xAngleForDebug, 0, 0);

            if (cbLaunch != null)
            {
                cbLaunch(mCurrentBall);
            }

            Launch( force, mStartLaucnh.transform.forward, cbOnFirstCollision, cbOnSucess);

            mCurrentBall = null;
        }

        // While the left button is held, aiming runs. The mouse is projected into the world at
        // depth 1, its camera-space y is dropped so only left-right direction remains, the dummy
        // looks at that point, and the launch point's parent copies the resulting rotation. This
        // runs even when no ball is waiting.
        if (Input.GetMouseButton(0))
        {
            Debug.DrawLine(mDummy.transform.position, mDummy.transform.position + mDummy.transform.forward * 3, Color.red);
            var turn = Input.mousePosition;
            turn.z = 1;
            var pos = mCam.GetComponent<Camera>().ScreenToWorldPoint(turn);
            var posInCam = mCam.transform.InverseTransformPoint(pos);
            posInCam.y = 0;
            Debug.DrawLine(mDummy.transform.position, mCam.transform.TransformPoint(posInCam), Color.green);
            Debug.DrawLine(mDummy.transform.position, pos, Color.blue);

            mDummy.transform.LookAt(mCam.transform.TransformPoint(posInCam));
            mStartLaucnh.transform.parent.transform.rotation = mDummy.transform.rotation;
        }



        if (Input.GetMouseButtonDown(0))
        {
            if (mAnimating)
            {
                return;
            }

            // A drag only counts if a ball is waiting; the start position and time are recorded
            // either way.
            if (mCurrentBall != null)
            {
                mDragging = true;
            }

            mPosAtDragStart = Input.mousePosition;
            mTimeAtDragStart = Time.time;
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (mAnimating)
            {
                return;
            }

            if (mDragging)
            {
                float duration = Time.time - mTimeAtDragStart;
                float dist = Vector2.Distance(Input.mousePosition, mPosAtDragStart);

                float distReal = dist / Screen.height;

                // Speed is measured in screen heights per second, divided by 6. Example: 540 px on
                // a 1080 px screen gives 0.5; over 0.25 s that is 0.5 / 0.25 / 6 ≈ 0.333.
                float speed = distReal / duration / 6.0f;

                float limit1 = 0.1f;
                float limit2 = 0.6f;
                float limit3 = 0.3f;
                float limit4 = 0.6f;
                float clampSpeed = Mathf.Clamp(speed, limit1, limit2);

                // The clamped speed in [0.1, 0.6] maps linearly onto [0.3, 0.6]. Example: 0.333
                // gives ((0.333 − 0.1) / 0.5) × 0.3 + 0.3 ≈ 0.44.
                float mapped = ((clampSpeed - limit1) / (limit2 - limit1)) * (limit4 - limit3) + limit3;

                float force = mapped;
                // Snaps to the ideal force when close enough. Example: Target01 has ideal 0.46 and
                // tolerance 0.06; |0.44 − 0.46| = 0.02, so the force becomes 0.46.
                if (Mathf.Abs(mapped - mCurrentTarget.mIdealForce) < mCurrentTarget.mAuthorizedDepassementFromIdealSpeedValue)
                {
                    force = mCurrentTarget.mIdealForce;
                }

                mTextDebug.text =
                         "duration=" + duration +
                    "\ndist=" + distReal +
                    "\ndistPix=" + dist +
                    "\nScreenHeight=" + Screen.height +
                    "\nSpeed = " + speed +
                    "\nmappedSpeed=" + mapped;
                Debug.Log("duration=" + duration +
                    "   dist=" + distReal +
                    "   Speed = " + speed +
                    "    mappedSpeed=" + mapped);  

                // Launches only if the drag lasted over 0.02 s and covered over a tenth of the
                // screen height; otherwise the ball stays and only the drag ends. Pitch is forced
                // to the target's ideal x angle, while yaw comes from the mouse aim.
                if (duration > 0.02f && distReal > 0.1f)
                {
                    mStartLaucnh.transform.localEulerAngles = new Vector3(mCurrentTarget.mXIdealAngle, 0, 0);

                    if (cbLaunch != null)
                    {
                        cbLaunch(mCurrentBall);
                    }
                    Launch(force, mStartLaucnh.transform.forward, cbOnFirstCollision, cbOnSucess);

                    mCurrentBall = null;
                } 

                mDragging = false;
            }
        }
    }

    /// <summary>
    /// The new frozen ball becomes the waiting ball at the launch point.
    /// </summary>
    public static void PlaceNewBall()
    {
        mCurrentBall = CreateNewBall();
        mCurrentBall.transform.position = mStartLaucnh.transform.position;
    }

    public static GameObject CreateNewBall()
    {
        Debug.Log("Create Neww Ball");

        GameObject ballInstance = (GameObject) GameObject.Instantiate(mModelBall);
        ballInstance.SetActive(true);
        Rigidbody rigidBody = ballInstance.GetComponent<Rigidbody>();
        // FreezeAll keeps the ball hanging at the launch point, unaffected by gravity, until
        // Launch lifts the constraints.
        rigidBody.constraints = RigidbodyConstraints.FreezeAll;

        ballInstance.transform.position = mStartLaucnh.transform.position;

        ballInstance.SetActive(true);
        mBalls.Add(ballInstance);


        return ballInstance;
    }

    /// <summary>
    /// Needs mCurrentBall to be set. The callbacks are stored on the ball's Paper component, so
    /// each ball keeps the callbacks of the phase it was thrown in.
    /// </summary>
    public static void Launch(float force, Vector3 dir, Action<GameObject> cbOnFirstCollision, Action<GameObject> cbOnSucess)
    {
        Rigidbody rigidBody = mCurrentBall.GetComponent<Rigidbody>();
        rigidBody.constraints = RigidbodyConstraints.None;
        mCurrentBall.GetComponent<Paper>().cbOnFirstCollision = cbOnFirstCollision;
        mCurrentBall.GetComponent<Paper>().cbOnSucess = cbOnSucess;

        Vector3 dirN = dir.normalized;
        Debug.Log("Apply Force " + dirN * mMain.forceFactor * force);
        // Impulse = normalized direction × forceFactor × force, so a drag force in [0.3, 0.6]
        // scales the throw linearly.
        rigidBody.AddForce(dirN * mMain.forceFactor * force, ForceMode.Impulse);
    }


    /// <summary>
    /// Minutes and seconds are truncated and each padded to two digits. Example: 59.9 gives "0059".
    /// </summary>
    public static string BuildStringTime(float time)
    {
        int min = (int)(time / 60);
        int sec = (int)(time - min * 60);

        return (min < 10 ? "0" : string.Empty) + min + (sec < 10 ? "0" : string.Empty) + sec;
    }



    /// <summary>
    /// Makes entry index current and copies its ideals into mMain's debug fields, which the Space
    /// throw reads. It then moves mCorbeille there, either animated or at once. posOrig is captured
    /// before the switch: the previous target's position, or the world origin if there was none.
    /// </summary>
    public static void SetTarget(int index, bool anim, Action cbEnd)
    {
        Vector3 posOrig = mCurrentTarget != null ? mCurrentTarget.mTarget.transform.position : Vector3.zero;
        mCurrentTarget = mTargetList[index];

        mMain.xAngleForDebug = mCurrentTarget.mXIdealAngle;
        mMain.yAngleForDebug = mCurrentTarget.mYIdealAngle;
        mMain.speedForDebug = mCurrentTarget.mIdealForce;

        if (anim)
        {
            Vector3 posDest = mCurrentTarget.mTarget.transform.position;

            GameObject whoIsAnimated = mCurrentTarget.mTarget;
            EffectsPro effPro = whoIsAnimated.GetComponent<EffectsPro>();
            if (effPro == null)
            {
                effPro = whoIsAnimated.AddComponent<EffectsPro>();
            }

            // Counts from 0 to 1 with SmoothInOut easing on an EffectsPro hosted by the target's
            // GameObject, adding that component on first use. Normal frames only lerp the
            // position; the rotation is applied on the End frame, so it jumps at the finish.
            effPro.StartEffect(
                    eEffectType.JustCount,
                    0,
                    1,
                    EffectBase.eAmortissement.SmoothInOut,
                    (progress, value, previousProgress, type) =>
                    {
                        if (type == EffectBase.eFrameType.Normal)
                        {
                            Vector3 pos = Vector3.Lerp(posOrig, posDest, value);

                            mCorbeille.transform.position = pos;
                        }

                        if (type == EffectBase.eFrameType.End)
                        {
                            mCorbeille.transform.position = posDest;
                            mCorbeille.transform.rotation = whoIsAnimated.transform.rotation;


                            if (cbEnd != null)
                            {
                                cbEnd();
                            }
                        }

                        return true;
                    });
        }
        else {
            mCorbeille.transform.position = mCurrentTarget.mTarget.transform.position;
            mCorbeille.transform.rotation = mCurrentTarget.mTarget.transform.rotation;

            if (cbEnd != null)
            {
                cbEnd();
            }
        }
    }


    /// <summary>
    /// Wrapper for the reverse move, from the game marker to the init marker.
    /// </summary>
    public static void PlaceCameraOnInitPos(bool anim, Action cbEnd)
    {
        PlaceCameraOnGamePos(anim, true, cbEnd);
    }

    /// <summary>
    /// Wrapper for the forward move, from the init marker to the game marker.
    /// </summary>
    public static void PlaceCameraOnGamePos(bool anim, Action cbEnd)
    {
        PlaceCameraOnGamePos(anim, false, cbEnd);
    }

    /// <summary>
    /// The animated move starts from the opposite marker, not from where the camera currently is.
    /// It sets mAnimating until the End frame and hosts the effect on mCurrentTarget's GameObject,
    /// so a target must be set first. The non-animated path snaps the camera and leaves mAnimating
    /// alone.
    /// </summary>
    public static void PlaceCameraOnGamePos(bool anim, bool inverse, Action cbEnd)
    {
        GameObject posInit = mRoot.transform.FindChild("CameraInitPos").gameObject;
        GameObject posGame = mRoot.transform.FindChild("CameraGamePos").gameObject;

        Vector3 posOrig = inverse ? posGame.transform.position : posInit.transform.position;
        Vector3 posDest = inverse ? posInit.transform.position : posGame.transform.position;

        Quaternion rotOrig = inverse ? posGame.transform.rotation : posInit.transform.rotation;
        Quaternion rotDest = inverse ? posInit.transform.rotation : posGame.transform.rotation;
        if (anim)
        {
            mAnimating = true;
            GameObject whoIsAnimated = mCurrentTarget.mTarget;
            EffectsPro effPro = whoIsAnimated.GetComponent<EffectsPro>();
            if (effPro == null)
            {
                effPro = whoIsAnimated.AddComponent<EffectsPro>();
            }

            effPro.StartEffect(
                    eEffectType.JustCount,
                    0,
                    1, 
                    EffectBase.eAmortissement.SmoothInOut,
                    (progress, value, previousProgress, type) =>
                    {
                        if (type == EffectBase.eFrameType.Normal)
                        {
                            Vector3 pos = Vector3.Lerp(posOrig, posDest, value);
                            Quaternion rot = Quaternion.Lerp(rotOrig, rotDest, value);
                            mCam.transform.position = pos;
                            mCam.transform.rotation = rot;
                        }

                        if (type == EffectBase.eFrameType.End)
                        {
                            mCam.transform.position =posDest;
                            mCam.transform.rotation = rotDest;


                            mAnimating = false;
                            if (cbEnd != null)
                            {
                                cbEnd();
                            }
                        }

                        return true;
                    });
        }
        else
        {
            mCam.transform.position =posDest;
            mCam.transform.rotation = rotDest;
            if (cbEnd != null)
            {
                cbEnd();
            }
        }
    }


    /// <summary>
    /// Setting the same state again is ignored with a warning. The order is exit, assign, enter,
    /// then reset mElapsedTime. Enter handlers can reach SetState again through fade or animation
    /// callbacks.
    /// </summary>
    public static void SetState(eState st)
    {
        if (mState == st)
        {
            Debug.LogWarning("SetState avec meme state: " + st);
            return;
        }

        Debug.Log("SetState : " + st);
        OnExitState(mState);
        mState = st;
        OnEnterState(st);

        mElapsedTime = 0;
    }

    /// <summary>
    /// No exit work is done for any state; the switch only has an empty Nothing case.
    /// </summary>
    public static void OnExitState(eState exitedState)
    {
        switch (exitedState)
        {
            case eState.Nothing:
                {
                    
                }
                break;
        }
    }


    public static void OnEnterState(eState enteredState)
    {
        switch (enteredState)
        {
            case eState.Nothing:
                {
                    
                }
                break;

            case eState.Explain:
                {
                    // The camera snaps without animation, so Explain needs no current target yet.
                    UITools.ShowFadingAnimated(mExplain, true, Settings.PageFadeDuration, null);

                    PlaceCameraOnInitPos(false, null);
                }
                break;

            case eState.WaitingStartTraining:
                {
                    // Clears balls and fades the black overlay in while Explain fades out. The end
                    // of that fade goes straight to Training, so this state lasts one fade.
                    RemoveAllBalls();


                    UITools.ShowFadingAnimated(mBlack, true, Settings.PageFadeDuration, null);
                    UITools.ShowFadingAnimated(mExplain, false, Settings.PageFadeDuration, ()=> {

                        SetState(eState.Training);
                    });
                }
                break;

            case eState.Training:
                {
                    // Resets the ball counter from Settings and fades in the HUD. The animated
                    // camera move needs mCurrentTarget, which is why SetTarget runs before it. The
                    // first ball is placed only when the camera arrives, and the gauges and clock
                    // are reset to zero.
                    mTrainingBallsRemaining = Settings.TrainingBalls;
                    mTextScore.text = string.Empty + mTrainingBallsRemaining;

                    UITools.ShowFadingAnimated(mBlack, false, Settings.PageFadeDuration, null);
                    UITools.ShowFadingAnimated(mCompteurBalles, true, Settings.PageFadeDuration, null);
                    UITools.ShowFadingAnimated(mCompteurMaturite, true, Settings.PageFadeDuration, null);
                    UITools.ShowFadingAnimated(mCompteurPerformance, true, Settings.PageFadeDuration, null);
                    UITools.ShowFadingAnimated(mTimeDisplay, true, Settings.PageFadeDuration, null);
                    SetTarget(0, false, null);


                    PlaceCameraOnGamePos(true, () =>
                    {
                        PlaceNewBall();
                    });
                    
                     
                    mCurrentPerformance = 0;
                    mCurrentMaturite = 0;
                    mCompteurPerformance.transform.GetChild(0).localEulerAngles = new Vector3(0, 0, Mathf.Lerp(0, -232, mCurrentPerformance));
                    mCompteurMaturite.transform.GetChild(0).localEulerAngles = new Vector3(0, 0, Mathf.Lerp(0, -232, mCurrentMaturite));
                    mTextTime[0].text = "0";
                    mTextTime[1].text = "0";
                    mTextTime[2].text = "0";
                    mTextTime[3].text = "0";
                    mTextScore.text = "0";
                }
                break;

            case eState.WaitingStartGame:
                {
                    // Clears balls, hides the HUD, shows the start-game button and animates the
                    // camera back. The state then waits for that button.
                    RemoveAllBalls();


                    UITools.ShowFadingAnimated(mBlack, true, Settings.PageFadeDuration, null);
                    UITools.ShowFadingAnimated(mCompteurBalles, false, Settings.PageFadeDuration, null);
                    UITools.ShowFadingAnimated(mCompteurMaturite, false, Settings.PageFadeDuration, null);
                    UITools.ShowFadingAnimated(mCompteurPerformance, false, Settings.PageFadeDuration, null);
                    UITools.ShowFadingAnimated(mTimeDisplay, false, Settings.PageFadeDuration, null);
                    UITools.ShowFadingAnimated(mButtonStartGame, true, Settings.PageFadeDuration, null);


                    PlaceCameraOnInitPos(true, () =>
                    {

                    });
                }
                break;

            case eState.Game:
                { 
                    // Starts at target 0 unless forceTarget pins another, and resets counters and
                    // the clock from Settings.GameDuration. SetTarget runs before the animated
                    // camera move, which needs a target, and the first ball appears when the
                    // camera arrives.
                    mCurrentTargetIndex = 0;
                    if (mMain.forceTarget >= 0)
                    {
                        mCurrentTargetIndex = mMain.forceTarget;
                    }

                    mLaunchCount = 0;
                    mSuccesLaunchCount = 0;

                    mButtonStartTraining.SetActive(false);
                    UITools.ShowFadingAnimated(mButtonStartGame, false, Settings.PageFadeDuration, null);

                    mGameRemainingTime = Settings.GameDuration;
                    mTextScore.text = string.Empty + mSuccesLaunchCount;
                    UITools.ShowFadingAnimated(mBlack, false, Settings.PageFadeDuration, null);
                    UITools.ShowFadingAnimated(mCompteurBalles, true, Settings.PageFadeDuration, null);
                    UITools.ShowFadingAnimated(mCompteurMaturite, true, Settings.PageFadeDuration, null);
                    UITools.ShowFadingAnimated(mCompteurPerformance, true, Settings.PageFadeDuration, null);
                    UITools.ShowFadingAnimated(mTimeDisplay, true, Settings.PageFadeDuration, null);

                    SetTarget(mCurrentTargetIndex, false, null);


                    PlaceCameraOnGamePos(true, () =>
                    {
                        PlaceNewBall();
                    });
                }
                break;
            
            case eState.End:
                {
                    // Clears balls and animates the camera back. The end callback then receives
                    // the final performance, hit count and maturity.
                    RemoveAllBalls();

                    PlaceCameraOnInitPos(true, () => 
                    {
                        if (mCallbackEndGame!= null)
                        {
                            mCallbackEndGame(mCurrentPerformance, mSuccesLaunchCount  , mCurrentMaturite);
                        }
                    });
                }
                break;
        }
    }



    /// <summary>
    /// Used by delayed callbacks to check that the phase has not changed since they were scheduled.
    /// </summary>
    public static eState GetState()
    {
        return mState;
    }
}
