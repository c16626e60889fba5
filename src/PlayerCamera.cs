/*
 * Runs a first-person look camera. Each frame it reads look, move and sprint state from
 * InputProvider, pitches this camera, yaws the player body, and layers recoil, strafe tilt, sprint
 * FOV and head bob on top. AddRecoil adds a kick to a target that decays toward zero, while the
 * applied recoil chases that target. Start locks the cursor, records the resting height that
 * bobbing returns to, and sets the starting FOV.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerCamera : MonoBehaviour
{
    [Header("Referencias")]
    public Transform playerBody;
    public Camera cam;

    [Header("Sensibilidad (Mouse vs Gamepad)")]
    public float mouseSensitivity = 15f;
    public float gamepadSensitivity = 150f;

    [Header("Inclinación (Tilt)")]
    public float tiltAmount = 3f;
    public float tiltSpeed = 10f;

    [Header("Dynamic FOV")]
    public float baseFOV = 60f;
    public float runFOV = 70f;
    public float fovSpeed = 5f;

    [Header("Balanceo")]
    public float bobFrequency = 14f;
    public float bobAmplitude = 0.05f;

    [Header("Recoil")]
    public float returnSpeed = 5f;
    public float recoilSnappiness = 5f;

    // Variables Internas
    private float _xRotation = 0f;
    private float _defaultYPos;
    private float _timer;

    private float _targetTilt;

    private Vector2 _currentRecoil;
    private Vector2 _targetRecoil;

    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        _defaultYPos = transform.localPosition.y;

        // The camera is only looked up when unassigned, so the FOV line below needs a Camera on
        // this object in that case.
        if (cam == null) cam = GetComponent<Camera>();

        cam.fieldOfView = baseFOV;
    }

    void Update()
    {
        Vector2 lookInput = InputProvider.Instance.LookInput;
        Vector2 moveInput = InputProvider.Instance.MoveInput;
        bool isSprinting = InputProvider.Instance.IsSprinting;

        float currentSens = mouseSensitivity;

        if (Gamepad.current != null)
        {
            // Gamepad sensitivity applies only while the right stick is pushed past 0.1; otherwise
            // the mouse scale is used, even with a pad connected.
            if (Gamepad.current.rightStick.ReadValue().magnitude > 0.1f)
            {
                currentSens = gamepadSensitivity;
            }
        }

        // Example: look x of 1 at sensitivity 150 with a 0.02 s frame gives 3 degrees of yaw.
        float mouseX = lookInput.x * currentSens * Time.deltaTime;
        float mouseY = lookInput.y * currentSens * Time.deltaTime;

        // 1. Recuperar recoil
        _targetRecoil = Vector2.Lerp(_targetRecoil, Vector2.zero, returnSpeed * Time.deltaTime);
        // The two lerps act like a spring: the target fades at returnSpeed and the applied value
        // follows at recoilSnappiness, so a kick ramps in and then eases out instead of jumping.
        _currentRecoil = Vector2.Lerp(_currentRecoil, _targetRecoil, recoilSnappiness * Time.deltaTime);

        // 2. Rotación Vertical (Pitch)
        _xRotation -= mouseY + _currentRecoil.y;
        // Pitch accumulates frame to frame, and the clamp at plus or minus 90 degrees keeps the
        // view from flipping over the top.
        _xRotation = Mathf.Clamp(_xRotation, -90f, 90f);

        // Inclinación visual
        transform.localRotation = Quaternion.Euler(_xRotation, _currentRecoil.x, _targetTilt);

        // 3. Rotación Horizontal (Body)
        playerBody.Rotate(Vector3.up * (mouseX + _currentRecoil.x));

        // Roll leans against the strafe direction: moveInput.x of 1 with tiltAmount 3 targets -3
        // degrees. The smoothed value is used on the next frame, because localRotation was already
        // set above.
        float desiredTilt = -moveInput.x * tiltAmount;
       
        _targetTilt = Mathf.Lerp(_targetTilt, desiredTilt, Time.deltaTime * tiltSpeed);

        // --- DYNAMIC FOV ---
        float targetFOV = (isSprinting && moveInput.magnitude > 0.1f) ? runFOV : baseFOV;
        // FOV widens only while sprint is held and movement exceeds 0.1; otherwise it eases back
        // to baseFOV.
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, targetFOV, Time.deltaTime * fovSpeed);

        // --- HEAD BOBBING ---
        if (Mathf.Abs(moveInput.x) > 0.1f || Mathf.Abs(moveInput.y) > 0.1f)
        {
            // Sprinting speeds up the bob phase: frequency 14 gives 21 radians per second.
            float multiplier = isSprinting ? 1.5f : 1.0f;
            _timer += Time.deltaTime * bobFrequency * multiplier;
            float yPos = _defaultYPos + (Mathf.Sin(_timer) * bobAmplitude);
            transform.localPosition = new Vector3(transform.localPosition.x, yPos, transform.localPosition.z);
        }
        else
        {
            // Resetting the phase makes the next bob start from sine 0, while the height eases
            // back to the recorded rest height at a rate of 10.
            _timer = 0;
            float yPos = Mathf.Lerp(transform.localPosition.y, _defaultYPos, Time.deltaTime * 10f);
            transform.localPosition = new Vector3(transform.localPosition.x, yPos, transform.localPosition.z);
        }
    }

    /// <summary>
    /// Parameters arrive as vertical then horizontal but are stored as (horizontal, vertical), so x
    /// feeds yaw and y feeds pitch. Repeated calls stack.
    /// </summary>
    public void AddRecoil(float vertical, float horizontal)
    {
        _targetRecoil += new Vector2(horizontal, vertical);
    }
}
