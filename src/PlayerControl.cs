/*
 * Drives the player ship on every physics step. FixedUpdate casts rays down to decide whether the
 * ship is airborne and whether its front and back sit on water; it then applies flip torque,
 * counts flips, spends fuel, sets a target speed, and pushes the rigidbody forward. A landing goes
 * through CheckLanding, which compares the front and back ray distances to judge a perfect
 * landing, which refunds fuel and raises the fast speed. The game state read from The.gameManager
 * decides whether the gameplay branch or the game-over branch runs. StartGame must run before
 * gameplay so that normalSpeed and fastSpeed are set, and the graphics follow the body through a
 * damped spring offset.
 */
using System;
using UnityEngine;

public class PlayerControl : MonoBehaviour
{
    public float baseNormalSpeed = 4;
    public float baseFastSpeed = 7;
    /// <summary>
    /// A perfect landing adds this to baseFastSpeed before the speed-level multiplier is applied,
    /// and the bonus lasts until the next takeoff.
    /// </summary>
    public float perfectSpeedBonus = 4;
    /// <summary>
    /// Units per second by which speed moves toward its target; the slowdown when fuel runs out
    /// uses a third of it.
    /// </summary>
    public float acceleration = 1;
    /// <summary>
    /// Fuel drained per second while input is held, if fuel remains or the ship is airborne.
    /// </summary>
    public float fuelRate = 10;
    
    
    private float normalSpeed;
    private float fastSpeed;
    /// <summary>
    /// Target push speed. Its position between normalSpeed and fastSpeed also scales the flip
    /// torque and the engine pitch.
    /// </summary>
    private float speed;
    /// <summary>
    /// inAir is set every step from the downward ray. grounded is set in OnCollisionEnter and
    /// cleared while airborne, so the touchdown sound and bob kick run once per landing.
    /// </summary>
    public bool inAir;
    internal bool grounded;
    
    [HideInInspector] public int flipCount, totalFlipCount, distance, perfectCount;
    /// <summary>
    /// Set when the pitch reads above 350; a flip is then counted once the pitch reads between 30
    /// and 180.
    /// </summary>
    bool completingFlip;
    
    internal float fuelMax = 100;
    internal float fuelAmount;

    internal Rigidbody rb;
    public Transform front, back;
    /// <summary>
    /// Set by ResetPlayer so that the next landing only clears the flag and is not judged.
    /// </summary>
    bool afterRevive;

    [Header("Graphics")]
    public Transform graphicsHolder;
    public Transform localParticleSpace;
    public ParticleSystem sinkingParticles;
    public ParticleSystem backWaveParticles;
    public ParticleSystem perfectParticles;
    public GameEffect frontWaveParticlesPrefab;
    public GameEffect smallSplashPrefab, perfectSplashPrefab, bigSplashPrefab;
    public GameEffect levelUpEffect;

    internal ShipSkin currentSkin;
    /// <summary>
    /// Eases toward the skin's yOffset on water and toward 0 in the air, shifting the graphics
    /// along the ship's up axis.
    /// </summary>
    [HideInInspector] private float yOffset;
    
    [Header("Audio")]
    public float enginePitchMinimum = 0.75f;
    public float enginePitchIncrease = 0.5f;
    public GameSound engineGameSound;
    
    /// <summary>
    /// Allows one impulse torque per airtime; only a judged landing in CheckLanding re-arms it.
    /// </summary>
    private bool canStartRot = true;

    /// <summary>
    /// The bob offset and its velocity form a damped spring for the graphics, and collisions kick
    /// bobSpeed.
    /// </summary>
    private Vector3 bob;
    private Vector3 bobSpeed;
    /// <summary>
    /// Goes negative while the ship sinks after a crash landing in game over; ResetPlayer zeroes
    /// it.
    /// </summary>
    private float sinkHeight;
    private GameEffect frontWaveParticles;
    internal bool crashLanded;
    public GameSound waterSource;
    public GameSound midAirSource;
    private bool frontGrounded;
    private bool backGrounded;

    #region Built-in

    void Awake()
    {
        // Registers this instance in the static holder so the other code reaches it through
        // The.playerControl.
        The.playerControl = this;

        engineGameSound = GetComponent<GameSound>();
    }
    
    void Start()
    {
        distance = 0;
        engineGameSound.volume = 0;
        
        fuelMax = Var.GetFuelSize(Var.fuelTankLevel);
        fuelAmount = fuelMax;
        
        rb = GetComponent<Rigidbody>();
        // Scales angular drag by 0.6 plus 0.4 times the speed multiplier: a multiplier of 1 leaves
        // it unchanged, and 2 gives 1.4 times the drag.
        rb.angularDrag *= 0.6f+Var.GetSpeedMultiplier(Var.speedLevel)*0.4f;

        // Only the skin whose name equals the selected name is applied; the loop stops at the
        // first match.
        foreach (var skin in The.gameManager.shipSkins)
        {
            if (skin.name==Var.selectedShipName)
            {
                SetSkin(skin);
                break;
            }
        }
    }

    public void SetSkin(ShipSkin newSkin)
    {
        if (currentSkin)
        {
            Destroy(currentSkin.gameObject);
        }

        // Instantiate names the copy with a "(Clone)" suffix, so the name is set back to the
        // prefab's below.
        currentSkin = Instantiate(newSkin, graphicsHolder);
        currentSkin.transform.localPosition = Vector3.zero;
        currentSkin.transform.localRotation = Quaternion.identity;
        currentSkin.transform.localScale = Vector3.one;
        currentSkin.gameObject.name = newSkin.name;
        
        // The front and back markers take the skin's local positions, so the grounding and landing
        // rays start at this skin's bow and stern.
        front.localPosition = currentSkin.front.localPosition;
        back.localPosition = currentSkin.back.localPosition;
    }
    
    public void ResetPlayer()
    {
        // Refuels to at least half a tank: with fuelMax 100, a level of 20 becomes 50 and a level
        // of 70 stays 70.
        fuelAmount = Mathf.Max(fuelAmount, fuelMax*0.5f);
        sinkHeight = 0;
        transform.rotation = Quaternion.identity;
        // The ship is dropped from a height of 5 at the camera's current z.
        transform.position = new Vector3(0, 5, The.gameCamera.transform.position.z);
        sinkingParticles.Stop();
        // Camera following resumes half a second later.
        LeanTween.delayedCall(0.5f, The.gameCamera.EngageFollow);
        
        //after revive the first landing does not count for perfect
        afterRevive = true;
    }


    public void StartGame()
    {
        fuelMax = Var.GetFuelSize(Var.fuelTankLevel);
        fuelAmount = fuelMax;

        normalSpeed = baseNormalSpeed;
        // For example, a base of 7 with a multiplier of 1.5 gives a fast speed of 10.5.
        fastSpeed = baseFastSpeed * Var.GetSpeedMultiplier(Var.speedLevel);
        
        waterSource.source.enabled = false;
        waterSource.source.clip = The.sound.waterSound;
        midAirSource.source.enabled = false;
        midAirSource.source.clip = The.sound.midAir;

        // Fades the engine volume from 0 to 0.5 over one second.
        LeanTween.value(gameObject, val =>
        {
            engineGameSound.volume  = val;
        }, 0, 0.5f, 1).setEaseOutQuad();
    }

    void FixedUpdate()
    {
        if (currentSkin)
        {
            currentSkin.animator.SetBool("Grounded", !inAir);
            currentSkin.animator.SetFloat("Speed", rb.velocity.z * 0.1f);
        }


        // The ray length 1.5 is the air test: true means nothing is within 1.5 units below.
        bool airborne = !Physics.Raycast(transform.position, Vector3.down, 1.5f);
        // inAir still holds last step's value here, so these two checks detect the transitions:
        // landing, and then takeoff.
        if (inAir && !airborne)
        {
            CheckLanding();
        }

        if (!inAir && airborne)
        {
            Audio.PlayClip(The.sound.takeOff, 0.55f);
            
            // Each takeoff resets fastSpeed, which drops any perfect-landing bonus.
            fastSpeed = baseFastSpeed * Var.GetSpeedMultiplier(Var.speedLevel);
            
            if (!Var.tutorialCompleted)
            {
                The.tutorial.FirstJumpTutorial();
            }
        }

        inAir = airborne;


        waterSource.source.enabled = !inAir && The.gameManager.gameState != gameState.gameOver;
        midAirSource.source.enabled = inAir && The.gameManager.gameState != gameState.gameOver;

        if (midAirSource.source.enabled)
        {
            // The volume is 0.1 plus 1% of the vertical speed, capped at 0.4 extra: a speed of 20
            // gives 0.3, and 50 or more gives 0.5.
            midAirSource.volume = 0.1f + Mathf.Clamp(Mathf.Abs(rb.velocity.y) * 0.01f, 0, 0.4f);
        }


        RaycastHit playerOnPlane;
        // The back counts as grounded only with water within 0.45 along the ship's own down axis
        // and with the ship upright, where up.y is above 0.
        backGrounded = Physics.Raycast(back.position, -transform.up, out playerOnPlane, 0.45f, The.gameManager.waterLayer) && transform.up.y > 0;
        if (backGrounded)
        {
            if (!backWaveParticles.isPlaying)
            {
                backWaveParticles.Play();
            }
            else
            {
                var emission = backWaveParticles.emission;
                // Wake emission follows forward speed: 10 particles per second per unit of speed
                // along z.
                emission.rateOverTime = rb.velocity.z * 10;
            }
        }
        else if (backWaveParticles.isPlaying)
        {
            backWaveParticles.Stop();

        }

        frontGrounded = Physics.Raycast(front.position, -transform.up, out playerOnPlane, 0.45f, The.gameManager.waterLayer) && transform.up.y > 0;
        if (frontGrounded)
        {
            // The front wave effect is created on the first grounded step and played on later
            // steps. On leaving the water it is stopped, detached and destroyed after 2 s, so its
            // remaining particles stay behind; clearing the field makes the next grounding create
            // a fresh one.
            if (!frontWaveParticles)
            {
                frontWaveParticles = Instantiate(frontWaveParticlesPrefab, transform);
            }
            else
            {
                foreach (var frontWaveParticle in frontWaveParticles.particleSystems)
                {
                    if (!frontWaveParticle.isPlaying)
                    {
                        frontWaveParticle.Play();
                    }
                    else
                    {
                        var emission = frontWaveParticle.emission;
                        emission.rateOverTime = rb.velocity.z * 8;
                    }
                }

            }
        }
        else if (frontWaveParticles)
        {
            foreach (var frontWaveParticle in frontWaveParticles.particleSystems)
            {
                if (frontWaveParticle.isPlaying)
                {
                    frontWaveParticle.Stop();
                }
            }

            Destroy(frontWaveParticles.gameObject, 2);
            frontWaveParticles.transform.SetParent(null);
            frontWaveParticles = null;
        }
        
        
        if (inAir)
        {
            grounded = false;
            if (The.gameManager.gameState == gameState.gameplay)
            {
                // The torque grows with how far speed sits from normal to fast, and Lerp clamps
                // that fraction to 0–1. With normal 4, fast 7 and speed 5.5, the fraction is 0.5,
                // so the amount is -37.5, scaled by the step time.
                var amount = -Mathf.Lerp(0, 75f, (speed - normalSpeed) / (fastSpeed - normalSpeed));
                rb.AddTorque(new Vector3(Time.fixedDeltaTime * amount, 0, 0));
                
                
                if (transform.rotation.eulerAngles.x % 360 > 350)
                {
                    completingFlip = true;
                }

                if (completingFlip)
                {
                    if (transform.rotation.eulerAngles.x % 360 > 30)
                    {
                        // Euler x reads in the 0–90 or 270–360 bands, so this limit keeps the 0–90
                        // band only.
                        if (transform.rotation.eulerAngles.x % 360 < 180)
                        {
                            flipCount++;
                            totalFlipCount++;
                            Var.totalScore+=(int)Var.GetFlipCoins(Var.flipPointLevel);
                            The.guiControl.ShowFollowPopup(GuiControl.FollowMessage.flipCount, flipCount);
                            completingFlip = false;

                            // The clip index is capped at the last clip: with 3 clips, the fifth
                            // flip plays index 2.
                            Audio.PlayClip(The.sound.flips[Mathf.Min(flipCount, The.sound.flips.Length - 1)]);
                        }
                    }
                }
            }
        }
        else if (The.gameManager.gameState == gameState.gameplay && flipCount > 0)
        {
            // On the first grounded step after a jump with flips, the best-per-jump record is
            // updated and the count resets.
            if (flipCount > Var.bestFlipsInJump)
            {
                Var.bestFlipsInJump = flipCount;
            }

            flipCount = 0;

        }



        if (The.gameManager.gameState == gameState.gameplay)
        {


            float wantedSpeed = normalSpeed;
            if (!inAir)
            {
                engineGameSound.volume = 1;
                // The pitch rises from the minimum by the speed fraction: 0.75 + 0.5 × 0.5 gives
                // 1.0 halfway between normal and fast.
                engineGameSound.source.pitch = enginePitchMinimum + (speed - normalSpeed) / (fastSpeed - normalSpeed) * enginePitchIncrease;
            }
            else
            {
                StopEngineSound();
            }

            if (Input.GetMouseButton(0) || Input.anyKey)
            {
                currentSkin.animator.SetBool("Driving", true);
                // In the air, fuel drains even at zero and is clamped back to 0, so holding input
                // still selects fastSpeed.
                if (fuelAmount > 0 || inAir)
                {
                    fuelAmount -= fuelRate * Time.fixedDeltaTime;
                    if (fuelAmount < 0)
                    {
                        fuelAmount = 0;
                    }
                    
                    wantedSpeed = fastSpeed;
                }

                if (inAir && canStartRot)
                {
                    // A one-off impulse per airtime: with a multiplier of 1 it is -30 about x,
                    // growing slightly faster than the multiplier.
                    rb.AddTorque(new Vector3(-30*Mathf.Pow(Var.GetSpeedMultiplier(Var.speedLevel), 1.1f), 0, 0), ForceMode.Impulse);
                    canStartRot = false;
                }
            }
            else
            {
                
                currentSkin.animator.SetBool("Driving", false);
            }

            // Speed moves at most acceleration × step per call; with acceleration 1 and a 0.02 s
            // step, that is 0.02.
            speed = Mathf.MoveTowards(speed, wantedSpeed, Time.fixedDeltaTime * acceleration);

            // Running out of fuel on water ends the game and brakes the ship; this repeats each
            // step while the state is still gameplay.
            if (fuelAmount <= 0 && !inAir)
            {
                The.guiControl.GameOver(false);
                The.guiControl.ShowFollowPopup(GuiControl.FollowMessage.outOfGas);
                speed = Mathf.MoveTowards(speed, 0, Time.fixedDeltaTime * acceleration / 3);
                rb.velocity -= rb.velocity * Time.fixedDeltaTime;
            }

            // Distance counts 10-unit steps, one per physics step: with distance 2 and z = 25, 2.5
            // > 2 raises it to 3. The crown only shows when an earlier best exists.
            if (transform.position.z/10 > distance)
            {
                distance++;
                if (distance > Var.bestDistance && Var.bestDistance != 0)
                {
                    The.guiControl.bestDistanceCrown.SetActive(true);
                    The.guiControl.distanceText.color = new Color(0.94f, 0.80f, 0.05f, 1);
                }
                The.guiControl.AddDistance(distance*10);
            }
            // Progress is z past the level start as a fraction of the level length, clamped to
            // 0–1.
            The.guiControl.distanceSlider.value = Mathf.Clamp01((transform.position.z - Var.levelDistanceStart) / Var.levelCompleteDistance);
        }

        if (The.gameManager.gameState == gameState.gameOver)
        {
            StopEngineSound();
            
            speed = Mathf.MoveTowards(speed, 0, Time.fixedDeltaTime * acceleration);
            // Velocity loses a fraction of twice the step time each step, so the ship coasts to a
            // stop.
            rb.velocity -= rb.velocity * Time.fixedDeltaTime*2;

            if (!inAir)
            {
                if (crashLanded)
                {
                    sinkingParticles.transform.rotation = Quaternion.identity;
                    sinkingParticles.transform.position = transform.position + new Vector3(0, -0.25f, 0);
                
                    // Sinks 0.6 units per second; emission falls linearly from 100 at height 0 to
                    // 0 at -1, so a height of -0.25 gives 75.
                    sinkHeight -= Time.fixedDeltaTime * 0.6f;
                    if (!sinkingParticles.isPlaying)
                    {
                        sinkingParticles.Play();
                    }
                    else
                    {
                        var emission = sinkingParticles.emission;
                        emission.rateOverTime = Mathf.InverseLerp(-1f, 0, sinkHeight) * 100;
                    }
                }
            }
            else if (sinkingParticles.isPlaying)
            {
                sinkingParticles.Stop();
            }
        }
        

        
        // Forward force only applies below the target speed, on water, and with the back on the
        // water.
        if (rb.velocity.z < speed && !inAir && backGrounded)
        {
            rb.AddForce(new Vector3(0, 0, 4 * speed * Time.fixedDeltaTime));
        }

        // One track piece is generated per step while the camera is within 220 of the track end;
        // the environment uses a 270 margin.
        if (The.gameCamera.transform.position.z + 220 > The.generateTrack.endPoint.z)
        {
            The.generateTrack.GeneratePiece();
        }

        if (The.gameCamera.transform.position.z + 270 > The.generateTrack.envEndPoint.z)
        {
            The.generateTrack.GenerateEnv();
        }

        // Damping is heaviest after a crash landing (30), medium in the air (10), and lightest on
        // water (7).
        float damp = 7;
        if (inAir)
        {
            damp = 10;
        }
        else if (crashLanded)
        {
            damp = 30;
        }

        // A spring with stiffness 100 pulls the bob back toward zero and is then damped; the
        // position updates from the new velocity.
        bobSpeed += -bob * 100 * Time.fixedDeltaTime;
        bobSpeed -= bobSpeed * damp * Time.fixedDeltaTime;
        bob += bobSpeed * Time.fixedDeltaTime;

        if (inAir)
        {
            yOffset = Mathf.Lerp(yOffset, 0, 10 * Time.deltaTime);
        }
        else
        {
            yOffset = Mathf.Lerp(yOffset, currentSkin.yOffset,  10 * Time.deltaTime);
        }
            
        // The graphics sit at the body plus the bob, the sink height, and yOffset along the ship's
        // rotated up axis.
        graphicsHolder.position = transform.position + bob + new Vector3(0, sinkHeight, 0) + transform.rotation * new Vector3(0, yOffset, 0);
        
        The.guiControl.RefreshFuelMeter();
    }

    /// <summary>
    /// Fades volume and pitch by the frame time on each call, stopping once volume reaches 0 or
    /// pitch reaches -1.
    /// </summary>
    private void StopEngineSound()
    {
        if (engineGameSound.volume > 0)
        {
            engineGameSound.volume -= Time.deltaTime;
        }

        if (engineGameSound.source.pitch > -1)
        {
            engineGameSound.source.pitch -= Time.deltaTime;
        }
    }

    void LateUpdate()
    {
        // Runs after movement so this particle space stays world-aligned whatever the ship's
        // rotation.
        localParticleSpace.rotation = Quaternion.identity;

    }
    
    public void GameOver()
    {
    }
    
    #endregion

    void CheckLanding()
    {
        // While the tutorial is unfinished, a landing only completes the tutorial, and none of the
        // landing judgement runs.
        if (!Var.tutorialCompleted)
        {
            The.tutorial.CompleteTutorial();
            return;
        }

        if (The.gameManager.gameState == gameState.gameplay && !afterRevive)
        {
            canStartRot = true;
            float back = 0, front = 0;
            RaycastHit hit;
            // Vertical rays from the back and front markers; a ray that misses leaves its distance
            // at 0.
            Ray backRay = new Ray(this.back.position, -Vector3.up);
            if (Physics.Raycast(backRay, out hit))
            {
                back = hit.distance;
            }

            Ray frontRay = new Ray(this.front.position, -Vector3.up);
            if (Physics.Raycast(frontRay, out hit))
            {
                front = hit.distance;
            }

            // A landing is perfect when fuel remains, the two ray heights differ by less than
            // 0.65, and the front is ahead of the back in z. For example, back 0.9 and front 0.5
            // differ by 0.4, which is perfect.
            if ((fuelAmount > 0 && Mathf.Abs(back - front) < 0.65f && this.front.transform.position.z > this.back.transform.position.z) || Cheats.alwaysPerfect)
            {
                perfectCount++;
                // Refunds 5% of the tank, capped at full: with fuelMax 100, a level of 97 becomes
                // 100.
                fuelAmount = Mathf.Min(fuelMax, fuelAmount + fuelMax * 0.05f);
                The.guiControl.ShowFollowPopup(GuiControl.FollowMessage.addFuel, perfectCount);
                
                // With base 7, bonus 4 and a multiplier of 1, the fast speed becomes 11 until the
                // next takeoff.
                fastSpeed = (baseFastSpeed + perfectSpeedBonus) * Var.GetSpeedMultiplier(Var.speedLevel);
                Audio.PlayClip(The.sound.perfectSound);

                Instantiate(perfectSplashPrefab, transform);
                perfectParticles.Play();
                The.gameCamera.anim.SetTrigger("PerfectLand");
                
                Vibration.Impact(IosTapticFeedback.ImpactFeedback.Heavy);
              
                if (perfectCount > Var.perfectLandingStreak)
                {
                    Var.perfectLandingStreak = perfectCount;
                }
            }
            else
            {
                // An imperfect landing breaks the streak.
                perfectCount = 0;
                Vibration.Impact(IosTapticFeedback.ImpactFeedback.Light);
            }

        }
        else
        {
            // Reached on the skipped post-revive landing and in non-gameplay states; canStartRot
            // is not re-armed here.
            afterRevive = false;
        }
    }

    public void LevelUpEffects()
    {
        // Copies the template effect under the template's parent at its origin, activates the
        // copy, and moves it under the camera.
        var ef = Instantiate(levelUpEffect, levelUpEffect.transform.parent);
        ef.transform.localPosition = Vector3.zero;
        ef.gameObject.SetActive(true);
        ef.transform.SetParent(The.gameCamera.transform);
                            
        Audio.PlayClip(The.sound.confettiBurst);
    }

    private void OnCollisionStay(Collision collision)
    {
        var rampDetail = collision.collider.GetComponent<JumpRamp>(); 
        if (rampDetail)
        {
            // While touching a ramp, velocity and position are both nudged along the ramp's
            // forward direction on each contact step.
            var dir = rampDetail.direction.rotation * Vector3.forward;
            rb.velocity += dir * 10 * Time.fixedDeltaTime;
            rb.position += dir * 5 * Time.fixedDeltaTime;
            
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        var relativeVelocity = collision.relativeVelocity;
        var mag = relativeVelocity.magnitude;
        
        var rampDetail = collision.collider.GetComponent<JumpRamp>(); 
        // Ramp contacts return early, so they give no bob kick, no grounded flag and no splash.
        if (rampDetail)
        {
            rampDetail.Use();
            return;
        }

        if (!grounded)
        {
            grounded = true;

            if (mag > 0.5f)
            {
                Audio.PlayClip(The.sound.touchWaterSounds[UnityEngine.Random.Range(0, The.sound.touchWaterSounds.Length)]);
            }

            // The first contact after airtime kicks the bob opposite the impact, with the forward
            // part cut to 20%.
            bobSpeed -= relativeVelocity * 0.4f;
            bobSpeed.z *= 0.2f;
        }

        // Impacts faster than 0.5 spawn a splash at each contact point, facing along the contact
        // normal.
        if (mag>0.5f)
        {
            foreach (var contactPoint in collision.contacts)
            {
                Instantiate(smallSplashPrefab, contactPoint.point, Quaternion.LookRotation(contactPoint.normal));
            }    
        }
    }
}
