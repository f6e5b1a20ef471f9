using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the hero's run, jumps, wall slide and wall jump, dash and scan. It needs a Rigidbody2D on
/// the same object, objects tagged Ground and Wall, and reads the static PickupKatana.hasKatana
/// before allowing a dash.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    [Header("Movement Settings")]
    public float moveSpeed = 10f;
    public float groundDeceleration = 5f;
    public float airDeceleration = 2f;  
    public float jumpForce = 5f;
    public float wallSlideSpeed = 2f;
    public float wallJumpForce = 7f;
    public float coyoteTime = 0.2f;
    public float wallCoyoteTime = 0.2f;
    public float wallJumpDisableTime = 0.2f;
    public bool enableDoubleJump = true;

    [Header("Dash Settings")]
    public float dashDistance = 5f; 
    public float dashTime = 0.2f;   
    public float dashCooldown = 1f; 
    private bool canDash = true;   

    private bool isDashing = false;
    private float currentSpeed = 0f;
    private bool isTouchingWall;
    private bool isWallSliding;
    private bool isGrounded = true;
    private bool hasDoubleJumped;
    private float coyoteTimeCounter;
    private float wallCoyoteTimeCounter;
    private bool jumpBuffered = false;
    private float jumpBufferTime = 0.2f;
    private float disableWallInputCounter;
    private bool isTouchingWallWithNoInput = false;
    public float scanCooldown = 1.3f;
    private bool currentlyScanning = false;

    [Header("Jump")]
    public float jumpHoldMultiplier = 0.8f;  // Adjust this for control over variable jump height

    private bool isFacingRight = true;
    private Rigidbody2D rb;
    private int wallDirection;
    private bool scanButtonEnabled = true; // Scan button control

    public Slider dashCooldownSlider;
    private float cooldownTimer = 0f;
    
    private float scanTimeRemaining;

    private float lastWallDirection;
    
    private ScanEffectManager scanEffectManager;
    
    private GameObject lastWallJumpedFrom;
    private GameObject currentWall;
    private bool isOnTheSameWall = false;

    /// <summary>
    /// The slider starts full so the dash is shown as ready.
    /// </summary>
    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        scanEffectManager = FindObjectOfType<ScanEffectManager>();

        // Initialize the slider if assigned
        if (dashCooldownSlider != null)
        {
            dashCooldownSlider.maxValue = dashCooldown;
            dashCooldownSlider.value = dashCooldown;
        }
    }

    void Update()
    {
        // Scan logic: count down the active scan and end it when the time is up
        if (currentlyScanning)
        {
            // Counts down in unscaled time, because the scan itself sets timeScale to 0.2; with
            // deltaTime a 1.3 s scan would last about 6.5 real seconds.
            scanTimeRemaining -= Time.unscaledDeltaTime;
            if (scanTimeRemaining <= 0)
            {
                scanTimeRemaining = 0;
                scanButtonEnabled = true;
                EndScan(); // End scan when scanTimeRemaining hits 0

            }

        }

        // Only handle movement if the player is not dashing
        if (!isDashing)
        {
            HandleMovement();

        }

        // scanTimeRemaining is only exactly 0 when no scan has run yet or the last one has ended,
        // so a held button cannot restart a scan mid-countdown.
        if (Input.GetButton("Scan") && !currentlyScanning && scanTimeRemaining == 0 && scanButtonEnabled)
        {
            scanButtonEnabled = false;
            StartScan(); // Start the scan if scanButtonEnabled is true
        }
        
        if (Input.GetMouseButtonDown(1) && canDash && !isDashing && PickupKatana.hasKatana)
        {
            StartCoroutine(Dash());
        }

        if (!canDash)
        {
            // Counts in scaled time, so during a scan the cooldown bar fills five times slower.
            cooldownTimer += Time.deltaTime;
            if (dashCooldownSlider != null)
            {
                // The slider runs from 0 to dashCooldown, so it shows how much of the cooldown has
                // passed.
                dashCooldownSlider.value = cooldownTimer;
            }

            if (cooldownTimer >= dashCooldown)
            {
                canDash = true;
                cooldownTimer = 0f;
                
                if (dashCooldownSlider != null)
                {
                    dashCooldownSlider.value = dashCooldown;
                }
            }
        }

    }

    void StartScan()
    {
        currentlyScanning = true;
        scanTimeRemaining = scanCooldown;
        Time.timeScale = 0.2f; // Slow down time
        // Keeps physics steps in step with the slowed clock: at timeScale 0.2 the fixed step
        // becomes 0.004 s, so 50 physics steps per real second still run.
        Time.fixedDeltaTime = Time.timeScale * 0.02f;
        
        if (scanEffectManager != null)
        {
            scanEffectManager.TriggerScanEffect();
        }
    }

    void EndScan()
    {
        currentlyScanning = false;
        Time.timeScale = 1f; // Restore normal time
        // Must mirror StartScan; leaving the scaled fixed step in place would keep physics
        // stepping at the slow-motion rate after time is restored.
        Time.fixedDeltaTime = 0.02f;
    }

    /// <summary>
    /// Runs once per frame from Update and is skipped while dashing, so dash velocity is not
    /// overwritten.
    /// </summary>
    void HandleMovement()
    {
        // Facing follows the speed of the last frame, because currentSpeed is only updated further
        // down.
        if (currentSpeed > 0 && isFacingRight == false)
        {
            Flip();
        }
        else if (currentSpeed < 0 && isFacingRight == true)
        {
            Flip();
        }

        if(disableWallInputCounter > 0)
        {
            disableWallInputCounter -= Time.deltaTime;
        }

        // Handles horizontal movement
        float horizontalInput = Input.GetAxisRaw("Horizontal"); // GetAxisRaw for immediate response

        // If disabling input, ignore any input applying towards the wall
        if(disableWallInputCounter > 0 && horizontalInput == wallDirection)
        {
            horizontalInput = 0;
        }



        // Apply acceleration when there is input
        if (horizontalInput != 0)
        {
                // With input, speed changes at once to full speed. Only stopping is eased.
                currentSpeed = horizontalInput * moveSpeed;
                
        }
        else
        {
            // Determine the deceleration to use based on whether the player is grounded
            float decelerationToUse = isGrounded ? groundDeceleration : airDeceleration;
            // Example: with groundDeceleration 5, a speed of 10 takes about 2 s to reach 0 with no
            // input.
            currentSpeed = Mathf.MoveTowards(currentSpeed, 0, decelerationToUse * Time.deltaTime);
            
            
            
        }

        // Standing against a wall in the air with no input stops horizontal movement. The flag is
        // the one set on the previous frame.
        if (!isTouchingWallWithNoInput)
        {
            // Apply the calculated speed to the Rigidbody2D
            rb.linearVelocity = new Vector2(currentSpeed, rb.linearVelocity.y);
        }
        else
        {
            currentSpeed = 0;
            rb.linearVelocity = new Vector2(currentSpeed, rb.linearVelocity.y);
        }
        // Jump input and buffering
        if (Input.GetKeyDown(KeyCode.Space))
        {
            jumpBuffered = true;
            jumpBufferTime = 0.2f; // Each press starts a full window
        }
        // A press is kept for up to 0.2 s, so a jump pressed just before landing or touching a
        // wall still fires.
        if (jumpBuffered)
        {
            jumpBufferTime -= Time.deltaTime;
            if (jumpBufferTime <= 0)
            {
                jumpBuffered = false;
                jumpBufferTime = 0.2f; // Reset buffer time
            }
        }

        if (Input.GetKeyUp(KeyCode.Space)) // Detect when jump key is released
        {
            // Releasing early scales upward speed by jumpHoldMultiplier. Example: 5 becomes 4 at
            // 0.8, which gives a lower jump.
            if (rb.linearVelocity.y > 0) // Only reduce if the player is moving upwards
            {
                rb.linearVelocity = new Vector2(rb.linearVelocity.x, rb.linearVelocity.y * jumpHoldMultiplier);
            }
        }

        // Update Coyote Time based on grounded and wall status
        if (isGrounded)
        {
            coyoteTimeCounter = coyoteTime;
        }
        else
        {
            coyoteTimeCounter -= Time.deltaTime;
        }

        if (isTouchingWall)
        {
            wallCoyoteTimeCounter = wallCoyoteTime;
        }
        else
        {
            wallCoyoteTimeCounter -= Time.deltaTime;
        }

        // Wall sliding and collision behavior
        if ((isTouchingWall && !isGrounded) && horizontalInput == wallDirection)
        {
            // Only slide when moving towards the wall
            isWallSliding = true;
            isTouchingWallWithNoInput = false;
            rb.linearVelocity = new Vector2(rb.linearVelocity.x, -wallSlideSpeed);
        }
        else if ((isTouchingWall && !isGrounded) && horizontalInput == 0)
        {
            isTouchingWallWithNoInput = true;
            isWallSliding = false;
        }
        else
        {
            isTouchingWallWithNoInput = false;
            isWallSliding = false;
        }

        
        // Jump conditions
        if (jumpBuffered)
        {
            // A wall jump is tried before a ground jump, so leaving a wall takes priority while
            // both coyote windows are open.
            if (isWallSliding || wallCoyoteTimeCounter > 0)
            {
                if (isOnTheSameWall == false)
                {
                    
                    //If the player has already wall jumped from this wall, don't wall jump again.
                    //The previous wall can be determined by using OnCollisionExit2D and OnCollisionEnter2D
                    if (lastWallJumpedFrom != null && currentWall == lastWallJumpedFrom)
                    {
                        isOnTheSameWall = true;
                        // This returns with the jump still buffered, and isOnTheSameWall skips
                        // this branch on later frames. That lets a ground jump or double jump use
                        // the press instead.
                        return;
                    }
                    
                    // Wall Jump
                    rb.linearVelocity = new Vector2(-wallDirection * wallJumpForce, jumpForce);
                    // Pushes the player away from the wall: wallDirection is +1 for a wall on the
                    // right, so the horizontal speed is negative.
                    currentSpeed = rb.linearVelocity.x; // Keeps the push on the next frames
                    jumpBuffered = false;
                    isTouchingWall = false;
                    wallCoyoteTimeCounter = 0; // Reset wall coyote time after jumping
                    disableWallInputCounter = wallJumpDisableTime;
                    return;
                }
            }

            if (coyoteTimeCounter > 0 || isGrounded)
            {
                // Normal jump when grounded or within coyote time
                rb.linearVelocity = new Vector2(rb.linearVelocity.x, jumpForce);
                jumpBuffered = false;
                // Clearing isGrounded here means the jump is not repeated before a collision exit
                // is reported.
                isGrounded = false; // Player has jumped, so they are no longer grounded
                coyoteTimeCounter = 0; // Reset coyote time after jumping
            }
            else if (!isGrounded && enableDoubleJump && !hasDoubleJumped)
            {
                // Regular double jump requires the same vertical jumpForce
                rb.linearVelocity = new Vector2(rb.linearVelocity.x, jumpForce);
                jumpBuffered = false;
                hasDoubleJumped = true; // Set this to prevent additional double jumps
            }
        }
    }
    
    /// <summary>
    /// Runs for dashTime as a coroutine. canDash stays false until Update's cooldown timer refills
    /// it, and that timer starts counting as soon as the dash begins.
    /// </summary>
    private IEnumerator Dash()
    {
        canDash = false;
        isDashing = true;

        // Determine the direction of the dash
        Vector2 dashDirection = Vector2.zero;

        // Check for diagonal input first
        if (Input.GetKey(KeyCode.W) && Input.GetKey(KeyCode.A)) // Up-left
        {
            // Uses the 30-degree direction (cos 30, sin 30) and not 45 degrees, so diagonal dashes
            // are flatter than the normalised straight-key case below.
            dashDirection = new Vector2(-0.86f, 0.5f); // Normalized up-left direction
        }
        else if (Input.GetKey(KeyCode.W) && Input.GetKey(KeyCode.D)) // Up-right
        {
            dashDirection = new Vector2(0.86f, 0.5f); // Normalized up-right direction
        }
        else if (Input.GetKey(KeyCode.S) && Input.GetKey(KeyCode.A)) // Down-left
        {
            dashDirection = new Vector2(-0.86f, -0.5f); // Normalized down-left direction
        }
        else if (Input.GetKey(KeyCode.S) && Input.GetKey(KeyCode.D)) // Down-right
        {
            dashDirection = new Vector2(0.86f, -0.5f); // Normalized down-right direction
        }
        else
        {
            // If no diagonal input, check for individual directions
            if (Input.GetKey(KeyCode.W)) // Up
            {
                dashDirection.y = 1; // Vertical movement
            }
            if (Input.GetKey(KeyCode.S)) // Down
            {
                dashDirection.y = -1; // Vertical movement
            }
            if (Input.GetKey(KeyCode.D)) // Right
            {
                dashDirection.x = 1; // Horizontal movement
            }
            if (Input.GetKey(KeyCode.A)) // Left
            {
                dashDirection.x = -1; // Horizontal movement
            }

            // Normalize the direction if no diagonal input
            if (dashDirection == Vector2.zero)
            {
                // Default to the character's facing direction if no key is pressed
                dashDirection.x = isFacingRight ? 1 : -1; // Dash in the direction the character is facing
            }
            else
            {
                // Here both axes can only be set by opposite keys such as W with S, so this mostly
                // keeps a single axis at length 1.
                dashDirection.Normalize(); // Normalize the direction vector for diagonal input
            }
        }

        // Calculate dash speed based on the desired distance and time
        float dashSpeed = dashDistance / dashTime; // Speed to reach the target in the desired time

        // Apply velocity in the determined direction for the specified time
        float elapsedTime = 0f;
        while (elapsedTime < dashTime)
        {
            rb.linearVelocity = dashDirection * dashSpeed; // Use linearVelocity to apply the dash
            // Uses scaled time, so a dash during a scan lasts five times longer in real time but
            // still covers the same distance.
            elapsedTime += Time.deltaTime;
            yield return null; // Wait for the next frame
        }

        // End dash
        rb.linearVelocity = Vector2.zero; // Stop dash after the set time
        isDashing = false;

        if (dashCooldownSlider != null)
        {
            dashCooldownSlider.value = 0f;
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Reset wall sliding and touching state when landing on the ground
        if (collision.collider.CompareTag("Ground") && collision.collider is EdgeCollider2D)
        {
            isOnTheSameWall = false;
            isGrounded = true;
            hasDoubleJumped = false;
            lastWallJumpedFrom = null;
        }

        // Set the touching wall state when colliding with a wall
        if (collision.collider.CompareTag("Wall"))
        {
            if (lastWallJumpedFrom != null && currentWall != null)
            {
                isOnTheSameWall = false;
            }
            isTouchingWall = true;

            var wallCenterX = collision.collider.bounds.center.x;

            // Compares against the centre of the wall's bounds. Example: player at x 3 and wall
            // centre at 5 gives +1, a wall on the right.
            wallDirection = transform.position.x > wallCenterX ? -1 : 1; // Wall direction: -1 for wall on the left, +1 for wall on the right

            GameObject previousWall = currentWall;
            currentWall = collision.gameObject;
            if (previousWall != null)
            {
                if (currentWall != previousWall)
                {
                    isOnTheSameWall = false;
                }
            }
        }
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.collider.CompareTag("Ground"))
        {
            isGrounded = false;  // Player is no longer grounded after collision
        }

        if (collision.collider.CompareTag("Wall"))
        {
            isTouchingWall = false;
            // Leaving a wall records it, so a second wall jump from the same wall is refused until
            // the player lands.
            lastWallJumpedFrom = currentWall;
            currentWall = null;
        }
    }

    
    
    
    /// <summary>
    /// Flips the root scale and also each direct child's scale, so a child's own x scale is flipped
    /// twice.
    /// </summary>
    void Flip()
    {
        isFacingRight = !isFacingRight;

        // Flip the player and each of its children
        Vector3 scale = transform.localScale;
        scale.x *= -1;
        transform.localScale = scale;
        
        foreach (Transform child in transform)
        {
            Vector3 childLocalScale = child.localScale;
            childLocalScale.x *= -1;  // Flip along the X-axis
            child.localScale = childLocalScale;
        }
    }
}
