/*
 * Drives one block of a stacking game through its life: waiting in the launcher, launching, loose
 * under physics, fixed in the tower, or fallen. A slow-update loop measures movement and rotation
 * against the previous tick. It marks loose pieces that drop off screen as fallen, and fixes loose
 * pieces once they stay still long enough. Collisions turn a launching piece loose, bounce it,
 * push other pieces, may loosen fixed pieces during a timed window, and play effects.
 * CalculateLines turns the piece's height into board line numbers and a perfect-placement flag,
 * and reports changes to Board. Initialize must run before the scale, line or lighting setters,
 * because they write to the property block it creates.
 */
using System.Collections.Generic;
using DropnUp;
using Fennevo;
using Fennevo.Audio;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Audio;

public class GamePiece : BaseBehaviour
{
    /// <summary>
    /// Of these states, only Loose is counted in Board.instance.piecesLoose, and the state setter
    /// keeps that count.
    /// </summary>
    public enum State { InLauncher, Launching, Loose, Fixed, Fell }
    
    // --------------------------------------------------------------------------------------
    // SHADER PROPERTIES

    private static readonly int ID_SCALE            = Shader.PropertyToID("_PieceScale");
    /// <summary>
    /// Shader IDs are resolved once. RelativeScale, CenterLine and SetLightingTexture write to them
    /// through materialProps.
    /// </summary>
    private static readonly int ID_LINE             = Shader.PropertyToID("_BoardLine");
    private static readonly int ID_LIGHTING_TEX     = Shader.PropertyToID("_LightingTex");
    
    
    // --------------------------------------------------------------------------------------
    // INSPECTOR FIELDS

    [Tooltip("Whether this piece has been pre-built in the tower and should never move.")]
    public bool isPreBuiltStatic = false;
    [FoldoutGroup("VFX"), Required] public ShockwaveEmitter shockwaveEmitter;

    [FoldoutGroup("References"), Required] public MeshRenderer Renderer;
    /// <summary>
    /// Created and filled from the renderer in Initialize. Each change is pushed back with
    /// SetPropertyBlock, which sets per-renderer values without editing the shared material.
    /// </summary>
    private MaterialPropertyBlock materialProps;
    [FoldoutGroup("References"), Required] public BoxCollider Collider;
    [FoldoutGroup("References"), Required] public Rigidbody Rigidbody;
    [FoldoutGroup("References"), Required] public RewindTracker rewindTracker;
    [FoldoutGroup("References"), Required] public ParticleSystem particles;
    

    
    // --------------------------------------------------------------------------------------
    // PERSISTENT STATE
    
    private State _state = State.InLauncher;
    /// <summary>
    /// Set by a permanent Fix. Such pieces are never loosened by collisions, keep their particles
    /// at cleanup, and get the special material after an achievement.
    /// </summary>
    [HideInInspector] public bool hasSpecialFeatures = false;
    [HideInInspector] public int number = 0;
    
    /// <summary>
    /// Theme collision pitch stored by PrepareSFX; each collision sound offsets its pitch from this
    /// value by the piece's width.
    /// </summary>
    private float originalPitch;
    
    // The index of the lines in the layers mask the piece overlaps with

    public int[] lines { get; private set; } = new int[1];

    // --------------------------------------------------------------------------------------
    
    private Vector3 _relativeScale;
    /// <summary>
    /// Snapshot from the previous slow-update tick, compared with the current local transform to
    /// derive isMoving and isRotating.
    /// </summary>
    private Vector3 lastPosition;
    private Quaternion lastRotation;
    
    /// <summary>
    /// A value above Settings.downsizeTolerance makes IsDownsized true, and a downsized piece is
    /// never perfectly placed.
    /// </summary>
    [HideInInspector] public float downsizeAmount = 0;
    /// <summary>
    /// Ensures Board.OnNewPieceFixed fires only the first time, even if the piece is loosened and
    /// fixed again later.
    /// </summary>
    [HideInInspector] public bool hasPreviouslyBeenFixed = false;
    /// <summary>
    /// Seconds spent loose while the board is unpaused. Loose resets it, and so can collisions. It
    /// drives both the auto-fix timing and the initial bounce wait.
    /// </summary>
    [HideInInspector] public float timeLoose = 0;

    AudioSource collisionAudio;

    int centerLine = 0;
    [HideInInspector] public bool wasPerfectHorizontal = false;
    public bool isRotating { get; private set; }
    public bool isMoving { get; private set; }
    [HideInInspector] public bool isPerfectlyPlaced = false;
    /// <summary>
    /// Starts true when Settings.dynamicCollisionDuration is positive. _OnDynamicCollisionsStart
    /// clears it after that duration, and Fix only schedules cleanup once it is false.
    /// </summary>
    [HideInInspector] public bool loosePiecesOnCollision = false;
    /// <summary>
    /// Holds the window timer so later collisions from this piece do not start another one.
    /// </summary>
    [HideInInspector] public CoroutineHandle dynamicCollisionsHandle;
    
    public static GamePieceSettings Settings => GamePieceSettings.Instance;

    // --------------------------------------------------------------------------------------
    
    public State state
    {
        get => _state;
        set
        {
            // The early return keeps the loose counter from moving on a no-op assignment; setting
            // Loose twice would otherwise count the piece twice. The checks below read the old
            // state, so the field is assigned last.
            if (_state == value) return;

            // Logic for the number of pieces that are currently loose
            {
                // The piece is no longer loose
                if (_state == State.Loose)
                    Board.instance.piecesLoose--;
                
                // Starting to loosen
                else if (value == State.Loose)
                    Board.instance.piecesLoose++;
            }
            
            _state = value;
        }
    }

    public bool IsInLauncher => state == State.InLauncher;
    public bool IsLaunching  => state == State.Launching;
    public bool IsLoose      => state == State.Loose;
    public bool IsFixed      => state == State.Fixed;
    public bool IsRewinding  => rewindTracker.IsRewinding;

    public bool HasFell      => state == State.Fell;
    
    public Vector3 RelativeScale
    {
        get => _relativeScale;
        
        set
        {
            _relativeScale = value;
            // Mass scales with volume. For example, a relative scale of (2,1,1) gives twice
            // Settings.baseMass.
            Rigidbody.mass = Settings.baseMass * RelativeScale.x * RelativeScale.y * RelativeScale.z;
            materialProps.SetVector(ID_SCALE, RelativeScale);
            Renderer.SetPropertyBlock(materialProps);

            {
                var main = particles.main;
                // The particle cap also scales with volume and is rounded to the nearest whole
                // particle.
                main.maxParticles = Mathf.RoundToInt(Theme.Piece.specialParticlesPerBlock * RelativeScale.x * RelativeScale.y * RelativeScale.z);
            }
        }
    }
    
    /// <summary>
    /// Replaces the array rather than editing it, so CalculateLines can keep the old array as
    /// previousLines for Board.
    /// </summary>
    private void SetLines(params int[] lines)
    {
        this.lines = lines;
    }
    
    /// <summary>
    /// Get if the given line intersects with this piece
    /// </summary>
    public bool IsAtLine(int line)
    {
        // Linear scan; the array holds one to three entries, as set by CalculateLines.
        for (int i = 0; i < lines.Length; i++)
            if (line == lines[i]) return true;
        return false;
    }
    
    /// <summary>
    /// The most centered line in which the piece intersects with.
    /// </summary>
    public int CenterLine
    {
        get => centerLine;
        set
        {
            centerLine = value;
            // The center line is also sent to the shader as a float.
            materialProps.SetFloat(ID_LINE, value);
            Renderer.SetPropertyBlock(materialProps);
        }
    }
    
    /// <summary>
    /// Tracks the line in which the piece has been placed in a perfect way, even if it's intersecting with many lines.
    /// </summary>
    public int perfectLine { get; private set; } = 0;
    
    public bool LaunchedVertically { get; set; }
    
    public float baseSize { get; private set; }
    
    /// <summary>
    /// World size from the relative scale. For example, relative (2,1,1) with baseSize 0.5 gives
    /// (1, 0.5, 0.5).
    /// </summary>
    public Vector3 Scale => Vector3.Scale(RelativeScale, new Vector3(baseSize, baseSize, baseSize));
    /// <summary>
    /// Only the x scale counts, and the result is truncated. For example, scorePerBlock 10 with x 2
    /// gives 20.
    /// </summary>
    public int ScoreValue => (int) (Settings.scorePerBlock * RelativeScale.x);
    
    public bool IsKinematic
    {
        get
        {
            return Rigidbody != null && Rigidbody.isKinematic;
        }
        set
        {
            // Acts only on a real change and skips pieces whose Rigidbody was removed by
            // CleanupComponents. The collision mode is switched to Discrete before the body turns
            // kinematic, and back to ContinuousDynamic only after it stops being kinematic,
            // because Unity does not support ContinuousDynamic on kinematic bodies.
            if (Rigidbody && Rigidbody.isKinematic != value)
            {
                if (value)
                {
                    Rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
                    Rigidbody.isKinematic = true;
                }
                else
                {
                    Rigidbody.isKinematic = false;
                    Rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                }
            }
        }
    }
    
    public bool IsColliding { get; private set; }
    public bool HasCollided { get; set; }

    public AudioSource CollisionAudio
    {
        get
        {
            // Fetched on first use. PrepareSFX returns early when no AudioSource is attached.
            if (collisionAudio == null)
                collisionAudio = GetComponent<AudioSource>();
            return collisionAudio;
        }
    }

    /// <summary>
    /// Is true after having run all the Start() coroutines.
    /// </summary>
    public bool isReady { get; private set; } = false;
    /// <summary>
    /// Set in OnDestroy. The periodic line recalculation and Destroy check it.
    /// </summary>
    public bool isDestroyed { get; private set; } = false;
    
    // --------------------------------------------------------------------------------------
    // TICKS
    
    // This should only be called once all the blocks have been created because otherwise the board won't init
    public void Initialize()
    {
        // Stays false while setup runs.
        isReady = false;

        materialProps = new MaterialPropertyBlock();
        Renderer.GetPropertyBlock(materialProps);
        
        // The initial local y scale becomes the unit size used by Scale, Width and Height.
        baseSize = transform.localScale.y;
        
        loosePiecesOnCollision = Settings.dynamicCollisionDuration > 0;
        
        PrepareSFX();
        
        // Tied to the game object through CancelWith, so the loop does not outlive the piece.
        Timing.RunCoroutine(_SlowUpdate().CancelWith(gameObject), Segment.SlowUpdate);
        
        isReady = true;
    }

    private void Start()
    {
        Initialize();
    }

    private void Update()
    {
        // Loose time only accumulates in the Loose state and while the board is unpaused.
        if (state != State.Loose || Board.instance.isPaused) return;
        
        timeLoose += Time.deltaTime;
    }

    IEnumerator<float> _SlowUpdate()
    {
        while (true)
        {
            
            if (!Board.instance.isPaused)
            {
                // Moving
                if (IsInLauncher || IsFixed || Rigidbody.isKinematic)
                {
                    isMoving = false;
                }
                else
                {
                    isMoving = Vector3.Distance(lastPosition, transform.localPosition) > Settings.minPositionChange;
                }
                
                // Rotating
                {
                    // Rotation is measured in every state, unlike movement, and feeds the auto-fix
                    // checks and ExecuteWhenStopMoving.
                    isRotating = Mathf.Abs(Quaternion.Angle(lastRotation, transform.localRotation)) > Settings.minRotationChange;
                }

                
                // Only loose pieces that are not rewinding are checked for falling or auto-fixing.
                if (state == State.Loose && !IsRewinding)
                {
                    if (isMoving || isRotating)
                    {
                        // A piece counts as fallen only when it is both outside the board's x
                        // range and below the bottom of the screen.
                        if (IsOffBoard && PositionInScreen(DropnUp.System.MainCamera).y < 0)
                        {
                            // Leaving Loose lowers the loose counter. Disabling the collider stops
                            // further contacts. Reporting an empty line set removes the piece from
                            // its lines on the board.
                            state = State.Fell;
                            Collider.enabled = false;
                            Timing.CallDelayed(0.3f, () =>
                            {
                                if (Board.instance.isRunning)
                                    IsKinematic = true;
                            });
                            Board.instance.OnPieceChangedLine(this, lines, new int[0], false);
                            EventManager.Trigger_OnPieceFell(this);
                        }
                    }
                    else if (Board.instance.piecesLoose >= Settings.minPiecesLoose)
                    {
                        // After maxTimeLooseWhileRotated seconds a piece is fixed at any angle,
                        // and after maxTimeLoose seconds only if it is axis-aligned. For example,
                        // with limits of 1 and 3 seconds, a tilted still piece waits 3 seconds and
                        // a square one 1 second.
                        if (timeLoose > Settings.maxTimeLooseWhileRotated)
                        {
                            Fix();
                        }
                        else if (timeLoose > Settings.maxTimeLoose)
                        {
                            if (IsPerfectlyRotated) Fix();
                        }
                    }
                }
    
                // The snapshot is taken only while unpaused and is the reference for the next
                // tick.
                lastPosition = transform.localPosition;
                lastRotation = transform.localRotation;
            }

            yield return 0;
        }
    }

    // --------------------------------------------------------------------------------------
    // EVENTS

    private void OnCollisionEnter(Collision collision)
    {
        // Any exit clears the flag, so with several contacts it reflects the most recent event.
        IsColliding = true;
        HasCollided = true;

        // If piece is fixed after automatic fall, it should not have sides neither top collisions, and VFX should not be triggered
        if (state == State.Fixed) return;
        
        // Null when the other object is not a piece, such as the ground.
        GamePiece collisionPiece = collision.gameObject.GetComponent<GamePiece>();
        // First contact after launch. Loose moves the piece out of Launching, so this branch runs
        // once per launch.
        if (state == State.Launching)
        {
            Loose();
            
            // Bounce up
            
            var velocity = Vector3.Scale(Rigidbody.velocity, Settings.firstCollisionBounceAngularFactor);
            velocity.y = Mathf.Min(velocity.y, 0);
            velocity.y += Settings.firstCollisionBounce * Settings.baseMass / (1 + (Rigidbody.mass - Settings.baseMass) / Settings.baseMass * Settings.firstCollisionBounceMassFactor);
            
            Rigidbody.velocity = velocity;

            // Only a non-fixed piece that was hit gets pushed. The impulse uses this piece's mass,
            // and its upward part is capped by Settings.maxCollisionImpulse.
            if (Settings.collisionStrength != 0 && collisionPiece != null && !collisionPiece.IsFixed)
            {
                float strength = Settings.collisionStrength * Settings.baseMass / (1 + (Rigidbody.mass - Settings.baseMass) / Settings.baseMass * Settings.firstCollisionBounceMassFactor);
                
                var vec = Vector3.Scale(collision.impulse, new Vector3(strength, strength, strength));
                vec.y = Mathf.Min(vec.y, Settings.maxCollisionImpulse);
            
                collision.collider.attachedRigidbody.AddForce(vec, ForceMode.Impulse);
            }
            
            // Together with the check below, this emits exactly one shockwave on the first
            // contact, whichever theme setting applies.
            if (!Theme.Piece.alwaysEmitShockwaves)
                EmitShockwave();
            
            // The landed event waits 0.15 s and fires only if the piece is still loose and not
            // rewinding, using the lines computed then.
            Timing.CallDelayed(0.15f, () =>
            {
                if (IsLoose && !IsRewinding)
                    EventManager.Trigger_OnPieceLanded(this, CalculateLines());
            });
            
        }

        if (loosePiecesOnCollision)
        {
            // If the loosePiecesOnCollision flag is enabled, the fixed pieces that collide with the launched piece will become loose
            if (!dynamicCollisionsHandle.IsValid)
                dynamicCollisionsHandle = Timing.RunCoroutine(_OnDynamicCollisionsStart());

            if (collisionPiece)
            {
                // Hitting a loose piece restarts its loose timer, which delays its auto-fix.
                // Hitting a fixed piece loosens it, unless it is special, pre-built, or already
                // stripped of its Rigidbody.
                if (collisionPiece.IsLoose && Settings.resetTimeLooseEveryCollision) collisionPiece.timeLoose = 0;
            
                else if (collisionPiece.IsFixed && !collisionPiece.hasSpecialFeatures && !collisionPiece.isPreBuiltStatic && collisionPiece.Rigidbody != null)
                {
                    collisionPiece.Loose();

                    if (Settings.collisionStrength != 0)
                    {
                        // This push uses the hit piece's mass and has no vertical cap.
                        float strength = Settings.collisionStrength * Settings.baseMass / (1 + (collision.collider.attachedRigidbody.mass - Settings.baseMass) / Settings.baseMass * Settings.firstCollisionBounceMassFactor);
                
                        var vec = Vector3.Scale(collision.impulse, new Vector3(strength, strength, strength));
            
                        collision.collider.attachedRigidbody.AddForce(vec, ForceMode.Impulse);
                    }
                }
            }
        }
        
        // VFX and SFX don't happen if the piece just fell on the tower, so the collision is a fixed piece
        if (state != State.Fixed)
        {
            if (Theme.Piece.alwaysEmitShockwaves)
                EmitShockwave();
        
            if (SFX.Enabled)
            {
                // Uses the larger of the x and y relative speeds, times sensitivity, capped and
                // normalised, then scaled by the theme volume. For example, speed 5, sensitivity
                // 1, cap 10 and theme volume 0.8 give 0.4. Negative results clamp to 0, and
                // anything below 0.05 stays silent.
                float volume = (Mathf.Min(Mathf.Max(collision.relativeVelocity.x, collision.relativeVelocity.y) * Theme.Piece.collisionSensitivity, Settings.maxCollisionVelocity)/Settings.maxCollisionVelocity) * Theme.Piece.collision.volume;
                volume = Mathf.Clamp(volume, 0, 1);
                if (volume >= 0.05f)
                {
                    CollisionAudio.volume = volume;
                    // A piece of width 1 plays at the original pitch; wider pieces shift the pitch
                    // by collisionPitchChangeWithSize for each extra unit.
                    CollisionAudio.pitch = originalPitch + Theme.Piece.collisionPitchChangeWithSize * (Width() - 1);
                    CollisionAudio.Play();
                }
            }
        }
        
    }

    private void OnCollisionExit(Collision collision)
    {
        IsColliding = false;
    }

    void OnEnable()
    {
        // The subscriptions here and in OnDisable are paired, so a disabled piece receives no game
        // events.
        EventManager.Instance.OnAchievementCompleted += OnAchievementCompleted;
        EventManager.Instance.OnGameCompleted += OnGameCompleted;
    }

    void OnDisable()
    {
        EventManager.Instance.OnAchievementCompleted -= OnAchievementCompleted; 
        EventManager.Instance.OnGameCompleted -= OnGameCompleted;
    }

    void OnDestroy()
    {
        isDestroyed = true;
    }
    
    private void OnAchievementCompleted(string name)
    {
        // The achievement name is ignored. The material is chosen only by hasSpecialFeatures, and
        // the sound settings are reapplied from the theme.
        if (hasSpecialFeatures)
            Renderer.material = Theme.Piece.specialMaterial;
        else
            Renderer.material = Theme.Piece.materials[0];

        PrepareSFX();
    }
    
    private void OnGameCompleted(int score, int lineReached, float gameDuration)
    {
        // At game end, pieces that fell, or that lie off the board and below the screen, are
        // destroyed.
        if (HasFell || (IsOffBoard && PositionInScreen(DropnUp.System.MainCamera).y < 0))
        {
            Destroy();
        }
    }

    // --------------------------------------------------------------------------------------
    // METHODS

    /// <summary>
    /// Resize
    /// </summary>
    /// <param name="scale">The amount to MULTIPLY by</param>
    /// <returns>The new localScale of the piece</returns>
    public Vector3 Resize(Vector3 scale)
    {
        var currentScale = transform.localScale;
        // Multiplies the current local scale per axis. baseSize and RelativeScale are left
        // unchanged.
        var newScale = new Vector3(currentScale.x * scale.x, currentScale.y * scale.y, currentScale.z * scale.z);
        
        transform.localScale = newScale;

        return newScale;
    }
    
    /// <summary>
    /// Loosens the piece up, checking its lines and continuously updating them according to its movement.
    /// </summary>
    public void Loose()
    {
        // The setter raises the loose count if the piece was not already loose, and clearing
        // kinematic restores continuous collision detection.
        state = State.Loose;
        timeLoose = 0;
        IsKinematic = false;
        
        // For maxTimeLooseWhileRotated seconds, lines are recomputed every
        // routineCalculationInterval. Ticks are skipped while the piece is destroyed, fixed,
        // rewinding or overhanging the board. Each call to Loose starts its own timer.
        Timing.CallPeriodically(Settings.maxTimeLooseWhileRotated, Settings.routineCalculationInterval, () =>
        {
            if (isDestroyed || IsFixed || IsRewinding || !IsCompletelyWithinBoard) return;
            
            CalculateLines();
        });
    }

    public IEnumerator<float> _OnDynamicCollisionsStart()
    {
        // Keep loosening the fixed pieces that get hit during the dynamic collisions period
        yield return Timing.WaitForSeconds(Settings.dynamicCollisionDuration);
        
        // Then stop loosening the pieces that the launched piece collides with
        loosePiecesOnCollision = false;
    }
    
    /// <summary>
    /// Fixed and calculates its lines the last time for the player to see it's perfectly placed.
    /// </summary>
    public void Fix(bool permanently = false)
    {
        // A piece outside the board's x range is never fixed.
        if (IsOffBoard) return;
            
        if (timeLoose < Settings.initialBounceTime)
        {
            // Retries once the initial bounce has passed. For example, with initialBounceTime 0.5
            // and timeLoose 0.2, the retry comes after 0.35 s.
            Timing.CallDelayed(Settings.initialBounceTime - timeLoose + 0.05f, () => Fix(permanently)); // Small offset to avoid indivisible float issues
            return;
        }

        if (!permanently)
        {
            // A normal fix only freezes physics.
            IsKinematic = true;
        }

        else
        {
            hasSpecialFeatures = true;
            
            // Snaps to the identity rotation, to roughly a 90° turn about z when vertical, or to
            // roughly a 90° turn about y otherwise.
            transform.localRotation = IsHorizontal ? Quaternion.identity : IsVertical ? new Quaternion(0,0,0.7f,0.7f) : new Quaternion(0,0.7f,0,0.7f);

            // If the piece has a Rigidbody, let it freeze in position and then add some stability by making it kinematic.
            if (Rigidbody != null)
            {
                // Freezes everything except vertical position so the piece can settle down. It
                // turns kinematic once it has stopped moving, plus 0.08 s.
                Rigidbody.constraints = RigidbodyConstraints.FreezeAll & ~RigidbodyConstraints.FreezePositionY;
                IsKinematic = false;
                ExecuteWhenStopMoving(0.08f, () => IsKinematic = true);
            }
        }

        // One more time to make sure the lines are the ones the player sees
        if (state == State.Fixed) return;
        
        // Set before CalculateLines so the lines are taken from the resting pose. The Fixed check
        // above makes a repeat call skip this and the board notification.
        state = State.Fixed;
        CalculateLines();

        if (!hasPreviouslyBeenFixed)
        {
            Board.instance.OnNewPieceFixed(this, lines);
        }
        
        hasPreviouslyBeenFixed = true;
        
        // While this piece's collision window is open, it does not schedule cleanup here.
        if (!loosePiecesOnCollision)
            ScheduleComponentCleanup();
    }

    public void ExecuteWhenStopMoving(float delay, System.Action action)
    {
        Timing.RunCoroutine(_ExecuteWhenStopMoving(delay, action));
    }

    IEnumerator<float> _ExecuteWhenStopMoving(float delay, System.Action action)
    {
        // Waits at least one frame, then until the piece is still and past its initial bounce. The
        // loop also ends if the piece is destroyed.
        yield return 0;
        
        while (this != null && (isMoving || isRotating || timeLoose < Settings.initialBounceTime))
        {
            yield return 0;
        }

        // The optional extra delay runs after the piece settles, and then the action runs.
        if (delay > 0)
            yield return Timing.WaitForSeconds(delay);

        action();
    }

    /// <summary>
    /// Rewinding a fixed piece to a non-fixed state cancels the pending cleanup, so it keeps the
    /// components it needs to move again.
    /// </summary>
    public void OnRewinded(GamePiece.State targetState)
    {
        // CAREFULL When changing this to being based on "HasCollided". That new functionality might break the camera rewind
        if (IsFixed && targetState != State.Fixed)
        {
            CancelComponentCleanup();
        }
    }

    void ScheduleComponentCleanup()
    {
        // Cleanup runs on the next piece release; a piece fixed again is subscribed only once.
        EventManager.Instance.OnPieceReleased -= CleanupComponents;
        EventManager.Instance.OnPieceReleased += CleanupComponents;
    }

    /// <summary>
    /// Runs only for a piece that is still fixed, and unsubscribes first so it runs once. After it,
    /// Rigidbody is gone, so IsKinematic does nothing and collisions no longer loosen the piece.
    /// Particles are kept only for perfectly placed or special pieces.
    /// </summary>
    void CleanupComponents(GamePiece ignored)
    {
        if (!IsFixed) return;
        
        CancelComponentCleanup();
        Destroy(rewindTracker);
        Destroy(Rigidbody);
        Destroy(shockwaveEmitter);
        Destroy(collisionAudio);
        
        if (!isPerfectlyPlaced && !hasSpecialFeatures)
            Destroy(particles);
    }

    void CancelComponentCleanup()
    {
        EventManager.Instance.OnPieceReleased -= CleanupComponents;
    }
    
    public void SetColor(Color color)
    {
        Coloring.SetColor(gameObject, color);
    }

    public void EmitShockwave()
    {
        // Shockwaves are sized by the piece's local scale.
        shockwaveEmitter.Emit(transform.localScale);
    }

    public void Destroy()
    {
        // Guards against destroying the object again after OnDestroy.
        if (isDestroyed) return;
        
        Destroy(gameObject);
    }

    // --------------------------------------------------------------------------------------
    // LOGIC
    
    public Vector3 Bounds => Collider.bounds.size;

    public float Width()
    {
        float eulerZ = transform.rotation.eulerAngles.z;
        // A z angle within 45–135° or 225–315° means the piece lies on its side, so the world
        // bounds' y is its width. For example, a 2×1 piece turned 90° has bounds (1,2) and width
        // 2. The result is never below baseSize.
        var width = (eulerZ > 45 && eulerZ < 135) || (eulerZ > 225 && eulerZ < 315) ? Bounds.y : Bounds.x;
        return Mathf.Max(baseSize, width);
    }

    public float Height()
    {
        // Reads the same Euler angles as Width and swaps the axes the same way.
        float eulerZ = Rotation.z;
        var height = (eulerZ > 45 && eulerZ < 135) || (eulerZ > 225 && eulerZ < 315) ? Bounds.x : Bounds.y;
        return Mathf.Max(baseSize, height);
    }

    public Vector3 Rotation => transform.rotation.eulerAngles;

    public bool IsHorizontal
    {
        get
        {
            var euler = Rotation;
            // Horizontal when the y and z angles are near 0 or 180, or when all three Euler angles
            // are exactly equal.
            return (IsZeroRotation(euler.y) && IsZeroRotation(euler.z)) || euler.x == euler.y && euler.x == euler.z && euler.y == euler.z;
        }
    }

    public bool IsVertical
    {
        get
        {
            var euler = Rotation;
            // Vertical when x is near 0 or 180 and z is near 90 or 270.
            return IsZeroRotation(euler.x) && IsQuarterRotation(euler.z);
        }
    }

    public bool IsTransversal
    {
        get
        {
            var euler = Rotation;
            return (IsQuarterRotation(euler.y) && IsZeroRotation(euler.z)) || (IsQuarterRotation(euler.x) && IsZeroRotation(euler.y) && IsQuarterRotation(euler.z));
        }
    }
    
    /// <summary>
    /// Returns if an angle is considered zero within the perfect rotation tolerance of the piece settings
    /// </summary>
    private bool IsZeroRotation(float rotation)
    {
        // Folding into [0,180) treats half-turns as equal. For example, with tolerance 5, an angle
        // of 358 folds to 178, which is above 175 and counts as zero.
        float repeat = Mathf.Repeat(rotation, 180);
        float tolerance = Settings.perfectRotationTolerance;
        
        return repeat < tolerance || repeat > 180 - tolerance;
    }
    
    /// <summary>
    /// Returns if an angle is considered a quarter rotation (90 degrees) within the perfect rotation tolerance of the piece settings
    /// </summary>
    private bool IsQuarterRotation(float rotation)
    {
        // For example, 272 folds to 92, which lies inside 85–95 with tolerance 5.
        float repeat = Mathf.Repeat(rotation, 180);
        float tolerance = Settings.perfectRotationTolerance;
        
        return repeat > 90 - tolerance && repeat < 90 + tolerance;
    }
    
    public int[] CalculateLines()
    {
        // Unity's overloaded comparison makes a destroyed piece return an empty array.
        if (this == null) return new int[0];

        // Lines stay frozen while launching or rewinding.
        if (IsLaunching || IsRewinding) return lines;

        float pivot = transform.localPosition.y;
        // One layer is the piece's own local height: scale times collider size.
        float height = transform.localScale.y * Collider.size.y;
        int lineCenter = 1;
        
        // Each full layer above startY adds one line, and the remainder of pivot decides
        // perfection. For example, landingY 0, height 1 and yTolerance 0.1 give startY 0.9; a
        // pivot of 2.5 steps to 1.5 and then 0.5, so lineCenter is 3.
        float startY = Settings.landingY + height - Settings.yTolerance;
        
        if (RelativeScale.x == 2 && IsVertical)
        {
            // A vertical double-width piece is lowered by a quarter of its x scale, so its center
            // line is the lower of the two it spans.
            pivot -= transform.localScale.x/4;
        }
        
        while (pivot > startY)
        {
            lineCenter++;
            pivot -= height; 
        }

        // Perfect placement needs all of these: the leftover pivot within yTolerance of landingY,
        // not moving, axis-aligned rotation, fully inside the board, near the board's z, and not
        // downsized. In the example above, 0.5 is not below 0.1, so that piece is not perfect.
        bool _isPerfectlyPlaced = pivot < (Settings.landingY + Settings.yTolerance) && !isMoving && IsPerfectlyRotated && IsCompletelyWithinBoard && IsInBoardZ && !IsDownsized;
        
        // The initial one-element array holds 0, which marks lines as never computed.
        if (lines[0] == 0 || CenterLine != lineCenter || isPerfectlyPlaced != _isPerfectlyPlaced)
        {
            // Register events only if there was no previous line or the center/perfection status changed
            var previousLines = lines;
            
            // Vertical long pieces span several lines: a scale of 2 covers the center line and the
            // one above; any other scale above 1 covers the lines below and above the center too.
            if (RelativeScale.x > 1 && IsVertical)
            {
                if (RelativeScale.x == 2)
                {
                    SetLines(lineCenter, lineCenter + 1);
                }
                else
                {
                    SetLines(lineCenter - 1, lineCenter, lineCenter + 1);
                }
            }
            else
            {
                SetLines(lineCenter);    
            }
            CenterLine = lineCenter;
            isPerfectlyPlaced = _isPerfectlyPlaced;
            
            // Board receives both the old and new line sets, plus the perfection flag.
            Board.instance.OnPieceChangedLine(this, previousLines, lines, _isPerfectlyPlaced);

            if (_isPerfectlyPlaced)
            {
                // Updated only on a perfect result, so it keeps the last line where the piece sat
                // perfectly.
                perfectLine = lineCenter;
                wasPerfectHorizontal = IsHorizontal;
            }
        }
        
        return lines;
    }

    /// <summary>
    /// Compares world x with the board's edges, so any part of the board's range counts as on it.
    /// </summary>
    public bool IsOffBoard => transform.position.x < Board.instance.startX || transform.position.x > Board.instance.endX;
    public bool IsInBoardZ => Mathf.Abs(transform.position.z - Board.instance.Baseline.z) < Settings.zTolerance;
    
    public bool IsCompletelyWithinBoard
    {
        get
        {
            // Rays are cast upward from ground height at points just outside each edge, widened by
            // the tolerance. If the collider's bounds cross either ray, the piece overhangs the
            // board.
            if (IsOffBoard) return false;

            Vector3 position = Board.instance.ground.transform.position;
            float startX = Board.instance.startX - Settings.perfectWithinBoardTolerance;
            position.x = startX;
            var rayStart = new Ray(position, Vector3.up);
            if (Collider.bounds.IntersectRay(rayStart)) return false;
            
            float endX = Board.instance.endX + Settings.perfectWithinBoardTolerance;
            position.x = endX;
            var rayEnd = new Ray(position, Vector3.up);
            if (Collider.bounds.IntersectRay(rayEnd)) return false;

            return true;
        }
    }

    public bool IsPerfectlyRotated => IsHorizontal || IsVertical || IsTransversal;

    /// <summary>
    /// Tolerance lets small reductions still count as full size.
    /// </summary>
    public bool IsDownsized => downsizeAmount > Settings.downsizeTolerance;

    public void EmitParticles()
    {
        particles.Play();
    }

    public void DisableParticles(bool immediately = true)
    {
        // An immediate stop pauses and clears the particles. Otherwise looping is turned off so
        // the current cycle finishes.
        if (immediately)
        {
            particles.Pause();
            particles.Clear(true);
        }
        else
        {
            var main = particles.main;
            main.loop = false;
        }
    }

    public void SetLightingTexture(Texture texture)
    {
        materialProps.SetTexture(ID_LIGHTING_TEX, texture);
        Renderer.SetPropertyBlock(materialProps);
    }

    /// <summary>
    /// Copies the theme's collision clip, mixer group, volume and pitch. It runs from Initialize
    /// and again after an achievement.
    /// </summary>
    public void PrepareSFX()
    {
        if (CollisionAudio == null) return;
        
        originalPitch = Theme.Piece.collision.pitch;
        CollisionAudio.clip = Theme.Piece.collision.clip;
        CollisionAudio.outputAudioMixerGroup = Theme.Piece.collision.output;
        CollisionAudio.volume = Theme.Piece.collision.volume;
    }
}
