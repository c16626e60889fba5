/*
 * Casts a ray from playerCamera forward to find a key, note or page component on interactLayer
 * within raycastDistance. Each frame it reports to UIGameController whether the prompt should
 * show. When InputProvider raises OnInteract, it repeats the cast and calls Interact on the first
 * eligible target, raising OnInteractionSucceeded when that returns true. The subscription is made
 * in Start and removed in OnDestroy, so InputProvider must already exist by Start.
 */
using UnityEngine;

public class PlayerInteraction : MonoBehaviour
{
    [Header("Configuración")]
    public float raycastDistance = 5f;
    public LayerMask interactLayer;
    public Transform playerCamera;

    /// <summary>
    /// Raised only after a target's Interact returns true; HandsAnimationDriver listens to this
    /// event to play its interact trigger.
    /// </summary>
    public event System.Action OnInteractionSucceeded;

    private void Start()
    {
        if (InputProvider.Instance != null)
        {
            InputProvider.Instance.OnInteract += TryInteract;
        }
    }

    private void OnDestroy()
    {
        if (InputProvider.Instance != null)
        {
            InputProvider.Instance.OnInteract -= TryInteract;
        }
    }

    private void Update()
    {
        CheckInteractionUI();
    }

    private void CheckInteractionUI()
    {
        Ray ray = new Ray(playerCamera.position, playerCamera.forward);
        RaycastHit hit;
        bool canInteractWithSomething = false;

        // Only the first collider hit counts, and the component must sit on that collider's own
        // object. The target must also report the player in range, or the prompt stays hidden.
        if (Physics.Raycast(ray, out hit, raycastDistance, interactLayer))
        {
            KeyObject key = hit.collider.GetComponent<KeyObject>();
            NoteObject note = hit.collider.GetComponent<NoteObject>();
            paginasInteractuar page = hit.collider.GetComponent<paginasInteractuar>();

            bool hasKeyTrigger = key != null && key.IsPlayerInRange();
            bool hasNoteTrigger = note != null && note.IsPlayerInRange();
            bool hasPageTrigger = page != null && page.IsPlayerInRange();

            if (hasKeyTrigger || hasNoteTrigger || hasPageTrigger)
            {
                canInteractWithSomething = true;
            }
        }

        if (UIGameController.Instance != null)
        {
            UIGameController.Instance.ShowInteractMessage(canInteractWithSomething);
        }
    }

    private void TryInteract()
    {
        Ray ray = new Ray(playerCamera.position, playerCamera.forward);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, raycastDistance, interactLayer))
        {
            KeyObject key = hit.collider.GetComponent<KeyObject>();
            NoteObject note = hit.collider.GetComponent<NoteObject>();
            paginasInteractuar page = hit.collider.GetComponent<paginasInteractuar>();

            // Targets are checked in order: key, then note, then page. Once one is in range the
            // method returns even if Interact fails, so a later type on the same collider is never
            // tried.
            if (key != null && key.IsPlayerInRange())
            {
                if (key.Interact())
                    OnInteractionSucceeded?.Invoke();
                return;
            }

            if (note != null && note.IsPlayerInRange())
            {
                if (note.Interact())
                    OnInteractionSucceeded?.Invoke();
                return;
            }

            if (page != null && page.IsPlayerInRange())
            {
                if (page.Interact())
                    OnInteractionSucceeded?.Invoke();
                return;
            }
        }
    }
}
