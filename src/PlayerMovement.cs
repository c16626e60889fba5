/*
 * Each frame, reads movement, sprint and crouch state from InputProvider.Instance, then picks a
 * speed and a noise level. It eases the CharacterController and camera toward the crouched or
 * standing pose, moves the player horizontally, and then applies gravity. Footsteps play from
 * reproducirPasos on a timer while the player is grounded and walking or running. Start fills in a
 * missing groundCheck, so Update can rely on it being set. CurrentNoiseLevel is public state: 0
 * when crouching or idle, 1 when walking and 2 when running.
 */
using UnityEngine.EventSystems;
using UnityEngine;

//Se encarga de mover al jugador y de manejar el ruido que hace

[RequireComponent(typeof(CharacterController))]
public class PlayerMovement : MonoBehaviour
{


    [Header("Velocidades")]
    public float walkSpeed = 4f;
    public float runSpeed = 7f;
    public float crouchSpeed = 2f;
    public float gravity = -9.81f;
    private float _groundDistance = 0.4f;
    public bool isMoving = false;


    [Header("Configuración Agachado (Cuerpo)")]
    public float crouchHeight = 1f;       // Altura del collider agachado
    public float standHeight = 2f;        // Altura del collider de pie
    public float timeToCrouch = 0.25f;    // Qué tan rápido te agachas
    public Vector3 crouchCenter = new Vector3(0, 0.5f, 0); // Centro del collider agachado
    public Vector3 standCenter = new Vector3(0, 1f, 0);    // Centro del collider de pie

    [Header("Configuración Agachado (Cámara)")]
    public float camStandY = 1.6f;        // Altura de la cámara de pie
    public float camCrouchY = 0.8f;       // Altura de la cámara agachado

    [Header("Referencias")]
    public Transform playerCamera;
    public Transform groundCheck;
    public LayerMask groundMask;
    public Animator PlayerAnimator;

    [Header("Estado (Solo lectura)")]
    public float CurrentNoiseLevel;

    private CharacterController _controller;
    private Vector3 _velocity;
    private bool _isGrounded;
    private float _currentSpeed;

    //Variables de los pasos
    public float stepsWalking = 0.5f;
    public float stepsRuning = 0.3f;
    [Header("variables de los pies")]
    public AudioSource emisor;
    public AudioClip[] pasos;
    private float StepTimer;


    void Start()
    {
        _controller = GetComponent<CharacterController>();

        // Auto-configurar groundCheck si falta
        if (groundCheck == null)
        {
            GameObject check = new GameObject("GroundCheckAuto");
            check.transform.parent = transform;
            check.transform.localPosition = new Vector3(0, -0.05f, 0);
            groundCheck = check.transform;
        }

        // Auto-configurar cámara si falta
        if (playerCamera == null)
        {
            playerCamera = transform.Find("MainCamera");
            if (playerCamera == null)
            {
                Debug.LogError("¡Falta asignar la Player Camera en PlayerMovement!");
            }
        }
    }

    void Update()
    {
        _isGrounded = Physics.CheckSphere(groundCheck.position, _groundDistance, groundMask);
        // Resets the fall speed that builds up while grounded. The small negative value keeps
        // pushing the controller down instead of leaving it at zero vertical speed.
        if (_isGrounded && _velocity.y < 0) { _velocity.y = -2f; }

        Vector2 input = InputProvider.Instance.MoveInput;
        bool isRunning = InputProvider.Instance.IsSprinting;
        bool isCrouching = InputProvider.Instance.IsCrouching;

        isMoving = input.magnitude > 0.1f;

        // Crouch is checked first, so holding crouch and sprint together gives crouch speed, zero
        // noise and no footstep sounds.
        if (isCrouching)
        {
            _currentSpeed = crouchSpeed;
            CurrentNoiseLevel = 0f; // Silencioso

            // Acción de agacharse
            HandleCrouch(true);
        }
        else if (isRunning && isMoving)
        {
            reproducirPasos(stepsRuning);
            _currentSpeed = runSpeed;
            CurrentNoiseLevel = 2f; // Ruidoso

            // Acción de levantarse (si estaba agachado y ahora corre)
            HandleCrouch(false);
        }
        else if (!isRunning && isMoving)
        {
            reproducirPasos(stepsWalking);

            _currentSpeed = walkSpeed;
            CurrentNoiseLevel = input.magnitude > 0.1f ? 1f : 0f; // Ruido medio

            // Acción de levantarse (caminando normal)
            HandleCrouch(false);
        }
        else
        {
            CurrentNoiseLevel = 0f;
            HandleCrouch(false);
        }

        // Movimiento
        Vector3 move = transform.right * input.x + transform.forward * input.y;
        // Horizontal and vertical motion use two separate Move calls. The speed only scales the
        // input direction and never the gravity.
        _controller.Move(move * _currentSpeed * Time.deltaTime);

        // Gravedad
        _velocity.y += gravity * Time.deltaTime;
        _controller.Move(_velocity * Time.deltaTime);
    }

    // -------------------------------------------------------------
    // LÓGICA DE AGACHARSE
    // -------------------------------------------------------------
    private void HandleCrouch(bool crouching)
    {
        // 1. Elegimos los valores objetivo DENTRO de la función
        float targetHeight = crouching ? crouchHeight : standHeight;
        Vector3 targetCenter = crouching ? crouchCenter : standCenter;
        float targetCamY = crouching ? camCrouchY : camStandY;

        // 2. Aplicamos Lerp suavemente
        _controller.height = Mathf.Lerp(_controller.height, targetHeight, Time.deltaTime / timeToCrouch);
        _controller.center = Vector3.Lerp(_controller.center, targetCenter, Time.deltaTime / timeToCrouch);

        // 3. Movemos la cámara
        if (playerCamera != null)
        {
            Vector3 newCamPos = playerCamera.localPosition;
            // Only the camera's local Y changes. X and Z keep their current values.
            newCamPos.y = Mathf.Lerp(playerCamera.localPosition.y, targetCamY, Time.deltaTime / timeToCrouch);
            playerCamera.localPosition = newCamPos;
        }
    }
    /// <summary>
    /// The timer advances only while grounded and only on frames when this is called. StepTimer is
    /// not reset when the player stops, so the first step after moving again can come early.
    /// </summary>
    public void reproducirPasos(float intervalo)
    {
        if (_isGrounded)
        {
            StepTimer += Time.deltaTime;
            if(StepTimer >= intervalo)
            {
                Debug.Log("pasos");
                // The int overload of Random.Range excludes the upper bound, so the index stays
                // within the array.
                int randomStep = Random.Range(0,pasos.Length);
                emisor.pitch = Random.Range(0.9f, 1.1f);
                emisor.PlayOneShot(pasos[randomStep]);
                StepTimer = 0f;
            }
        }
    }
}
