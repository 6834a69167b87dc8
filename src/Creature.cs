/*
 * Drives a creature's animator and plays the sounds and work effects tied to its animation frames.
 * setAnimation defers one frame by default, then swaps the controller by name, sets the speed and
 * caches the AnimationData looked up by animation, actor and target names. Each Update,
 * UpdateAnimEvents compares the current frame with the previous one. It plays one-shot sounds for
 * the frames crossed, or keeps looping sounds running while the creature is visible. Resetting
 * _prevFrame to -1 makes the next update only record a baseline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CreatureAnimation
{
    public string AnimationName;
    public RuntimeAnimatorController Animation;

    public CreatureAnimation(String key, RuntimeAnimatorController value)
    {
        this.AnimationName = key;
        this.Animation = value;
    }
}

[RequireComponent(typeof(Animator))]
public class Creature : MonoBehaviour
{
    [SerializeField]
    public String BalanceID;

    public List<CreatureAnimation> Animations;

    //cache it
    public Animator animator;
    private AnimationManager.AnimationData _animDataCache;

    public bool AnimEventsEnabled;
    private int _prevFrame = -1;
    private float _prevNormTime = -1f;
    /// <summary>
    /// Stored with the "g_anim_" prefix, which is the name passed to StopFX.
    /// </summary>
    private List<string> _currentLoopingSounds = new List<string>();

    public BalanceManager.CreatureData Balance
    {
        get { return BalanceManager.Instance.GetCreatureById(BalanceID); }
    }
    public RuntimeAnimatorController CurrentController
    {
        get { return animator != null ? animator.runtimeAnimatorController : null; }
        // Assigning a controller would lose the "dir" parameter, so it is read first and written
        // back afterwards.
        set
        {
            var oldDir = Direction;

            if (animator != null)
                animator.runtimeAnimatorController = value;

            Direction = oldDir;
        }
    }

    public int Direction
    {
        // Without a controller, the direction reads as 0 and writes are ignored.
        get { return CurrentController == null ? 0 : (int)animator.GetFloat("dir"); }
        set { if (CurrentController != null) animator.SetFloat("dir", value); }
    }

    public ObjectBase ActionTarget
    {
        get
        {
            var creatureBase = gameObject.GetComponent<CreatureBase>();
            if (creatureBase == null) return null;
            
            // An action in progress takes precedence over the target object.
            return creatureBase.CurrentActionObject == null ? creatureBase.TargetObj : creatureBase.CurrentActionObject;
        }
    }

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        UpdateAnimEvents();
    }

    IEnumerator waitNextFrame(string animName, string state = null, float time = 1f, float normalizedTime = 0f)
    {
        yield return null;
        // Passes waitFrame false so the deferred call runs immediately instead of deferring again.
        setAnimation(animName, state, time, normalizedTime, false);
    }

    /// <summary>
    /// Sets the animation.
    /// </summary>
    /// <param name="animName">The name defined in Creature.Animations array</param>
    /// <param name="state">Name of state in the animator</param>
    /// <param name="time">1f executes animation 1x per second, 0.5 2x per second</param>
    /// <param name="normalizedTime">Floating value 0-1.0. Defines at which time of the animation should be the animation played at. 0 is at the beginning. 0.5 is at the middle and 1 is at the end.</param>
    public void setAnimation(string animName, string state = null, float time = 1f, float normalizedTime = 0f, bool waitFrame = true)
    {
        if (Animations.Count == 0)
            return;

        if (waitFrame)
        {
            StartCoroutine(waitNextFrame(animName, state, time, normalizedTime));
            return;
        }

        var animController = Animations.Find(a => a.AnimationName == animName).Animation;

        if (CurrentController != animController)
            CurrentController = animController;

        if (animator == null)
            animator = GetComponent<Animator>();

        // A state is played explicitly only when one is named or a start time is given. Otherwise
        // the new controller's default state runs.
        if (state != null || normalizedTime != 0f) animator.Play(state, 0, normalizedTime);

        // time is the clip period, so a time of 0.5 gives speed 2.
        animator.speed = 1f / time;

        // clear some stuff
        _prevFrame = -1;
        _prevNormTime = -1f;

        var animNames = GetCurrentAnimNames();
        animNames.AnimName = string.IsNullOrEmpty(state) ? animName : state;
        // Trailing digits are stripped so numbered variants share data; "rock12" becomes "rock".
        animNames.TargetName = animNames.TargetName.TrimEnd('1', '2', '3', '4', '5', '6', '7', '8', '9', '0');
        _animDataCache = AnimationManager.Instance.GetAnimationData(animNames.AnimName, animNames.ActorName, animNames.TargetName);
    }

    public CreatureAnimation GetCurrentAnimation()
    {
        return CurrentController == null ? null : Animations.Find(a => a.Animation == CurrentController);
    }

    private void UpdateAnimEvents()
    {
        if (!AnimEventsEnabled) return;

        const string soundPrefix = "g_anim_";

        var frame = GetCurrentAnimFrame();
        // The first update after a reset only records the baseline and plays nothing.
        if (_prevFrame < 0)
        {
            _prevFrame = frame.CurrentFrame;
            _prevNormTime = frame.NormalizedTime;
            return;
        }

        // A frame of -1 (from AnimFrameInfo.EMPTY) skips all sound handling, and the -1 is stored
        // so the next update records a new baseline.
        if (frame.CurrentFrame >= 0)
        {
            var audioMgr = AudioManager.Instance;
            var animMgr = AnimationManager.Instance;

            // if no anim data, don't play anything
            if (_animDataCache == null)
            {
                // stop any looping sounds that are still playing
                for (var i = _currentLoopingSounds.Count - 1; i >= 0; i--)
                {
                    audioMgr.StopFX(_currentLoopingSounds[i], transform);
                }
                _currentLoopingSounds.Clear();
            }
            else if (_animDataCache.Looped)
            {
                // if setting is looping, check visibility, if culled, stop looping sounds to save resources
                var isVisible = gameObject.renderer != null && gameObject.renderer.isVisible;

                // check for any previously looping sounds that don't need to be looped anymore (eg. visibility culling)
                for (var i = _currentLoopingSounds.Count - 1; i >= 0; i--)
                {
                    var prevLoopingSound = _currentLoopingSounds[i];

                    // if not visible or sound no longer on current loop, stop
                    if (!isVisible || !_animDataCache.SoundsLooping.Contains(prevLoopingSound.Substring(soundPrefix.Length)))
                    {
                        audioMgr.StopFX(prevLoopingSound, transform);
                        _currentLoopingSounds.RemoveAt(i);
                    }
                }

                // if visible, start playing looping sounds if not previously playing
                if (isVisible)
                    foreach (var soundLoop in _animDataCache.SoundsLooping)
                    {
                        var fxName = soundPrefix + soundLoop;
                        
                        if (audioMgr.IsPlayingFX(fxName)) continue;
                        
                        audioMgr.PlayFX(fxName, transform);
                        
                        if (!_currentLoopingSounds.Contains(fxName)) 
                            _currentLoopingSounds.Add(fxName);
                    }
            }
            else
            {
                // clear looping sounds, anim data might have been changed
                for (var i = _currentLoopingSounds.Count - 1; i >= 0; i--)
                {
                    audioMgr.StopFX(_currentLoopingSounds[i], transform);
                }
                _currentLoopingSounds.Clear();

                var sounds = new List<string>();
                var actionTarget = ActionTarget;
                var triggerWorkEffect = false;

                // When at least a full cycle has passed since the last update, every frame's
                // sounds play once and the work effect fires.
                if (frame.NormalizedTime - _prevNormTime >= 1f)
                {
                    sounds.AddRange(animMgr.GetSoundsToPlay(_animDataCache, 0, frame.FrameCount));
                    triggerWorkEffect = true;
                }
                else
                {
                    // On a wrap in an 18-frame clip, going from frame 15 to frame 3 plays sounds
                    // from 15 up to FrameCount and then from 0 up to 3.
                    if (_prevFrame > frame.CurrentFrame)
                    {
                        // the animation wrapped around since the last frame
                        // get sounds from frame - (frame count - 1)
                        sounds.AddRange(animMgr.GetSoundsToPlay(_animDataCache, _prevFrame, frame.FrameCount));
                        triggerWorkEffect = animMgr.ShouldTriggerWorkEffectEvent(_animDataCache, _prevFrame, frame.FrameCount);

                        // set prevFrame to 0 so we can check sounds from there into current frame
                        _prevFrame = 0;
                    }

                    sounds.AddRange(animMgr.GetSoundsToPlay(_animDataCache, _prevFrame, frame.CurrentFrame));
                    triggerWorkEffect |= animMgr.ShouldTriggerWorkEffectEvent(_animDataCache, _prevFrame, frame.CurrentFrame);
                }

                foreach (var sound in sounds)
                {
                    audioMgr.PlayFX(soundPrefix + sound, transform);
                }

                if (actionTarget != null && triggerWorkEffect)
                {
                    actionTarget.TriggerWorkEffect();
                }
            }

        }

        _prevFrame = frame.CurrentFrame;
        _prevNormTime = frame.NormalizedTime;
    }

    private AnimNames GetCurrentAnimNames()
    {
        var actorName = BalanceID;
        var animName = string.Empty;
        var targetName = string.Empty;

        // get current anim
        var anim = GetCurrentAnimation();
        if (anim != null)
            animName = anim.AnimationName;

        // get current target (auto-target or target object)
        var creatureBase = gameObject.GetComponent<CreatureBase>();
        if (creatureBase != null)
        {
            var actionObj = creatureBase.CurrentActionObject;

            // When no action is running, the last target is used so the target name survives
            // between actions.
            if (actionObj == null)
                actionObj = creatureBase.LastTargetObj;

            if (actionObj != null && actionObj.ObjectLevelObject != null)
                targetName = actionObj.ObjectLevelObject.BalanceID;
        }

        return new AnimNames { ActorName = actorName, AnimName = animName, TargetName = targetName };
    }

    private AnimFrameInfo GetCurrentAnimFrame()
    {
        if (animator == null) return AnimFrameInfo.EMPTY;

        var cs = animator.GetCurrentAnimatorStateInfo(0);
        var animStates = animator.GetCurrentAnimationClipState(0);
        if (animStates.Length > 0 && animStates[0].clip != null)
        {
            var clip = animStates[0].clip;
            // A 12 fps clip lasting 1.5 seconds has 18 frames. A normalizedTime of 2.25 keeps only
            // the fraction 0.25, which gives frame 4.
            var frameCount = Mathf.CeilToInt(clip.frameRate*clip.length);

            return new AnimFrameInfo
                {
                    NormalizedTime = cs.normalizedTime,
                    CurrentFrame = Mathf.FloorToInt((cs.normalizedTime%1f)*frameCount),
                    FrameCount = frameCount
                };
        }

        return AnimFrameInfo.EMPTY;
    }

    private class AnimNames
    {
        public string ActorName;
        public string AnimName;
        public string TargetName;
    }

    private class AnimFrameInfo
    {
        public float NormalizedTime;
        public int CurrentFrame;
        public int FrameCount;

        /// <summary>
        /// -1 in CurrentFrame tells UpdateAnimEvents that there is no frame to process.
        /// </summary>
        public static AnimFrameInfo EMPTY = new AnimFrameInfo { CurrentFrame = -1, FrameCount = -1 };
    }
}
