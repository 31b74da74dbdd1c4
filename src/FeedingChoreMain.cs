using UnityEngine;

/// <summary>
/// A chore object specialised for the feeding chore.
/// </summary>
public class FeedingChoreMain : ChoreObjectMain {
    // the state of client's current aniamtions
    private enum AnimState { None, Eating, Drinking, Idle  };
    // the voice over played when the chore starts
    public string m_StartVO = "ChoreFood";
    // the voice over played when the chore ends successfully
	public string m_FinishedVO = "ChoreFoodFinished";
    // the voice over played when the chore ends unsuccessfully
	public string m_UnFinishedVO = "ChoreFoodUnfinished";
    // the food and water dispenser objects
    public GameObject m_FoodDispenser;
    // the intorduction animation clip for the food dispenser
    public AnimationClip m_FoodDispenserIntoAnim;
    // the step-through animation clip for the food dispenser
    public AnimationClip m_FoodDispenserActionAnim;
    // the outtroduction animation clip for the food dispenser
    public AnimationClip m_FoodDispenserOutroAnim;
    // the distance to drag the top of the water dipenser to count as success
    public float m_DispenserDragDistance = 10.0f;
    // the retraction speed of the of the dipenser when the user drags it
    public float m_PropRetractionSpeed = 1.0f;
    // the level the prop's dipenser needs to be extended to, to start it's filling process
    public float m_BeginFillingLevel = 0.95f;
    // the rate of filling the prop dipenser extends at
    public float m_FillRate = 1.0f;
    // should the prop lock at its filling level
    public bool m_LockPropAtFillLevel = true;
    public GameObject m_WaterDispenser;
    // the intorduction animation clip for the water dispenser
    public AnimationClip m_WaterDispenserIntoAnim;
    // the step-through animation clip for the water dispenser
    public AnimationClip m_WaterDispenserActionAnim;
    // the outtroduction animation clip for the water dispenser
    public AnimationClip m_WaterDispenserOutroAnim;
    public GameObject m_WaterProp;
    // the prop animation clip for filling the water bowl
    public AnimationClip m_WaterActionAnim;
    public GameObject m_FoodProp;
    // the prop animation clip for filling the food bowl
    public AnimationClip m_FoodActionAnim;
    // the amount of time to wait before the player start eating, so the animation can start
    public float m_EatDelay = 1.0f;
    public float m_EatTime = 1.0f;
    // the amount of time to wait before the player starts drinking, so the animation can start
    public float m_DrinkDelay = 1.0f;
    public float m_DrinkTime = 1.0f;
    // the animation clips which handles the client idle animations
    public AnimationClip[] m_ClientIdles;
    // the client 'eating' animation signals the start of food consumption
    public AnimationClip m_ClientEat;
    // the client 'drinking' animation signals the start of water consumption
    public AnimationClip m_ClientDrink;

    // the rate of consumption of the food grabbed by the client's mouth
    private float m_EatRate = 1.0f;
    // the rate of consumption of the water grabbed by the client's mouth
    private float m_DrinkRate = 1.0f;

    // the particle system that emits effects when the food dispenser is dragged
    public ParticleSystem m_FoodDispenserEffect;
    // the particle system that emits effects when the water dispenser is dragged
    public ParticleSystem m_WaterDispenserEffect;
    // the particle system that emits effects when the client eats
    public ParticleSystem m_EatingEffect;
    // the particle system that emits effects when the client drinks
    public ParticleSystem m_DrinkingEffect;
    // the audio source that emits audio when the food dispenser is dragged
    public AudioSource m_FoodDispenserAudioSource;
    // the audio source that emits audio when the water dispenser is dragged
    public AudioSource m_WaterDispenserAudioSource;
    // the audio source that emits audio when the food prop is filled
    public AudioSource m_FoodPropAudioSource;
    // the audio source that emits audio when the water prop is filled
    public AudioSource m_WaterPropAudioSource;
    // the sound the event plays when the food and water dispenser props appear
    public AudioClip m_DispenserInClip;
    // the sound the game plays when the user drags a dispenser in game
    public AudioClip m_DispenserSwipeClip;
    // the sound the game plays when the food and water dispenser props are removed
    public AudioClip m_DispenserOutClip;

    // once the animation to 'eat' the food has been met, the client is considered to have eaten it
    private bool m_bClientHasEaten = false;
    // once the animation to 'drink' the water has been met, the client is considered to have 'drank' it
    private bool m_bClientWatered = false;
    // the flag for whether the VO event for starting the chore has played through
    private bool m_bStartVOEventFinished = false;
    // the flag for the VO event of the end of the chore has played through
    private bool m_bEndVOEventFinished = false;
    // the flag for whether the food prop animations are playing on screen
    private bool m_bFoodPropOnscreen = false;
    // the flag for whether the water prop animations are playing on screen
    private bool m_bWaterPropOnscreen = false;
    // the flag for whether the food prop outro animations have started playing
    private bool m_bFoodPropOutroStarted = false;
    // the flag for whether the water prop outro animations have started playing
    private bool m_bWaterPropOutroStarted = false;
    // the flag for whether the user is dragging the food prop
    private bool m_bDraggingFoodDispenser = false;
    // the flag for whether the user is dragging the water prop
    private bool m_bDraggingWaterDispencer = false;
    // the NGUI sprite that shows the object as touchable for the food prop
    private GameObject m_UIFoodArrow;
    // the NGUI sprite that shows the object as touchable for the water prop
    private GameObject m_UIWaterArrow;
    // the totals amount the food prop's dispenser has been dragged
    private float m_FoodDispenserDragTotal = 0.0f;
    // the totals amount the water prop's dispenser has been dragged
    private float m_WaterDispenserDragTotal = 0.0f;
    // the filling level for the food prop
    private float m_FoodFillLevel = 0.0f;
    // the filling level for the water prop
    private float m_WaterFillLevel = 0.0f;
    private bool m_bFoodBowlFilled = false;
    private bool m_bWaterBowlFilled = false;
    private bool m_bEating = false;
    private bool m_bDrinking = false;
    // the flag for whether or not the food prop has been locked from retracting
    private bool m_bFoodPropLocked = false;
    // the flag for whether or not the water prop has been locked from retracting
    private bool m_bWaterPropLocked = false;
    private string m_UIFoodArrowAddress = "FeedingChoreExtras/FoodArrow";
    private string m_UIWaterArrowAddress = "FeedingChoreExtras/WaterArrow";
    private AnimState m_AnimState = AnimState.None;
    private float m_CrossFadeTime = 0.25f;

    /// <summary>
    /// Gets the type of the chore, as defined in the chores extern data set.
    /// </summary>
    public override ChoreObjectInfo.EChoreType ChoreType {
        get { return ChoreObjectInfo.EChoreType.Feeding; }
    }

    /// <summary>
    /// Called on startup, initialises the visual state of the object.
    /// </summary>
    public void Awake() {
        // missing a prop will result in a chore failure, so report it here early
        if( m_FoodDispenser == null )  {
            Debug.LogError("The Food prop for the Feeding Chore is missing. This will cause a blocker when using the chore.");
        }

        if( m_WaterDispenser == null ) {
            Debug.LogError("The Water prop for the Feeding Chore is missing. This will cause a blocker when using the chore.");
        }

        // hide the animation clips until we need them
        ShowDispensers( false );
        ShowFoodProp( false ); 
        ShowWaterProp( false );

        // make sure the effects are stopped, in case we're returning to a previously playing condition
        if( m_FoodDispenserEffect != null ) {
            m_FoodDispenserEffect.Stop();    
        }
        if( m_WaterDispenserEffect != null ) {
            m_WaterDispenserEffect.Stop();    
        }
        if( m_EatingEffect != null ) {
            m_EatingEffect.Stop();    
        }
        if( m_DrinkingEffect != null ) {
            m_DrinkingEffect.Stop();    
        }
    }

    /// <summary>
    /// Called when the chore begins, initalises the settings on the client and enables the appropriate props.
    /// </summary>
    /// <returns><c>true</c>, if chore is started, <c>false</c> otherwise.</returns>
    protected override bool StartChore() {
        if( !base.StartChore() ) {
            return false;
        }

        // play the start VO
        EVOEventError err = VOEventController.PlayEvent( m_StartVO, false, -1 );
        // A blocked VO event refuses the start, so the chore is not begun; any other error counts
        // as the VO already finished so the start is not held up waiting for it.
        switch( err ) {
            case EVOEventError.OK:
                m_bStartVOEventFinished = false;
                VOEventController.OnFinish = OnStartVOEventEnd;
                break;

            case EVOEventError.BLOCKED:
                return false;

            default:
                OnStartVOEventEnd( null );
                break;
        }

        Client client = ClientManager.MainClient;
        
        // deactivate the navigation circle when the client is grabbed
        ToggleClientNavigator( false );

        // set a random idle animation on the client, totally to make it look different
        if( client != null ) {
            Animation anim = client.GetComponentInChildren<Animation>();                
            if( anim != null ) {
                AnimationClip clip = GetRandomIdleClip();
                if( clip != null && anim[clip.name]!= null ) {
                    anim.CrossFade( clip.name, m_CrossFadeTime );
                }
            }
        }
       
        // init the completion flags for the eat and drink sections of the chore
        m_bClientHasEaten = false;
        m_bClientWatered = false;

        m_bFoodBowlFilled = false;
        m_bWaterBowlFilled = false;
        m_bFoodPropLocked = m_bWaterPropLocked = false;
        m_bEating = false;
        m_bDrinking = false;

        // init the values controlling the prop fill levels
        m_FoodDispenserDragTotal = 0.0f;
        m_WaterDispenserDragTotal = 0.0f;
        m_FoodFillLevel = 0.0f;
        m_WaterFillLevel = 0.0f;

        // The levels are normalised, so the rate is one over the consume time whatever the clip's
        // length, e.g. an eat time of 2 gives a rate of 0.5; an eat time of zero would divide by zero.
        m_EatRate = m_FoodActionAnim != null ? 1.0f / m_EatTime : 1.0f;
        m_DrinkRate = m_WaterActionAnim != null ? 1.0f / m_DrinkTime : 1.0f;

        // start making the dispensers appear onscreen
        ShowDispensers( true );

        // The intro is skipped for a dispenser that is still marked on screen from an earlier run.
        if( !m_bFoodPropOnscreen ) {
            PlayFoodPropIntro();
        }

        if( !m_bWaterPropOnscreen ) {
            PlayWaterPropIntro();
        }

        return true;
    }

    /// <summary>
    /// Called when the food prop animations finish their introductions.
    /// </summary>
    private void FoodPropIntroEnd() {
        m_bFoodPropOnscreen = true;
    }

    /// <summary>
    /// Called when the water prop animations finish their introductions.
    /// </summary>
    private void WaterPropIntroEnd() {
        m_bWaterPropOnscreen = true;
    }

    /// <summary>
    /// Called when the start VO event is finished.
    /// </summary>
    /// <param name="data">The VO event data returned by the successful VO event.</param>
    private bool OnStartVOEventEnd( C_VOEventData data ) {
        m_bStartVOEventFinished = true;
        return true;
    }

    /// <summary>
    /// Called each frame to check that the chore has actullay begun.
    /// </summary>
    /// <returns><c>true</c>, if the chore has started, <c>false</c> otherwise.</returns>
    protected override bool HasStarted() {
        // The chore only counts as started after the start VO and both dispenser intros have
        // finished.
        return base.HasStarted() && m_bStartVOEventFinished && m_bFoodPropOnscreen && m_bWaterPropOnscreen;
    }

    /// <summary>
    /// Called when the chore has started, initialises the touch areas.
    /// </summary>
    protected override void OnStarted() {
        base.OnStarted();

        // get the scene objects from the chore UI group
        if( (m_UIFoodArrow = GUIController.ActiveGroup.FindObject( m_UIFoodArrowAddress ) ) == null ) {
            Debug.LogWarning( "Failed to find the " + m_UIFoodArrowAddress + " in the active GUI group" );
        }
        if( ( m_UIWaterArrow = GUIController.ActiveGroup.FindObject( m_UIWaterArrowAddress ) ) == null ) {
            Debug.LogWarning( "Failed to find the " + m_UIWaterArrowAddress + " in the active GUI group" );
        }
     }
    
    /// <summary>
    /// A casted raycast event, started on the food and water dispensers. When an object is over with one of these open, it draws it open towards the user.
    /// </summary>
    /// <param name="exTouch">The touch that is dragging.</param>
    public void MESSAGE_OnDrag( MobileInput.C_TouchExtended exTouch ) {
        if( !IsActive ) {
            return;
        }

        // The food dispenser counts a drag that goes right and up, as the mean of the two axes;
        // for example a delta of (4, 2) adds 3 to the drag total, and the total is clamped to
        // 0..m_DispenserDragDistance.
        float dragDistance = ( exTouch.deltaPosition.x + exTouch.deltaPosition.y ) * 0.5f;
        // Only the object the touch began on is moved, and only while its bowl is unfilled and its
        // prop is not locked at the fill level, so a drag cannot move a dispenser that is already
        // filling or full.
        if( exTouch.BeganWorldObj == m_FoodDispenser && !m_bFoodBowlFilled && !m_bFoodPropLocked ) {
            m_FoodDispenserDragTotal = Mathf.Clamp( m_FoodDispenserDragTotal + dragDistance, 0, m_DispenserDragDistance );

            m_bDraggingFoodDispenser = true;

            // The quit button is turned off as soon as either dispenser is dragged.
            SetActiveQuitButton( false );
        }
        else if( exTouch.BeganWorldObj == m_WaterDispenser && !m_bWaterBowlFilled && !m_bWaterPropLocked ) {
            // The water dispenser mirrors the food one on the x axis, so a drag to the left and up
            // pulls it out; for example a delta of (-4, 2) adds 3.
            dragDistance = ( -exTouch.deltaPosition.x + exTouch.deltaPosition.y ) * 0.5f;
            m_WaterDispenserDragTotal = Mathf.Clamp( m_WaterDispenserDragTotal + dragDistance, 0, m_DispenserDragDistance );

            m_bDraggingWaterDispencer = true;

            SetActiveQuitButton( false );
        }

        
        // if this is start of a drag, play a sound
        if( exTouch.phase == TouchPhase.Began && m_DispenserSwipeClip != null ) {
            NGUITools.PlaySound( m_DispenserSwipeClip );    
        }
    }
    
    protected override void ActiveUpdate() {
        base.ActiveUpdate();

        // A filled dispenser keeps updating, and so retracting, until its drag total is back at
        // zero; only then does its outro play, once, guarded by the outro-started flag.
        if( m_bFoodBowlFilled && m_FoodDispenserDragTotal <= 0 ) {
            if( m_bFoodPropOnscreen && !m_bFoodPropOutroStarted ) {
                PlayFoodPropOutro();
            }
        } 
        else {
            UpdateFoodProp();
        }

        // A filled dispenser keeps updating, and so retracting, until its drag total is back at
        // zero; only then does its outro play, once, guarded by the outro-started flag.
        if( m_bWaterBowlFilled && m_WaterDispenserDragTotal <= 0 ) {
            if( m_bWaterPropOnscreen && !m_bWaterPropOutroStarted ) {
                PlayWaterPropOutro();
            }
        }
        else {
            UpdateWaterProp();
        }

        // The arrow shows only while the dispenser can still be dragged to fill the bowl.
        ShowFoodArrow( !m_bFoodPropLocked && !m_bFoodBowlFilled && !m_bClientHasEaten );
        ShowWaterArrow( !m_bWaterPropLocked && !m_bWaterBowlFilled && !m_bClientWatered ); 

        // check if one of the props is ready to be eating and play the appropriate animation
        if( m_AnimState == AnimState.None || m_AnimState == AnimState.Idle ) {
            if( m_bFoodBowlFilled && !m_bClientHasEaten ) {
                PlayEatAnim();
            }
            else if( m_bWaterBowlFilled && !m_bClientWatered ) {
                PlayDrinkAnim();
            }
            else if( m_AnimState != AnimState.Idle ) {
                PlayIdleAnimation();
            }
        }

        //should we be eating the food?
        if( m_bEating ) {
            // The food level drains from 1 to 0 over m_EatTime, because the eat rate is one over
            // m_EatTime and the level is stepped by that rate.
            m_FoodFillLevel -= m_EatRate * Time.deltaTime;
            if( m_FoodFillLevel <= 0.0f ) {
                ShowFoodProp( false );
                m_FoodFillLevel = 0.0f;
                                
            }
            SetFoodPropAnimStep( m_FoodFillLevel );
        }
        // should we be drinking the water
        if( m_bDrinking ) {
            // The water level drains from 1 to 0 over m_DrinkTime, because the drink rate is one
            // over m_DrinkTime and the level is stepped by that rate.
            m_WaterFillLevel -= m_DrinkRate * Time.deltaTime;
            if( m_WaterFillLevel <= 0.0f ) {
                ShowWaterProp( false );
                m_WaterFillLevel = 0.0f;
                                
            }
            SetWaterPropAnimStep( m_WaterFillLevel );
        }

        // check if the client has both drank water and eaten the food, initialising the 'success condition'
        if( m_bClientHasEaten && m_bClientWatered ) {
            AwardPoints( MaxAvaliablePoints );
        }
    }

    /// <summary>
    /// Play the anim to make the client eat food.
    /// </summary>
    private void PlayEatAnim() {
        Client client = ClientManager.MainClient;

        if( client != null && m_ClientEat != null ) {
            Animation animation = client.GetComponentInChildren<Animation>();  
            if( animation != null && animation[m_ClientEat.name] != null ) {
                animation.CrossFade( m_ClientEat.name, m_CrossFadeTime );

                // EatAnimEnd is timed to the full eat clip while StartEating waits m_EatDelay, so
                // the food starts draining part way into the clip.
                Invoke( "EatAnimEnd", m_ClientEat.length );
                Invoke( "StartEating", m_EatDelay );

                m_AnimState = AnimState.Eating;
            }
            else {
                // Without a client, eat clip or matching animation state, eating is marked done at
                // once so the chore can still complete.
                EatAnimEnd();
            }
        }
        else {
            EatAnimEnd();
        }
    }

    /// <summary>
    /// Called when the eating animation ends, sets all the flags for the end of the eating animation.
    /// </summary>
    private void EatAnimEnd() {
        m_bClientHasEaten = true;

        // switch the state back to none, to pick up a new animation in the next update
        if( m_AnimState == AnimState.Eating ) {
            m_AnimState = AnimState.None;
        }

        // if the client has finished both actions reactivate the navigation circle
        if( m_bClientWatered ) {
            ToggleClientNavigator( true );
        }
    }

    /// <summary>
    /// Called when the client is suppost to be eating, makes sure the animation is active an initiaes the eating (drain on food prop level. )
    /// </summary>
    private void StartEating() {
        // The guard stops a second invoke from restarting the effects or scheduling another
        // StopEating.
        if( !m_bEating ) {
            m_bEating = true;

            // play the prop effects
            if( m_EatingEffect != null ) {
                m_EatingEffect.Play();
            }
            if( m_FoodPropAudioSource != null ) {
                m_FoodPropAudioSource.Play();
            }

            Invoke( "StopEating", m_EatTime );
        }
    }

    /// <summary>
    /// Called to end the eating process, disables the anims, leaving the state machine to continue to the next part of the chore.
    /// </summary>
    private void StopEating() {
        if( m_bEating ) {
            m_bEating = false;

            // stop the prop effects
            if( m_EatingEffect != null ) {
                m_EatingEffect.Stop();
            }
            if( m_FoodPropAudioSource != null ) {
                m_FoodPropAudioSource.Stop();
            }
        }
        else {
            // If eating never began, the pending StartEating is cancelled so it cannot start after
            // the chore has ended.
            CancelInvoke( "StartEating" );
        }
    }

    /// <summary>
    /// Play the anim to make the client drink water.
    /// </summary>
    private void PlayDrinkAnim() {
        Client client = ClientManager.MainClient;

        if( client != null && m_ClientDrink != null ) {
            Animation animation = client.GetComponentInChildren<Animation>();  
            if( animation != null && animation[m_ClientDrink.name] != null ) {
                animation.CrossFade( m_ClientDrink.name, m_CrossFadeTime );

                // DrinkAnimEnd is timed to the full drink clip while StartDrinking waits
                // m_DrinkDelay, so the water starts draining part way into the clip.
                Invoke( "DrinkAnimEnd", m_ClientDrink.length );
                Invoke( "StartDrinking", m_DrinkDelay );

                m_AnimState = AnimState.Drinking;
            }
            else {
                // Without a client, drink clip or matching animation state, drinking is marked
                // done at once so the chore can still complete.
                DrinkAnimEnd();
            }
        }
        else {
            DrinkAnimEnd();
        }
    }

    /// <summary>
    /// Called when the drinking animation ends, sets all the flags for the end of the drinking animation.
    /// </summary>
    private void DrinkAnimEnd() {
        m_bClientWatered = true;

        // switch the state back to none, to pick up a new animation in the next update
        if( m_AnimState == AnimState.Drinking ) {
            m_AnimState = AnimState.None;
        }

        // if the client has finished both actions reactivate the navigation circle
        if( m_bClientHasEaten ) {
            ToggleClientNavigator( true );
        }
    }

    /// <summary>
    /// Called when the client is suppost to be drinking, makes sure the animation is active an initiaes the drinking (drain on water prop level. )
    /// </summary>
    private void StartDrinking() {
        // The guard stops a second invoke from restarting the effects or scheduling another
        // StopDrinking.
        if( !m_bDrinking ) {
            m_bDrinking = true;

            // play the prop effects
            if( m_DrinkingEffect != null ) {
                m_DrinkingEffect.Play();
            }
            if( m_WaterPropAudioSource != null ) {
                m_WaterPropAudioSource.Play();
            }

            Invoke( "StopDrinking", m_DrinkTime );
        }
    }

    /// <summary>
    /// Called to end the drinking process, disables the anims, leaving the state machine to continue to the next part of the chore.
    /// </summary>
    private void StopDrinking() {
        if( m_bDrinking ) {
            m_bDrinking = false;

            // stop the prop effects
            if( m_DrinkingEffect != null ) {
                m_DrinkingEffect.Stop();
            }
            if( m_WaterPropAudioSource != null ) {
                m_WaterPropAudioSource.Stop();
            }
        }
        else {
            // If drinking never began, the pending StartDrinking is cancelled so it cannot start
            // after the chore has ended.
            CancelInvoke( "StartDrinking" );
        }
    }

    /// <summary>
    /// Play the idle animation on the client while he's waiting for the user to do something.
    /// </summary>
    private void PlayIdleAnimation() {
        Client client = ClientManager.MainClient;
        AnimationClip idleClip = GetRandomIdleClip();
        

        if( client != null && idleClip != null ) {
            Animation animation = client.GetComponentInChildren<Animation>();  
            if( animation != null && animation[idleClip.name] != null ) {
                animation.CrossFade( idleClip.name, m_CrossFadeTime );

                Invoke( "IdleAnimEnd", idleClip.length );

                m_AnimState = AnimState.Idle;
            }
            else {
                // Without an idle clip the state stays at None, so a new animation is tried on the
                // next update.
                IdleAnimEnd();
            }
        }
        else {
            IdleAnimEnd();
        }
    }

    /// <summary>
    /// Called when the idle animation's ended. This is the most likely signal to switch to the 'eat' or 'drink' animations.
    /// </summary>
    private void IdleAnimEnd() {
        // the animation has come to an end, next time through the state update, we can switch.
        if( m_AnimState == AnimState.Idle ) {
            m_AnimState = AnimState.None;
        }
    }


    /// <summary>
    /// Called to update the food prop prop extended-retracted state.
    /// </summary>
    private void UpdateFoodProp() {
        // retract the prop slider if the user isn't dragging it and isn't locked at a filling level
        if( !m_bDraggingFoodDispenser && !m_bFoodPropLocked ) {
            // Retraction is in drag units per second; with a drag distance of 10 and a speed of 1,
            // a fully pulled dispenser takes 10 seconds to close.
            m_FoodDispenserDragTotal = Mathf.Max( 0.0f, m_FoodDispenserDragTotal - ( m_PropRetractionSpeed * Time.deltaTime ) );
        }

        // set the prop's animation key based on the percetnage it's been dragged out
        float t = m_FoodDispenserDragTotal / m_DispenserDragDistance;
        SetFoodDispenserPropAnimStep( t );

        // if the player's dragged the food dispenser out beyond the start-filling point fill the food bowl
        if( t >= m_BeginFillingLevel ) {
            // While locked, the dispenser neither retracts nor takes drags, so it stays open until
            // the bowl is full.
            m_bFoodPropLocked = m_LockPropAtFillLevel;

            // The fill level is 0..1; with a fill rate of 1 the bowl fills in one second of
            // holding the dispenser past the fill point.
            m_FoodFillLevel += m_FillRate * Time.deltaTime;
            if( m_FoodFillLevel >= 1.0f ) {
                m_FoodFillLevel = 1.0f;
                m_bFoodBowlFilled = true;

                // make sure the food dispenser's unlocked
                m_bFoodPropLocked = false;
            }

            // play food dispenser prop effects
            if( m_FoodDispenserEffect != null && !m_FoodDispenserEffect.isPlaying ) {
                m_FoodDispenserEffect.Play();
            }
            if( m_FoodDispenserAudioSource != null && !m_FoodDispenserAudioSource.isPlaying ) {
                m_FoodDispenserAudioSource.Play();
            }

            ShowFoodProp( true );
            SetFoodPropAnimStep( m_FoodFillLevel );
        }
        else {
            // stop the food dispenser prop effects
            if( m_FoodDispenserEffect != null && m_FoodDispenserEffect.isPlaying ) {
                m_FoodDispenserEffect.Stop();
            }
            if( m_FoodDispenserAudioSource != null && m_FoodDispenserAudioSource.isPlaying ) {
                m_FoodDispenserAudioSource.Stop();
            }
        }
        
        // once the drag release has been triggered, set the flag to false in case the prop's being released but set back up by other code
        m_bDraggingFoodDispenser = false;
    }

    /// <summary>
    /// Called to update the water prop prop extended-retracted state.
    /// </summary>
    private void UpdateWaterProp() {
        // retract the prop slider if the user isn't dragging it and isn't locked at a filling level
        if( !m_bDraggingWaterDispencer && !m_bWaterPropLocked ) {
            m_WaterDispenserDragTotal = Mathf.Max( 0.0f, m_WaterDispenserDragTotal - ( m_PropRetractionSpeed * Time.deltaTime ) );
        }

        // set the prop's animation key based on the percetnage it's been dragged out
        float t = m_WaterDispenserDragTotal / m_DispenserDragDistance;
        SetWaterDispenserPropAnimStep( t );

        // if the player's dragged the water dispeners out beyond the start-filling point fill the water bowl
        if( t >= m_BeginFillingLevel ) {
            m_bWaterPropLocked = m_LockPropAtFillLevel;

            m_WaterFillLevel += m_FillRate* Time.deltaTime;
            if( m_WaterFillLevel >= 1.0f ) {
                m_WaterFillLevel = 1.0f;
                m_bWaterBowlFilled = true;

                // make sure the water dispenser's unlocked
                m_bWaterPropLocked = false;
            }

            // play water dispenser prop effects
            if( m_WaterDispenserEffect != null && !m_WaterDispenserEffect.isPlaying ) {
                m_WaterDispenserEffect.Play();
            }
            if( m_WaterDispenserAudioSource != null && !m_WaterDispenserAudioSource.isPlaying ) {
                m_WaterDispenserAudioSource.Play();
            }

            ShowWaterProp( true );
            SetWaterPropAnimStep( m_WaterFillLevel );
        }
        else {
            // stop the water dispenser prop effects
            if( m_WaterDispenserEffect != null && m_WaterDispenserEffect.isPlaying ) {
                m_WaterDispenserEffect.Stop();
            }
            if( m_WaterDispenserAudioSource != null && m_WaterDispenserAudioSource.isPlaying ) {
                m_WaterDispenserAudioSource.Stop();
            }
        }

        // once the drag release has been triggered, set the flag to false in case the prop's being released but set back up by other code
        m_bDraggingWaterDispencer = false;
    }

    /// <summary>
    /// Called when the chore ends, either by interaction or timing out.
    /// </summary>
    /// <returns><c>true</c>, if chore has begun ending, <c>false</c>if it has failed.</returns>
    protected override bool EndChore() {
        if( !base.EndChore() ) {
            return false;
        }

        // ensure the food/water prop animation have finished, so they end at the correct position
        StopDrinking();
        StopEating();
        // The end is refused while either dispenser is still pulled out, so the chore keeps
        // running until both have retracted to zero.
        if( m_WaterDispenserDragTotal > 0.0f || m_FoodDispenserDragTotal > 0.0f ) {
            bool prevLockPropAtFillLevel = m_LockPropAtFillLevel;
            m_LockPropAtFillLevel = false;
            // ActiveUpdate does not run while the end is pending, so the dispensers are stepped
            // back here, unlocked.
            UpdateFoodProp();
            UpdateWaterProp();
            m_LockPropAtFillLevel = prevLockPropAtFillLevel;
            return false;
        }

        ShowFoodArrow( false );
        ShowWaterArrow( false );

        // play the ending event
        EVOEventError err = VOEventController.PlayEvent( ChoreComplete ? m_FinishedVO : m_UnFinishedVO, false, -1 );
        // A blocked VO event refuses the end; any other error counts as the VO already finished so
        // HasEnded is not held up waiting for it.
        switch( err ) {
            case EVOEventError.OK:
                m_bEndVOEventFinished = false;
                VOEventController.OnFinish = OnEndVOEventEnd;
                break;

            case EVOEventError.BLOCKED:
                return false;

            default:
                OnEndVOEventEnd( null );
                break;
        }

        if( m_bFoodPropOnscreen ) {
            PlayFoodPropOutro();                        
        }
        if( m_bWaterPropOnscreen ) {
            PlayWaterPropOutro();
        }
        // Bowls that still hold food or water are snapped back to empty.
        if( m_FoodFillLevel > 0.0f ){
            SetFoodPropAnimStep( 0.0f );
        }
        if( m_WaterFillLevel > 0.0f ){
            SetWaterPropAnimStep( 0.0f );
        }
        
        // if the game's still running return true
        return true;
    }

    /// <summary>
    /// Food prop outro animation has finished.
    /// </summary>
    private void FoodPropOutroEnd() {
        m_bFoodPropOnscreen = false;
    }

    /// <summary>
    /// Water prop outro animation has finished.
    /// </summary>
    private void WaterPropOutroEnd() {
        m_bWaterPropOnscreen = false;
    }

    /// <summary>
    /// Called when the end VO event is finished.
    /// </summary>
    /// <param name="data">The VO event data returned by the successful VO event.</param>
    public bool OnEndVOEventEnd( C_VOEventData data ) {
        m_bEndVOEventFinished = true;
        return true;
    }

    /// <summary>
    /// Called each frame to check that the chore has acrually finished.
    /// </summary>
    /// <returns><c>true</c>, if the chore has finished, <c>false</c> otherwise.</returns>
    protected override bool HasEnded() {
        // The chore only counts as ended after the end VO, both dispenser outros and any client
        // animation have finished.
        return base.HasEnded() && m_bEndVOEventFinished && !m_bFoodPropOnscreen && !m_bWaterPropOnscreen && m_AnimState == AnimState.None;
    }

    /// <summary>
    /// Called when the chore has finished.
    /// </summary>
    protected override void OnEnded() {
        base.OnEnded();

        ShowDispensers( false );

        // All pending invokes are cancelled so no intro, outro, eat, drink or idle callback fires
        // after the chore ends.
        CancelInvoke();
    }
    
    /// <summary>
    /// Called when the object has completed closing and has come to a rest off-screen.
    /// </summary>
    protected override void OnClosed() {
        base.OnClosed();

        // The client navigator is switched back on here even if the client never finished eating
        // and drinking.
        ToggleClientNavigator( true );

        // set the props back to their default positions, ready for it to move off screen
        SetFoodPropAnimStep( 0.0f );
        SetWaterPropAnimStep( 0.0f );
        // Clearing these lets the outros play again the next time the chore runs.
        m_bFoodPropOutroStarted = false;
        m_bWaterPropOutroStarted = false;
    }

    /// <summary>
    /// Shows or hides NGUI food arrow display.
    /// </summary>
    /// <param name="bShow">If set to <c>true</c> show the arrow, <c>false</c> hide it.</param>
    private void ShowFoodArrow( bool bShow ) {
        if( m_UIFoodArrow!= null && m_UIFoodArrow.activeSelf != bShow ) {
            m_UIFoodArrow.SetActive( bShow );
        }
    }

    /// <summary>
    /// Shows or hides NGUI water arrow display.
    /// </summary>
    /// <param name="bShow">If set to <c>true</c> show the arrow, <c>false</c> hide it.</param>
    private void ShowWaterArrow( bool bShow ) {
        if( m_UIWaterArrow != null && m_UIWaterArrow.activeSelf != bShow ) {
            m_UIWaterArrow.SetActive( bShow );
        }
    }

    /// <summary>
    /// Shows or hides the 'dispenser' part of the props.
    /// </summary>
    /// <param name="bShow">If set to <c>true</c> show the props, <c>false</c> hides the props.</param>
    private void ShowDispensers( bool bShow ) {
        if( m_FoodDispenser != null ) {
            m_FoodDispenser.SetActive( bShow );
        }

        if( m_WaterDispenser != null ) {
            m_WaterDispenser.SetActive( bShow );
        }
    }

    /// <summary>
    /// Shows or hides the 'prop' part of the food prop.
    /// </summary>
    /// <param name="bShow">If set to <c>true</c> show the prop, <c>false</c> hides the prop.</param>
    private void ShowFoodProp( bool bShow ) {
        if( m_FoodProp != null ) {
            m_FoodProp.SetActive( bShow );
        }
    }

    /// <summary>
    /// Shows or hides the 'prop' part of the water prop.
    /// </summary>
    /// <param name="bShow">If set to <c>true</c> show the prop, <c>false</c> hides the prop.</param>
    private void ShowWaterProp( bool bShow ) {
        if( m_WaterProp != null ) {
            m_WaterProp.SetActive( bShow );
        }
    }

    /// <summary>
    /// Play the 'into' animation for the food prop part of the event.
    /// </summary>
    private void PlayFoodPropIntro() {

        if( m_DispenserInClip != null ) {
            NGUITools.PlaySound( m_DispenserInClip );    
        }

        // play the animation in the intro section of the prop dispenser
        if( m_FoodDispenser.animation[m_FoodDispenserIntoAnim.name] != null ) {
            if( !m_FoodDispenser.animation.IsPlaying( m_FoodDispenserIntoAnim.name ) ) {
                m_FoodDispenser.animation.Play( m_FoodDispenserIntoAnim.name );

                // The on-screen flag is set only after the intro clip's length has passed.
                Invoke( "FoodPropIntroEnd", m_FoodDispenser.animation[m_FoodDispenserIntoAnim.name].length );
            }
        }
        else {
            FoodPropIntroEnd(); 
        }
    }

    /// <summary>
    /// Play the 'outro' animation for the food prop part of the event.
    /// </summary>
    private void PlayFoodPropOutro() {

        if( m_DispenserOutClip != null ) {
            NGUITools.PlaySound( m_DispenserOutClip );    
        }

        // play the animation in the outro section of the prop dispenser
        if( m_FoodDispenser.animation[m_FoodDispenserOutroAnim.name] != null ) {
            if( !m_FoodDispenser.animation.IsPlaying( m_FoodDispenserOutroAnim.name ) ) {
                m_FoodDispenser.animation.Play( m_FoodDispenserOutroAnim.name );

                Invoke( "FoodPropOutroEnd", m_FoodDispenser.animation[m_FoodDispenserOutroAnim.name].length );
            }
        }
        else {
            FoodPropOutroEnd();
        }
        // The flag is set even when the outro clip is missing, so ActiveUpdate does not try to
        // play it again.
        m_bFoodPropOutroStarted = true;
    }

    /// <summary>
    /// Play the 'into' animation for the water prop part of the event.
    /// </summary>
    private void PlayWaterPropIntro() {
        // play the animation in the intro section of the prop dispenser
        if( m_WaterDispenser.animation[m_WaterDispenserIntoAnim.name] != null ) {
            if( !m_WaterDispenser.animation.IsPlaying( m_WaterDispenserIntoAnim.name ) ) {
                m_WaterDispenser.animation.Play( m_WaterDispenserIntoAnim.name );

                Invoke( "WaterPropIntroEnd", m_WaterDispenser.animation[m_WaterDispenserIntoAnim.name].length );
            }
        }
        else {
            WaterPropIntroEnd();
        }
    }

    /// <summary>
    /// Play the 'outro' animation for the water prop part of the event.
    /// </summary>
    private void PlayWaterPropOutro() {

        if( m_DispenserOutClip != null ) {
            NGUITools.PlaySound( m_DispenserOutClip );    
        }

        // play the animation in the outro section of the prop dispenser
        if( m_WaterDispenser.animation[m_WaterDispenserOutroAnim.name] != null ) {
            if( !m_WaterDispenser.animation.IsPlaying( m_WaterDispenserOutroAnim.name ) ) {
                m_WaterDispenser.animation.Play( m_WaterDispenserOutroAnim.name );

                Invoke( "WaterPropOutroEnd", m_WaterDispenser.animation[m_WaterDispenserOutroAnim.name].length );
            }
        }
        else {
            WaterPropOutroEnd();
        }
        // The flag is set even when the outro clip is missing, so ActiveUpdate does not try to
        // play it again.
        m_bWaterPropOutroStarted = true;
    }

    /// <summary>
    /// Sets teh animation to a keyframe, based on the z percentage into the anim.
    /// </summary>
    /// <param name="t">The step to set the unified anim. </param>
    private void SetFoodDispenserPropAnimStep( float t ) {
        if( m_FoodDispenser == null || m_FoodDispenserActionAnim == null || m_FoodDispenser.animation == null ) {
            return;
        }
        if( m_FoodDispenser.animation[m_FoodDispenserActionAnim.name] == null ) {
            // The action clip is added at runtime if the animation does not already hold it.
            m_FoodDispenser.animation.AddClip( m_FoodDispenserActionAnim, m_FoodDispenserActionAnim.name );
        }
        if( !m_FoodDispenser.animation.IsPlaying( m_FoodDispenserActionAnim.name ) ) {
            // Speed zero freezes the clip so that its time, set below, acts as a scrub position
            // driven by t.
            m_FoodDispenser.animation[m_FoodDispenserActionAnim.name].speed = 0.0f;
            m_FoodDispenser.animation.Play( m_FoodDispenserActionAnim.name );
        }

        // t maps to clip time, e.g. t = 0.5 on a 2 second clip shows the frame at 1 second.
        m_FoodDispenser.animation[m_FoodDispenserActionAnim.name].time = t * m_FoodDispenserActionAnim.length;
    }

    /// <summary>
    /// Sets teh animation to a keyframe, based on the z percentage into the anim.
    /// </summary>
    /// <param name="t">The step to set the unified anim. </param>
    private void SetFoodPropAnimStep( float t ) {
        if( m_FoodProp == null || m_FoodActionAnim == null || m_FoodProp.animation == null ) {
            return;
        }
        if( m_FoodProp.animation[m_FoodActionAnim.name] == null ) {
            m_FoodProp.animation.AddClip( m_FoodActionAnim, m_FoodActionAnim.name );
        }
        if( !m_FoodProp.animation.IsPlaying( m_FoodActionAnim.name ) ) {
            // Speed zero freezes the clip so that its time acts as a scrub position driven by the
            // fill level.
            m_FoodProp.animation[m_FoodActionAnim.name].speed = 0.0f;
            m_FoodProp.animation.Play( m_FoodActionAnim.name );
        }

        m_FoodProp.animation[m_FoodActionAnim.name].time = t * m_FoodActionAnim.length;
    }
    
    /// <summary>
    /// Sets teh animation to a keyframe, based on the z percentage into the anim.
    /// </summary>
    /// <param name="t">The step to set the unified anim. </param>
    private void SetWaterDispenserPropAnimStep( float t ) {
        if( m_WaterDispenser == null || m_WaterDispenserActionAnim == null || m_WaterDispenser.animation == null ) {
            return;
        }
        if( m_WaterDispenser.animation[m_WaterDispenserActionAnim.name] == null ) {
            m_WaterDispenser.animation.AddClip( m_WaterDispenserActionAnim, m_WaterDispenserActionAnim.name );
        }
        if( !m_WaterDispenser.animation.IsPlaying( m_WaterDispenserActionAnim.name ) ) {
            // Speed zero freezes the clip so that its time acts as a scrub position driven by t.
            m_WaterDispenser.animation[m_WaterDispenserActionAnim.name].speed = 0.0f;
            m_WaterDispenser.animation.Play( m_WaterDispenserActionAnim.name );
        }

        m_WaterDispenser.animation[m_WaterDispenserActionAnim.name].time = t * m_WaterDispenserActionAnim.length;
    }

    /// <summary>
    /// Sets teh animation to a keyframe, based on the z percentage into the anim.
    /// </summary>
    /// <param name="t">The step to set the unified anim. </param>
    private void SetWaterPropAnimStep( float t ) {
        if( m_WaterProp == null || m_WaterActionAnim == null || m_WaterProp.animation == null ) {
            return;
        }
        if( m_WaterProp.animation[m_WaterActionAnim.name] == null ) {
            m_WaterProp.animation.AddClip( m_WaterActionAnim, m_WaterActionAnim.name );
        }
        if( !m_WaterProp.animation.IsPlaying( m_WaterActionAnim.name ) ) {
            // Speed zero freezes the clip so that its time acts as a scrub position driven by the
            // fill level.
            m_WaterProp.animation[m_WaterActionAnim.name].speed = 0.0f;
            m_WaterProp.animation.Play( m_WaterActionAnim.name );
        }

        m_WaterProp.animation[m_WaterActionAnim.name].time = t * m_WaterActionAnim.length;
    }


    private AnimationClip GetRandomIdleClip() {
        // Returns null when no idle clips are set; m_ClientIdles itself must not be null.
        return m_ClientIdles.Length > 0 ? m_ClientIdles[Random.Range(0, m_ClientIdles.Length)] : null;
    }
}
