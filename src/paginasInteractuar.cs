/*
 * Tracks whether a collider tagged Player is inside this trigger. When the player is in range and
 * UIGameController exists, Interact calls its KeytoInventory, destroys this object and returns
 * true; otherwise it returns false.
 */
using UnityEngine;

public class paginasInteractuar : MonoBehaviour
{
    private bool _isPlayerInRange;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player")) _isPlayerInRange = true;
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player")) _isPlayerInRange = false;
    }

    public bool Interact()
    {
        if (!_isPlayerInRange) return false;

        if (UIGameController.Instance != null)
        {
            UIGameController.Instance.KeytoInventory();
            // Auto destroy on pickup
            Destroy(gameObject);
            return true;
        }

        return false;
    }
    public bool IsPlayerInRange()
    {
        return _isPlayerInRange;
    }
}
