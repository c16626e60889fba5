using System;
using UnityEngine;
using PlayerControlsInputsNamespace;

/// <summary>
/// Entrada del gameplay: singleton sobre el mapa Player de PlayerControlsInputs. Va en el Player.
/// </summary>
public class InputProvider : MonoBehaviour
{
    public static InputProvider Instance { get; private set; }

    private PlayerControlsInputs _controls;

    // Valores leídos del mapa Player
    public Vector2 MoveInput => _controls.Player.Move.ReadValue<Vector2>();
    public Vector2 LookInput => _controls.Player.Look.ReadValue<Vector2>();
    public bool IsSprinting => _controls.Player.Sprint.IsPressed();
    public bool IsCrouching => _controls.Player.Crouch.IsPressed();
    public bool IsThrowingHeld => _controls.Player.Throw.IsPressed();

    // Eventos al ejecutarse cada acción
    public event Action OnInteract;
    public event Action OnSonar;
    public event Action OnEquipBeacon;
    public event Action OnPlaceBeacon;

    private void Awake()
    {
        Instance = this;
        _controls = new PlayerControlsInputs();

        _controls.Player.Interact.performed += _ => OnInteract?.Invoke();
        _controls.Player.Sonar.performed += _ => OnSonar?.Invoke();
        _controls.Player.EquipBeacon.performed += _ => OnEquipBeacon?.Invoke();
        _controls.Player.PlaceBeacon.performed += _ => OnPlaceBeacon?.Invoke();
    }

    private void OnEnable()
    {
        _controls.Player.Enable();
    }

    private void OnDisable()
    {
        _controls.Player.Disable();
    }
}
