/*
 * Drives a hands Animator from player input and gameplay events. Each frame it sets a running bool
 * from movement and sprint input, and it fires one-shot triggers when interaction or beacon-throw
 * events are raised. References left empty in the Inspector are looked up on this object (the
 * Animator) or its parents, in Reset and again in Awake. OnEnable can then subscribe the two
 * trigger handlers, and OnDisable removes them. Every animator call is skipped when the Animator
 * is missing or the parameter name is blank.
 */
using UnityEngine;

public class HandsAnimationDriver : MonoBehaviour
{
    [Header("References")]
    public Animator handsAnimator;
    public PlayerMovement playerMovement;
    public PlayerInteraction playerInteraction;
    public BeaconController beaconController;

    [Header("Animator Parameters")]
    public string isRunningBool = "IsRunning";
    public string interactTrigger = "Interact";
    public string throwTrigger = "Throw";

    [Header("Running Settings")]
    [Tooltip("If true, Run requires Sprint + Movement. If false, any movement triggers Run.")]
    public bool requireSprintForRun = true;
    [Tooltip("Deadzone for movement magnitude (helps avoid gamepad stick drift keeping Run on).")]
    public float moveDeadzone = 0.15f;

    /// <summary>
    /// In the editor, Reset always overwrites handsAnimator with the Animator on this object, while
    /// the other references are only filled when they are still empty.
    /// </summary>
    void Reset()
    {
        handsAnimator = GetComponent<Animator>();

        if (playerMovement == null)
            playerMovement = GetComponentInParent<PlayerMovement>();

        if (playerInteraction == null)
            playerInteraction = GetComponentInParent<PlayerInteraction>();

        if (beaconController == null)
            beaconController = GetComponentInParent<BeaconController>();
    }

    void Awake()
    {
        if (handsAnimator == null)
            handsAnimator = GetComponent<Animator>();

        if (playerMovement == null)
            playerMovement = GetComponentInParent<PlayerMovement>();

        if (playerInteraction == null)
            playerInteraction = GetComponentInParent<PlayerInteraction>();

        if (beaconController == null)
            beaconController = GetComponentInParent<BeaconController>();
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps handlers from stacking when the
    /// component is toggled. A reference assigned after enabling is not subscribed until the next
    /// enable.
    /// </summary>
    void OnEnable()
    {
        if (playerInteraction != null)
            playerInteraction.OnInteractionSucceeded += PlayInteract;

        if (beaconController != null)
            beaconController.OnBeaconThrowStarted += PlayThrow;
    }

    void OnDisable()
    {
        if (playerInteraction != null)
            playerInteraction.OnInteractionSucceeded -= PlayInteract;

        if (beaconController != null)
            beaconController.OnBeaconThrowStarted -= PlayThrow;
    }

    void Update()
    {
        if (handsAnimator == null) return;

        Vector2 moveInput = Vector2.zero;
        bool isSprinting = false;

        if (InputProvider.Instance != null)
        {
            moveInput = InputProvider.Instance.MoveInput;
            isSprinting = InputProvider.Instance.IsSprinting;
        }

        // Example: with the default deadzone of 0.15, a drifting stick at magnitude 0.1 counts as
        // no movement, while 0.2 counts as movement.
        bool hasMoveInput = moveInput.magnitude > moveDeadzone;

        // Fallback to movement state if no InputProvider
        if (InputProvider.Instance == null && playerMovement != null)
            hasMoveInput = playerMovement.isMoving;

        // Without an InputProvider, isSprinting stays false, so the running bool is always false
        // when requireSprintForRun is true. The playerMovement fallback only matters when that
        // option is off.
        bool isRunning = requireSprintForRun ? (hasMoveInput && isSprinting) : hasMoveInput;

        // Clearing the parameter name turns off the running bool without an Animator warning for
        // an unknown parameter.
        if (!string.IsNullOrWhiteSpace(isRunningBool))
            handsAnimator.SetBool(isRunningBool, isRunning);
    }

    void PlayInteract()
    {
        if (handsAnimator == null) return;

        if (!string.IsNullOrWhiteSpace(interactTrigger))
            handsAnimator.SetTrigger(interactTrigger);
    }

    void PlayThrow()
    {
        if (handsAnimator == null) return;

        if (!string.IsNullOrWhiteSpace(throwTrigger))
            handsAnimator.SetTrigger(throwTrigger);
    }
}
