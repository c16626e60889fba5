using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;

public class UIInputFocusManager : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private GameObject defaultSelectedButton;
    
    // Usamos tu clase generada 'PlayerControlsInputs'
    private PlayerControlsInputsNamespace.PlayerControlsInputs Controls; 
    
    [SerializeField] private bool usingMouse = true;

    private void Awake()
    {
        Controls = new PlayerControlsInputsNamespace.PlayerControlsInputs();
    }

    private void OnEnable()
    {
        Controls.UI.Enable();

        Controls.UI.Point.performed += OnPointerInput;
        Controls.UI.Click.performed += OnPointerInput;

        // Eventos de Navegación
        Controls.UI.Navigate.performed += OnNavigationInput;
        // Mapeamos 'select' (A/Enter) a la navegación también para que vuelva a usar joystick
        Controls.UI.select.performed += OnNavigationInput;
    }

    private void OnDisable()
    {
        Controls.UI.Point.performed -= OnPointerInput;
        Controls.UI.Click.performed -= OnPointerInput;
        Controls.UI.Navigate.performed -= OnNavigationInput;
        Controls.UI.select.performed -= OnNavigationInput;
        
        Controls.UI.Disable();
    }

    // --- LÓGICA DE CONMUTACIÓN ---

    // Se llama cuando mueves el joystick o pulsas cualquier botón del mando
    private void OnNavigationInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
    {
        // Solo cambiamos si veníamos del mouse
        EnableNavigationMode();
    }

    // Se llama cuando mueves el mouse o haces click
    private void OnPointerInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
    {
        EnableMouseMode();
    }

    private void EnableMouseMode()
    {
        if (usingMouse) return; // Ya estaba en mouse (agresivamente deseleccionado), no hacer nada

        if (EventSystem.current != null)
            EventSystem.current.SetSelectedGameObject(null);

        usingMouse = true;
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        if (EventSystem.current != null)
            EventSystem.current.SetSelectedGameObject(null);
    }

    public void EnableNavigationMode()
    {
        if (!usingMouse) return; // Ya estaba en joystick, ¿para qué seleccionar de nuevo?

        if (EventSystem.current != null)
            EventSystem.current.SetSelectedGameObject(null);

        usingMouse = false;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        if (EventSystem.current != null && defaultSelectedButton != null)
        {
            EventSystem.current.SetSelectedGameObject(defaultSelectedButton);
        }
    }
    
    public void SetDefaultSelected(GameObject newDefault)
    {
        defaultSelectedButton = newDefault;
        if (!usingMouse && EventSystem.current != null && defaultSelectedButton != null)
        {
            EventSystem.current.SetSelectedGameObject(defaultSelectedButton);
        }
    }
}
