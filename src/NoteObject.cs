/*
 * Lets the player open a localized note while standing inside this object's trigger. Trigger
 * events track a collider tagged Player, and Interact passes the note asset and the bloody-folder
 * flag to UIGameController.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class NoteObject : MonoBehaviour
{
    [Header("Note Data")]
    [SerializeField] private narrativeTextSO noteText;
    [SerializeField] private bool bloodyFolder;

    private bool _isPlayerInRange;

    /// <summary>
    /// Reset runs in the editor when the component is added or reset, so the required collider
    /// starts as a trigger and the trigger callbacks fire.
    /// </summary>
    private void Reset()
    {
        // Al añadir el script, el collider se marca como trigger
        var col = GetComponent<Collider>();
        if (col != null) col.isTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player")) _isPlayerInRange = true;
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player")) _isPlayerInRange = false;
    }
    public bool IsPlayerInRange() => _isPlayerInRange;

    public bool Interact()
    {

        // Each check returns false with no side effects, so the caller can tell the note did not
        // open.
        if (!_isPlayerInRange) return false;
        if (noteText == null) return false;
        if (UIGameController.Instance == null) return false;

        //Abre la nota llamando a la función del UI Controller.
        UIGameController.Instance.textToFolder(noteText, bloodyFolder);
        return true;
    }
}
