using UnityEngine;

public class cursorOf : MonoBehaviour
{
    [SerializeField] private bool cursorState;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        if(!cursorState)
        {
            Cursor.visible=cursorState;
            Cursor.lockState=CursorLockMode.Locked;
        }
        else if (cursorState)
        {
            Cursor.lockState=CursorLockMode.None;
            Cursor.visible=true;
        }
    }
}
