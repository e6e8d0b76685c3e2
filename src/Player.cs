using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Tools;

public class Player : MonoBehaviour
{
    public bool RotateCharacter = true;
    public float HitForceDivider = 5;
    public float HitForceXZ = 60.0f;
    public float HitForceY = 80.0f;
    public float RotationForce = 100.0f;
    public float MoveForce = 1.4f;
    public float DeathAltitude = -20.0f; //when character's y reaches this value, he's considered dead
    public float AfterHitTimeToSafety = 2.0f; //after such time pushes are no longer considered a result of the player's hit
    public float AfterPushedTimeToSafety = 1.0f; //after such time pushes are no longer considered a result of other player's behaviour

    public bool DBHitForceInfo = true;          //log force info when hit
    public bool DBPowerupOnOff = true;          //log powerup start/end
    public bool DBJointUnjoint = true;          //log unjoints

    public PlayerInfo PlayerInfo;

    public Material[] PlayerMaterials = new Material[2];
    public Material[] DirectionIndicatorMaterials = new Material[2];
    public Texture[] PowerLevelTextures;        //array of textures for power level. [0] is default

    public Rigidbody Comp_RigidBody;
    public BoxCollider Comp_BoxCollider;

    public MeshRenderer Comp_MeshRenderer;

    //We can afford holding these as components (instead of holding just an array for example) because we won't need more than one of those per player
    public Transform Comp_Transform;
    public MeshRenderer Comp_DI_MeshRenderer;                 //renderer for direction indicator
    public Projector Comp_ShadowProjector;                //Shadow projector
    public SpawnProtectionMarker Comp_SpawnProtectionMarker;  //Container class for spawn protection old and new markers.
    public GameObject Comp_DirectionMarker;           //Arrow above player showing the character's rotation (clockwise, that is) - added for better gameplay feedback.
    public GameObject Comp_RespawnTrails;             //Container for respawn trail renderers
    public TrailRenderer[] Comp_RespawnTrailRenderers;    //Trails which get activated when player reaches death altitude (they're important - Animator state can't assure we're gonna make it in time)
    public TrailRenderer[] Comp_PowerupTrailRenderers;    //Trails for powerups [DM (red), DHF (orange), FFL (purple), SD (blue)] - from left.

    public AudioClip[] PunchSounds;                    //match each punch sound to play and effect
    public GameObject DeathEffect;
    public GameObject HitEffect;
    private AudioSource Comp_AudioSource;

    /// <summary>
    /// This counts consecutive frames below the death altitude.
    /// </summary>
    private int readyToDeactivate = 0;          //a counter that protects against instakill.

    private bool[] powerupTrailsFade = new bool[4]; //fade out the trail while true

    private bool isGrounded = false;
    private bool isMoving = false;              //used to check if player is moving
    private bool jointed = false;
    private bool pendingJointUp = false;
    private bool spawnProtected = false;

    public bool DBGrounded;
    public bool DBFaceVelocityAngle;
    public bool DBHitBy;
    public bool DBScore;

    private bool rotationAllowed = true;     //for game start
    private bool movementAllowed = true;     //for game start
    private bool rotateClockwise = true;

    private int powerLevel, currentPowerLevel;

    private int score = 0;
    /// <summary>
    /// The setter does nothing; the score changes only through IncrementPoints, a self-fall or
    /// ResetPlayer.
    /// </summary>
    public int Score
    {
        get { return score; }
        set { }
    }

    private Player lastEnemyThatHitMe = null;
    private Player currentPlayerCollidingWith = null; //so we don't have to get the component every time

    public bool IsSpawnProtected
    {   //for other players to know
        get { return this.spawnProtected; }
        set { }
    }
    public bool SpawnProtected
    {
        get { return this.spawnProtected; }
        private set { }
    }

    //darkness
    bool darknessRaising = true;
    Color invisible = new Color(1, 1, 1, 0);

    public Game CurrentGame
    {
        get;
        set;
    }

    public bool IsActive
    {
        get;
        set;
    }

    private float velocityXZMagnitudeBeforeHit;
    private Vector3 velocityXZBeforeHit;

    private RigidbodyConstraints constraintsOnMove = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
    private RigidbodyConstraints constraintsOnRotation = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

    private string arenaTag = "Arena";
    private string playerTag = "Player";

    private List<Powerup> powerupsList = new List<Powerup>();
    private Dictionary<AttributeType, Attribute> attributes = new Dictionary<AttributeType, Attribute>();

    private string stringColor;

    private int lastScore = -1;     //for window info
    private string playerInfoString = string.Empty; //for window info

    #region Init

    void Awake()
    {
        InitializeComponentsAndObjects();
        InitializeAttributes();
        IsActive = true;
    }

    void Start()
    {
        //initialization for some reason needs to be done in start (rather than awake)
        UpdatePowerLevel(true);
        // The player's name tag color comes from the direction indicator's RGB, written as two hex
        // digits per channel; a red of 1.0 gives "ff".
        stringColor = "<color=#" + ((int)(Comp_DI_MeshRenderer.sharedMaterial.color.r * 255.0f)).ToString("x2") +
                              ((int)(Comp_DI_MeshRenderer.sharedMaterial.color.g * 255.0f)).ToString("x2") +
                              ((int)(Comp_DI_MeshRenderer.sharedMaterial.color.b * 255.0f)).ToString("x2") +
                              "ff>";
    }

    #endregion

    void Update()
    {
        if (IsActive)
        {
            CheckRotation();
            CheckDeath();
            FadeRespawnTrails();
            FadePowerupTrails();
        }

        UpdatePowerups();
        UpdatePowerLevel();
        UpdatePlayerInfo();
    }


    //rotating in FixedUpdate is more stable and preditable. otherwise, Y pos is sometimes added. If you want to change it back to Update, you should keep in mind that FixedRotate is called
    //a fixed number of times per second (rather than time dependant).
    void FixedUpdate()
    {
        //rotation is done in code for more comfortable turning in regards to motion
        if (IsActive && Input.GetKey(PlayerInfo.MoveKey))
        {
            // Angular velocity is zeroed so the player charges in a straight line instead of
            // curving with leftover spin.
            Comp_RigidBody.angularVelocity = Vector3.zero;
            Move();   //rotation doesn't occur when moving
        }
        else if (RotateCharacter)
        {
            Rotate();
        }

        // Velocity is stored after this step's forces are added but before the physics step
        // resolves collisions, so hit code reads the speed from before the impact.
        StoreVelocity();
    }

    #region In-Game collision/count events

    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.tag == arenaTag)
        {
            // Only the first contact with the arena sets the player as grounded; leaving it clears
            // that state.
            OnGroundEnter(); //called once on first enter (OnCollisionStay effectively replaces it)
        }
        else if (collision.collider.tag == playerTag && !spawnProtected)
        {
            currentPlayerCollidingWith = collision.collider.GetComponent<Player>();
            // Contact with a spawn-protected player in either direction does not unjoint anyone.
            if (!currentPlayerCollidingWith.SpawnProtected)   //for when we collide with spawn protected
            {
                currentPlayerCollidingWith.UnJoint();           //get UnJoint methods for every player directly touching us
            }
        }
    }

    void OnCollisionStay(Collision collision)
    {
        if (collision.collider.tag == playerTag && !spawnProtected)
        {
            currentPlayerCollidingWith = collision.collider.GetComponent<Player>();
            if (!currentPlayerCollidingWith.SpawnProtected)   //for when we collide with spawn protected
            {
                currentPlayerCollidingWith.UnJoint();           //get UnJoint methods for every player directly touching us
            }
        }
        else if (collision.collider.tag == arenaTag) //if we collide with floor at the same time as we've been hit by a player - unjoint first
        {
            // Contact with another player comes first in this chain, so it unjoints the player
            // before the arena branch can start a joint.
            JointUp(collision.collider);
        }
    }

    void OnCollisionExit(Collision collision)
    {
        // A push from another player while standing on the ground stays credited only for
        // AfterPushedTimeToSafety.
        if (collision.collider.tag == playerTag && isGrounded && !spawnProtected) //if grounded and hit, we're considered hit for the time of AfterHitTimeToSafety after we touch the ground.
        {
            StartCoroutine("TimedWasHitByCancel", AfterPushedTimeToSafety);   //if hit while falling, but before hitting the ground - effectively we're in the air until we touch the ground again
        }
        else if (collision.collider.tag == arenaTag)
        {
            OnGroundExit();   //we technically shouldn't detect that we've left the floor, but by design of this game we should consider so - too much trouble to do it right
        }
    }

    #endregion

    //called in the beginning and power level is increased only in Update
    private void UpdatePowerLevel(bool manual = false)
    {
        // A speed of exactly zero skips the division, so level 0 is used even if the divider
        // attribute is zero.
        if (velocityXZMagnitudeBeforeHit == 0)
        {
            currentPowerLevel = 0;
        }
        else
        {
            // Power level is the pre-hit XZ speed scaled to the texture count and clamped to the
            // last index; with 4 textures and a divider of 5, a speed of 3 gives (int)(4*3/5) = 2,
            // and any speed of 5 or more gives 3.
            currentPowerLevel = Mathf.Clamp((int)(PowerLevelTextures.Length * velocityXZMagnitudeBeforeHit / attributes[AttributeType.HitForceDivider].Value), 0, PowerLevelTextures.Length - 1);
        }

        // The manual flag forces the texture to be set again even when the level has not changed,
        // which matters after the mesh material has just been swapped.
        if (currentPowerLevel != powerLevel || manual)
        {
            powerLevel = currentPowerLevel;
            // This writes to the shared material, but Awake gives each player its own copy, so
            // other players keep their textures.
            Comp_MeshRenderer.sharedMaterial.SetTexture("_MainTex", PowerLevelTextures[currentPowerLevel]);
        }
    }

    private void UpdatePlayerInfo()
    {
        if (lastScore != score)
        {
            // The text is rebuilt only when the score changes; resetting lastScore to -1 forces a
            // rebuild.
            playerInfoString = string.Format("{0}Player {1}</color>\nScore: {2}\nKey: {3}", stringColor, PlayerInfo.ID + 1, score, PlayerInfo.GetPlayerKeyString(PlayerInfo.ID));
            lastScore = score;
        }
    }

    private void CheckRotation() /*rotation is frozen when turning*/
    {
        // Each key press flips the spin direction, so releasing the key starts a spin the opposite
        // way from the last one.
        if (Input.GetKeyDown(PlayerInfo.MoveKey))
        {
            isMoving = true;
            rotateClockwise = !rotateClockwise;
            // While charging, Y rotation is also frozen so the facing stays fixed; on release only
            // X and Z stay frozen and the player can spin.
            Comp_RigidBody.constraints = constraintsOnMove;
        }
        else if (Input.GetKeyUp(PlayerInfo.MoveKey))
        {
            isMoving = false;
            Comp_RigidBody.constraints = constraintsOnRotation;
        }
    }

    /// <summary>
    /// Death needs the player to be below DeathAltitude on six Update calls while time scale is 1,
    /// so paused or slowed frames never count.
    /// </summary>
    private void CheckDeath()
    {
        if (Comp_Transform.position.y < DeathAltitude && Time.timeScale == 1)
        {
            // The count reaches 5 only after five earlier frames below the altitude; this delay
            // protects against an instant kill.
            if (readyToDeactivate >= 5)
            {
                if (lastEnemyThatHitMe != null)       //if someone hit this player last - add points for him for a kill
                {
                    lastEnemyThatHitMe.IncrementPoints(1);
                    lastEnemyThatHitMe = null;
                }
                else
                {
                    // A fall with no recorded hitter counts as a self-fall and costs 2 points; a
                    // fall after a hit gives the hitter 1 point instead.
                    score -= 2;
                    if (DBScore)
                    {
                        Debug.Log(string.Format("Player {0} suicide. Score -2", PlayerInfo.ID));
                    }
                }

                readyToDeactivate = 0; //when player is disabled it's set to inactive and never reaches this point again.
                // BeginPlayerRespawn is expected to deactivate the player; otherwise IsActive
                // stays true and the count starts again from 0.
                CurrentGame.BeginPlayerRespawn(this);
            }
            
            if (IsActive)
            {
                // Respawn trails are started once, on the first frame below the altitude, because
                // the respawn state cannot be relied on to show them in time.
                if(readyToDeactivate == 0)
                {
                    ResetTrails();
                    Comp_RespawnTrails.SetActive(true);     //now a new set of trails will start to appear
                }
                readyToDeactivate++;
            }
        }
    }

    public void Activate(bool active)
    {
        if (active)
        {
            // Only the position freeze bits are cleared, so any rotation constraints stay as they
            // were.
            Comp_RigidBody.constraints &= ~(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ); //unfreeze pos
            Comp_BoxCollider.enabled = true;
            Comp_MeshRenderer.enabled = true;
            Comp_ShadowProjector.enabled = true;
            Comp_DirectionMarker.SetActive(true);
            IsActive = true;
        }
        else
        {
            ResetTrails();  //hide respawn trails
            Instantiate(DeathEffect, transform.position, Quaternion.identity);
            //Remove all the powerups
            foreach(Powerup powerup in powerupsList)
            {
                InstantPowerupRemove(powerup);
            }
            //now clear the list
            powerupsList.Clear();
            //Remove all coroutined attached to player
            StopAllCoroutines();
            Comp_RigidBody.constraints |= RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ; //freeze pos

            Comp_RigidBody.constraints &= ~RigidbodyConstraints.FreezeRotationY; //unfreeze rotation
            Comp_BoxCollider.enabled = false;
            Comp_MeshRenderer.enabled = false;
            Comp_ShadowProjector.enabled = false;
            Comp_DirectionMarker.SetActive(false);
            //Clear are reset attributes
            foreach(Attribute attribute in attributes.Values)
            {
                attribute.ClearAllModifiers();
            }
            // The dictionary is rebuilt because Mass and Drag attributes hold a reference to the
            // rigidbody, and clearing them writes the base values back.
            attributes.Clear();
            InitializeAttributes();
            //move the player away (especially for spawn protection - so he doesn't block the respawn place)
            Comp_Transform.position = new Vector3(0, 10, 0);
            IsActive = false;
        }
    }

    public void OnRespawn()
    {
        isMoving = false;
        Comp_RigidBody.constraints &= ~RigidbodyConstraints.FreezeRotationY; //unfreeze rotation
    }

    private void Rotate()
    {
        if (rotationAllowed)
        {
            if (rotateClockwise)
            {
                Comp_RigidBody.AddRelativeTorque(0, attributes[AttributeType.RotationForce].Value, 0, ForceMode.VelocityChange);
            }
            else
            {
                Comp_RigidBody.AddRelativeTorque(0, -attributes[AttributeType.RotationForce].Value, 0, ForceMode.VelocityChange);
            }
        }
    }

    private void Move() //no need to disable rotation - the player is already frozen and so the player gets distracted
    {
        if (movementAllowed)
        {
            Comp_RigidBody.AddRelativeForce(0, 0, attributes[AttributeType.MoveForce].Value);
            UnJoint();
        }
    }

    //store XZ velocity so we know how strong the character was when hit
    void StoreVelocity()
    {
        velocityXZMagnitudeBeforeHit = new Vector2(Comp_RigidBody.velocity.x, Comp_RigidBody.velocity.z).magnitude;
        velocityXZBeforeHit = new Vector3(Comp_RigidBody.velocity.x, 0, Comp_RigidBody.velocity.z);
    }

    public void SetWhomWasIHitBy(Player hitter)
    {
        lastEnemyThatHitMe = hitter;
    }

    public void OnPlayerHit(Collider collider)
    {
        if (collider.tag == "Player" && !spawnProtected)
        {
            Player hittedPlayer = collider.GetComponent<Player>();
            if (!hittedPlayer.SpawnProtected) //if other is spawn protected we don't do anything
            {
                //fail-safe: If the player is moving but for some reason his velocity seems to be opposite to the direction he faces we return.
                Vector3 thisForwardXZProjection = new Vector3(Comp_Transform.forward.x, 0, Comp_Transform.forward.z);
                // If the player is moving faster than 0.1 and the stored velocity points more than
                // 90 degrees away from the facing direction, the hit is dropped entirely.
                if (velocityXZMagnitudeBeforeHit > 0.1f && Vector3.Angle(velocityXZBeforeHit, thisForwardXZProjection) > 90.0f)
                {
                    return;
                }
                if (DBFaceVelocityAngle)
                {
                    Debug.Log(string.Format("Angle between velocity and face direction: {0}", Vector3.Angle(velocityXZBeforeHit, thisForwardXZProjection)));
                }
                //end of fail-safe

                if (isGrounded) //if grounded - we record whose the last push was.
                {
                    hittedPlayer.SetWhomWasIHitBy(this);
                    if (DBHitBy)
                    {
                        Debug.Log(string.Format("Player {0} is set as hitted by player {1}", hittedPlayer.PlayerInfo.ID, PlayerInfo.ID));
                    }
                }

                // The direction is normalized before Y is zeroed, so for targets at different
                // heights the XZ push is shorter than unit length.
                Vector3 differenceVectorXZ = (collider.transform.position - this.Comp_Transform.position).normalized;
                differenceVectorXZ.y = 0;

                //calculate the strength of hit and if too small - return
                float hitForceStrength = velocityXZMagnitudeBeforeHit / attributes[AttributeType.HitForceDivider].Value;
                // Only a full-strength hit calls OnBeingHit, which marks the target as airborne so
                // the push counts toward a kill until it lands again.
                if (hitForceStrength > 1.0f)
                {
                    hitForceStrength = 1.0f;
                    hittedPlayer.OnBeingHit();
                }
                else if (hitForceStrength < 0.3f)
                {
                    hittedPlayer.UnJoint();
                    return;
                }

                // This is always true here, because weaker hits have already returned.
                if (hitForceStrength >= 0.3f) //Play a random punch sound and set volume relative to punch strength.
                {
                    int soundIndex = Random.Range(0, PunchSounds.Length);
                    Comp_AudioSource.clip = PunchSounds[soundIndex];
                    Comp_AudioSource.Play();
                    //Instantiate effect in the middle between two characters
                    Vector3 effectPosition = 0.5f * Comp_Transform.position + 0.5f * collider.transform.position;
                    Instantiate(HitEffect, effectPosition, Quaternion.identity);
                }

                //Debug info printing on hit
                if (DBHitForceInfo)
                {
                    Debug.Log(string.Format("{0} was hit with %{1, 0:0} force of magnitude: {2, 0:0.0}/{3, 0:0.0}", collider.name, hitForceStrength * 100, velocityXZMagnitudeBeforeHit, attributes[AttributeType.HitForceDivider].Value));
                }

                //finally... hit the guy
                hittedPlayer.UnJoint();
                collider.rigidbody.AddForce(differenceVectorXZ * attributes[AttributeType.HitForceXZ].Value * hitForceStrength, ForceMode.Force);
                collider.rigidbody.AddForce(Vector3.up * attributes[AttributeType.HitForceY].Value * hitForceStrength, ForceMode.Force);
            }
        }
    }

    IEnumerator TimedWasHitByCancel(float timeToSafety)
    {
        yield return new WaitForSeconds(timeToSafety);

        // If the player is airborne when the timer ends, the credit is kept.
        if (isGrounded)
        {
            lastEnemyThatHitMe = null;//last point for the kill on death is added depending if this variable is null - sets it after certain period
            if (DBHitBy)
            {
                Debug.Log(string.Format("Player {0} is no longer considered hit", PlayerInfo.ID));
            }
        }
    }

    private void UpdatePowerups()
    {
        foreach (Powerup powerup in powerupsList)
        {
            switch (powerup)        //only powers with effects during their runtime
            {
                case Powerup.Darkness:
                    Color color = Comp_MeshRenderer.sharedMaterial.color;
                    if (color.a <= 0.03f)
                    {
                        darknessRaising = false;
                    }
                    else if (color.a >= 0.2f)
                    {
                        darknessRaising = true;
                    }
                    if (darknessRaising)
                    {
                        Comp_MeshRenderer.sharedMaterial.color = Color.Lerp(color, invisible, 0.04f);
                        Comp_DI_MeshRenderer.sharedMaterial.color = Comp_MeshRenderer.sharedMaterial.color;
                    }
                    else
                    {
                        Comp_MeshRenderer.sharedMaterial.color = Color.Lerp(color, Color.white, 0.04f);
                        Comp_DI_MeshRenderer.sharedMaterial.color = Comp_MeshRenderer.sharedMaterial.color;
                    }
                    break;
                default:
                    break;
            }
        }
    }

    //now I can use addModifier with params: new Modifier(AttributeType.MoveForce, 4)
    public void AddPowerup(Powerup powerup, float effectDuration, params Modifier[] powerupModifiers)
    {
        // The same powerup can be held only once at a time; a second pickup is ignored and does
        // not extend the timer.
        if (!powerupsList.Contains(powerup))    //can't take the same powerup twice
        {
            if (DBPowerupOnOff)
            {
                Debug.Log(string.Format("{0} has taken {1}", PlayerInfo.Name, powerup.ToString()));
            }
            foreach (Modifier modifier in powerupModifiers)
            {
                attributes[modifier.Affects].AddModifier(modifier);
            }
            powerupsList.Add(powerup);

            switch (powerup)        //do only stuff with effect when starting (takes non-negligable performance)
            {
                case Powerup.GhostPlayer:
                    // GhostPlayer moves the object to layer 11; the end of the effect restores
                    // layer 8.
                    gameObject.layer = 11;
                    Comp_MeshRenderer.sharedMaterial = PlayerMaterials[1];
                    // The texture is set again because the material was just swapped for one that
                    // does not have the power texture.
                    UpdatePowerLevel(true);
                    Comp_MeshRenderer.sharedMaterial.color = new Color(1, 1, 1, 0.6f);
                    break;
                case Powerup.Darkness:
                    Comp_MeshRenderer.sharedMaterial = PlayerMaterials[1];
                    Comp_DI_MeshRenderer.sharedMaterial = DirectionIndicatorMaterials[1];
                    Comp_ShadowProjector.enabled = false; //to make it look more like darkness
                    UpdatePowerLevel(true);
                    break;
                case Powerup.SpawnProtection:
                    Comp_SpawnProtectionMarker.Enable(true);
                    spawnProtected = true;
                    break;

                case Powerup.QuadDamage:
                    Comp_PowerupTrailRenderers[0].time = 0.4f;
                    Comp_PowerupTrailRenderers[0].enabled = true;
                    break;
                case Powerup.DoubleHitForce:
                    Comp_PowerupTrailRenderers[1].time = 0.4f;
                    Comp_PowerupTrailRenderers[1].enabled = true;
                    break;
                case Powerup.FastForceLoad:
                    Comp_PowerupTrailRenderers[2].time = 0.4f;
                    Comp_PowerupTrailRenderers[2].enabled = true;
                    break;
                case Powerup.SlowDown:
                    Comp_PowerupTrailRenderers[3].time = 0.4f;
                    Comp_PowerupTrailRenderers[3].enabled = true;
                    break;
                default:
                    break;
            }
            // The same modifier array is handed to the timer, because removal needs the exact
            // instances that were added.
            StartCoroutine(TimedPowerupRemove(powerup, effectDuration, powerupModifiers));
        }
        else
        {
            if (DBPowerupOnOff)
            {
                Debug.Log(string.Format("{0} already got {1}", PlayerInfo.Name, powerup.ToString()));
            }
        }
    }

    //needs to get the modifiers again so it can remove them
    IEnumerator TimedPowerupRemove(Powerup powerup, float effectDuration, params Modifier[] powerupModifiers)
    {
        // The trail starts fading one second before the effect ends; effects of one second or less
        // fade for their whole length.
        if (effectDuration > 1.0f)
        {
            yield return new WaitForSeconds(effectDuration - 1.0f);
        }

        //start fading the powerup trail before the effect ends
        switch (powerup)
        {
            case Powerup.QuadDamage:
                powerupTrailsFade[0] = true;
                break;
            case Powerup.DoubleHitForce:
                powerupTrailsFade[1] = true;
                break;
            case Powerup.FastForceLoad:
                powerupTrailsFade[2] = true;
                break;
            case Powerup.SlowDown:
                powerupTrailsFade[3] = true;
                break;
            default:
                break;
        }

        if (effectDuration > 1.0f)
        {
            yield return new WaitForSeconds(1.0f);
        }
        else
        {
            yield return new WaitForSeconds(effectDuration);
        }

        switch (powerup)
        {
            case Powerup.GhostPlayer:
                gameObject.layer = 8;
                // When Darkness is still active, the transparent material is kept so the player
                // stays hidden.
                if(!powerupsList.Contains(Powerup.Darkness))//if we have out player darkened - transparent player isn't good enough (the player should be invisible) - so we leave the transparent material. But if we have no darkness, we can go back to standard material.
                {
                    Comp_MeshRenderer.sharedMaterial.color = new Color(1, 1, 1, 1);
                    Comp_MeshRenderer.sharedMaterial = PlayerMaterials[0];
                    UpdatePowerLevel(true);
                }
                break;
            case Powerup.Darkness:
                if(!powerupsList.Contains(Powerup.GhostPlayer))//if not for the powerup - not transparent
                {
                    Comp_MeshRenderer.sharedMaterial.color = new Color(1, 1, 1, 1);
                    Comp_MeshRenderer.sharedMaterial = PlayerMaterials[0];
                }
                else
                {
                    // Darkness ends while the ghost effect is still active, so the player goes
                    // back to the ghost's 60% alpha instead of full opacity.
                    Comp_MeshRenderer.sharedMaterial.color = new Color(1, 1, 1, 0.6f);
                }
                Comp_DI_MeshRenderer.sharedMaterial = DirectionIndicatorMaterials[0];
                Comp_ShadowProjector.enabled = true; //back to normal darkness effect on powerup end
                darknessRaising = true;
                break;
            case Powerup.SpawnProtection:
                Comp_SpawnProtectionMarker.Enable(false);
                spawnProtected = false;
                break;
            default:
                break;
        }
        foreach (Modifier modifier in powerupModifiers)
        {
            attributes[modifier.Affects].RemoveModifier(modifier);
        }
        // The powerup is removed from the list last, so other effects checking the list still see
        // it while this one is being undone.
        powerupsList.Remove(powerup); //let him take a powerup again
        if (DBPowerupOnOff)
        {
            Debug.Log(string.Format("{0} lost {1}", PlayerInfo.Name, powerup.ToString()));
        }
    }

    //removal of powerups when game begins
    private void InstantPowerupRemove(Powerup powerup, params Modifier[] powerupModifiers)
    {
        foreach (Modifier modifier in powerupModifiers)
        {
            attributes[modifier.Affects].RemoveModifier(modifier);
        }
        switch (powerup)
        {
            case Powerup.GhostPlayer:
                gameObject.layer = 8;
                Comp_MeshRenderer.sharedMaterial.color = new Color(1, 1, 1, 1);
                Comp_MeshRenderer.sharedMaterial = PlayerMaterials[0];
                UpdatePowerLevel(true);
                break;
            case Powerup.Darkness:
                Comp_MeshRenderer.sharedMaterial.color = new Color(1, 1, 1, 1);
                Comp_MeshRenderer.sharedMaterial = PlayerMaterials[0];
                Comp_DI_MeshRenderer.sharedMaterial = DirectionIndicatorMaterials[0];
                Comp_ShadowProjector.enabled = true; //back to normal darkness effect on powerup end
                darknessRaising = true;
                break;
            case Powerup.SpawnProtection:
                Comp_SpawnProtectionMarker.Enable(false);
                spawnProtected = false;
                break;

            //trails evidently don't like gameobject with particle effect to disable so the most safe way to
            //stop the effect is to reset the trail renderes in the corutine, so after it ends it's already reset.
            //but then we would always have to wait at least certain time to remove the effect, so as a patch we manualy
            // really remove the particle effect as well if the powerup is removed before the coroutine ends.
            case Powerup.QuadDamage:
                // This stops any fade in progress so a later pickup does not start with a trail
                // that is already fading.
                powerupTrailsFade[0] = false;
                Comp_PowerupTrailRenderers[0].enabled = false;
                break;
            case Powerup.DoubleHitForce:
                powerupTrailsFade[1] = false;
                Comp_PowerupTrailRenderers[1].enabled = false;
                break;
            case Powerup.FastForceLoad:
                powerupTrailsFade[2] = false;
                Comp_PowerupTrailRenderers[2].enabled = false;
                break;
            case Powerup.SlowDown:
                powerupTrailsFade[3] = false;
                Comp_PowerupTrailRenderers[3].enabled = false;
                break;
            default:
                break;
        }

        if (DBPowerupOnOff)
        {
            Debug.Log(string.Format("{0} got {1} insta-removed", PlayerInfo.Name, powerup.ToString()));
        }
    }

    private void JointUp(Collider collider) //at the place of collision (OnCollisionEnter or Stay...)
    {
        //can't put normal parameter as we need something to call off the routine when needed
        if (!isMoving && !jointed && !pendingJointUp && collider.tag == "Arena" && collider.rigidbody != null)
        {
            pendingJointUp = true;
            StartCoroutine("TimedJointUp", collider.rigidbody);
        }
    }

    IEnumerator TimedJointUp(Rigidbody floor)
    {
        // The joint is made only after 0.1s, and only if the player has stayed at rest relative to
        // the floor by then.
        yield return new WaitForSeconds(0.1f);
        if (pendingJointUp)
        {
            float relativeVelocityMagnitude = new Vector3(Comp_RigidBody.velocity.x - floor.velocity.x, 0, Comp_RigidBody.velocity.z - floor.velocity.z).magnitude;
            // A relative XZ speed under 0.1 counts as resting on the moving floor.
            if (relativeVelocityMagnitude < 0.1f)
            {
                if (Comp_RigidBody.velocity.y < 0.2f) //unjointing when bouncing up a bit fixes difficulty to hit when pushed by falling player
                {
                    // At most one hinge exists; an existing one is reused and pointed at the floor
                    // again.
                    if (hingeJoint == null)
                    {    //to get array of components all have to be checked every frame, so not very efficient inside Update
                        gameObject.AddComponent<HingeJoint>();
                    }
                    HingeJoint hinge = GetComponent<HingeJoint>();
                    hinge.axis = Vector3.up;
                    // The hinge axis is vertical, so the player can still spin while it follows
                    // the floor's motion.
                    hinge.anchor = Comp_RigidBody.centerOfMass;
                    hinge.connectedBody = floor;
                    jointed = true;
                    if (DBJointUnjoint)
                    {
                        Debug.Log("Jointed " + name);
                    }
                }
            }
            pendingJointUp = false;
        }
    }

    public void UnJoint()
    {
        // Clearing pendingJointUp makes a waiting TimedJointUp do nothing when it resumes.
        if (jointed || pendingJointUp)
        {
            jointed = false;
            Destroy(hingeJoint);
            StopCoroutine("TimedJointUp");
            pendingJointUp = false;
            if (DBJointUnjoint)
            {
                Debug.Log(name + " has been unjointed.");
            }
        }
    }

    public void OnBeingHit()
    {
        // Both cancel timers are started by name, so a new hit stops whichever is running.
        StopCoroutine("TimedWasHitByCancel");
        isGrounded = false; //when we leave the floor we're in air - obviously, but if we're hit and pushed while on the floor - we don't want to be considered being hit by the person that pushed us as soon as we reach floor (AfterPushedTimeToSafety is used in this case, so we're counter-floated)
    }

    public void OnGroundEnter()
    {
        isGrounded = true;
        if (lastEnemyThatHitMe != null)
        {
            // The hit stays credited for AfterHitTimeToSafety after landing; after that the next
            // fall counts as self-inflicted.
            StartCoroutine("TimedWasHitByCancel", AfterHitTimeToSafety);
        }

        if (DBGrounded)
        {
            Debug.Log(string.Format("{0} grounded.", PlayerInfo.ID));
        }
    }

    public void OnGroundExit()
    {
        isGrounded = false;
        if (DBGrounded)
        {
            Debug.Log("Arena left - flying");
        }
    }

    public float GetAttributeValue(AttributeType attributeType)
    {
        return attributes[attributeType].Value;
    }

    public string GetPlayerInfoString()
    {
        return playerInfoString;
    }

    public void IncrementPoints(int value)
    {
        score += value;
        if (DBScore)
        {
            Debug.Log(string.Format("Player {0} scored {1} points for a kill", PlayerInfo.ID, value.ToString()));
        }
    }

    public void AllowActions(bool movement, bool rotation)
    {
        movementAllowed = movement;
        rotationAllowed = rotation;
    }

    public void ResetPlayer()
    {
        //reset score
        score = 0;
        lastScore = -1;
        UpdatePlayerInfo();

        //reset all attributes - clear dictionary and re-initialize them (removes all powerups as well)
        foreach(Attribute attribute in attributes.Values)
        {
            attribute.ClearAllModifiers();
        }
        attributes.Clear();  
        InitializeAttributes();
        //stop all coroutines attached to player (aka. powerups)
        StopAllCoroutines();
        //reset powerups
        foreach (Powerup powerup in powerupsList)
        {
            InstantPowerupRemove(powerup);
        }
        powerupsList.Clear();

        //reset trails
        ResetTrails();
        Comp_RespawnTrails.SetActive(false);
    }

    private void FadeRespawnTrails()
    {
        if (Comp_RespawnTrails.activeSelf)
        {
            foreach (TrailRenderer trailRenderer in Comp_RespawnTrailRenderers)
            {
                // Each trail's time moves toward -0.02 rather than 0, so it really crosses zero
                // and the fade ends.
                trailRenderer.time = Mathf.Lerp(trailRenderer.time, -0.02f, 1 * Time.deltaTime);
            }
            // Only the first trail is checked; all the trails start at 0.4 and fade at the same
            // rate.
            if (Comp_RespawnTrailRenderers[0].time <= 0.0f)
            {
                ResetTrails();
                Comp_RespawnTrails.SetActive(false);
            }
        }
    }

    private void FadePowerupTrails()
    {
        for (int i = 0; i < powerupTrailsFade.Length; i++)
        {
            if (powerupTrailsFade[i])
            {
                Comp_PowerupTrailRenderers[i].time = Mathf.Lerp(Comp_PowerupTrailRenderers[i].time, -0.02f, 1 * Time.deltaTime);
                if (Comp_PowerupTrailRenderers[i].time <= 0.0f)
                {
                    Comp_PowerupTrailRenderers[i].enabled = false;
                    powerupTrailsFade[i] = false;
                }
            }
        }
    }

    //activate trail rendering so it doesn't wait for the player to die and finish frame to update
    //only trick that somehow worked to get the trails active for respawn
    private void ResetTrails()
    {
        foreach (TrailRenderer trailRenderer in Comp_RespawnTrailRenderers)
        {
            trailRenderer.time = 0.4f;
        }
    }

    //also adds modifiers affected attributes as keys into dictionary
    private void InitializeAttributes()
    {
        attributes.Add(AttributeType.HitForceDivider, new Attribute(AttributeType.HitForceDivider, HitForceDivider));
        attributes.Add(AttributeType.MoveForce, new Attribute(AttributeType.MoveForce, MoveForce));
        attributes.Add(AttributeType.RotationForce, new Attribute(AttributeType.RotationForce, RotationForce));
        attributes.Add(AttributeType.HitForceXZ, new Attribute(AttributeType.HitForceXZ, HitForceXZ));
        attributes.Add(AttributeType.HitForceY, new Attribute(AttributeType.HitForceY, HitForceY));
        attributes.Add(AttributeType.Mass, new MassAttribute(Comp_RigidBody.mass, Comp_RigidBody));
        attributes.Add(AttributeType.Drag, new DragAttribute(Comp_RigidBody.drag, Comp_RigidBody));
    }

    private void InitializeComponentsAndObjects()
    {
        Comp_AudioSource = GetComponent<AudioSource>();
        PlayerInfo = new PlayerInfo();

        Comp_MeshRenderer = gameObject.GetComponent<MeshRenderer>();
        Comp_BoxCollider = gameObject.GetComponent<BoxCollider>();

        Comp_Transform = transform;
        Comp_RigidBody = this.rigidbody;
        Comp_DI_MeshRenderer = Comp_Transform.FindChild("DirectionIndicator").GetComponent<MeshRenderer>();
        Comp_ShadowProjector = Comp_Transform.FindChild("Shadow").GetComponent<Projector>();
        Comp_SpawnProtectionMarker = Comp_Transform.FindChild("SpawnProtectionMarker").GetComponent<SpawnProtectionMarker>();
        Comp_DirectionMarker = Comp_Transform.FindChild("DirectionMarker").gameObject;

        //Random rotation direction
        rotateClockwise = Random.Range(0.0f, 1.0f) < 0.5f ? true : false;

        //so all materials are not shared
        Comp_MeshRenderer.sharedMaterial = new Material(Comp_MeshRenderer.sharedMaterial);
        PlayerMaterials[0] = Comp_MeshRenderer.sharedMaterial;
        Color color = Comp_MeshRenderer.sharedMaterial.color;
        color.a = 1;
        Comp_MeshRenderer.sharedMaterial.color = color;
    }

    public void OnGameOver()
    {
        // Removing spawn protection when it is not held still runs, and it hides the marker.
        InstantPowerupRemove(Powerup.SpawnProtection);  //get rid of the spawn protection material or the indicator remains in game over
        Comp_DirectionMarker.SetActive(false);
    }

    void OnDestroy()
    {
        PlayerInfo.OnPlayerDestroy();
    }

    //These need to hold the player's RigidBody so its values follow the attribute
    private class MassAttribute : Attribute
    {
        Rigidbody playerRigidBody;//need to hold RB to recalculate value (can't pass RB as value)

        public MassAttribute(float value, Rigidbody playerRB) : base(AttributeType.Mass, value){
            this.playerRigidBody = playerRB;
        }

        public override void ClearAllModifiers()
        {
            base.ClearAllModifiers();
            // Mass is written back to the rigidbody after every modifier change so physics always
            // uses the current value.
            playerRigidBody.mass = modifiedValue;
        }

        public override void AddModifier (Modifier newModifier)
        {
            base.AddModifier (newModifier);
            playerRigidBody.mass = modifiedValue;
        }

        public override void RemoveModifier (Modifier removedModifier)
        {
            base.RemoveModifier (removedModifier);
            playerRigidBody.mass = modifiedValue;
        }
    }

    private class DragAttribute : Attribute
    {
        Rigidbody playerRigidBody;//need to hold RB to recalculate value (can't pass RB as value)
        
        public DragAttribute(float value, Rigidbody playerRB) : base(AttributeType.Drag, value){
            this.playerRigidBody = playerRB;
        }

        public override void ClearAllModifiers()
        {
            base.ClearAllModifiers();
            playerRigidBody.drag = modifiedValue;
        }
        
        public override void AddModifier (Modifier newModifier) {
            base.AddModifier(newModifier);
            playerRigidBody.drag = modifiedValue;
        }
        
        public override void RemoveModifier (Modifier removedModifier) {
            base.RemoveModifier(removedModifier);
            playerRigidBody.drag = modifiedValue;
        }
    }
}
