using UnityEngine;

public class PlayerNoiseEmitter : MonoBehaviour
{
    [Header("Referencias")]
    public SonarWaveController sonarController;
    public CharacterController myCharController; // Opcional: Para saber si estás en el suelo

    [Header("Configuración de Ruido")]
    public float runNoiseRange = 15f;   // Alcance de la carrera
    public float walkNoiseRange = 6f;   // Alcance de caminar
    public float sonarNoiseRange = 30f; // Alcance del Sonar

    [Header("Configuración de Movimiento")]
    // Velocidad mínima para considerar que estás corriendo (ajusta según tu juego)
    public float runSpeedThreshold = 5f; 
    public float moveThreshold = 0.1f; // Velocidad mínima para considerar "caminar"

    [Header("Frecuencia")]
    public float walkStepInterval = 0.5f; 
    public float runStepInterval = 0.3f;  
    
    [Header("Debug Visual")]
    public bool showGizmos = true;

    // Estado interno
    private bool _isCrouching;
    private float _stepTimer;
    private Vector3 _lastPosition;
    private float _currentSpeed;

    void Start()
    {
        _lastPosition = transform.position;

        // SUSCRIPCIÓN:
        // Le decimos al Sonar: "Avisame cuando emitas un pulso"
        if (sonarController != null)
        {
            sonarController.OnSonarPulseStart += MakeSonarNoise;
        }
    }

    void OnDestroy()
    {
        // Siempre desuscribirse para evitar errores de memoria
        if (sonarController != null)
        {
            sonarController.OnSonarPulseStart -= MakeSonarNoise;
        }
    }

    void Update()
    {
        if (InputProvider.Instance != null)
        {
            _isCrouching = InputProvider.Instance.IsCrouching;
        }

        CalculateSpeed();
        EmitFootstepsNoise();
    }

    void CalculateSpeed()
    {
        Vector3 currentPosition = transform.position;
        Vector3 distance = currentPosition - _lastPosition;
        distance.y = 0; // Ignoramos ruido vertical
        _currentSpeed = Time.deltaTime > 0f ? distance.magnitude / Time.deltaTime : 0f;
        _lastPosition = currentPosition;
    }

    void EmitFootstepsNoise()
    {
        // 1. Si estás agachado, no haces ruido
        if (_isCrouching) return;

        // 2. Si estás quieto, no haces ruido
        if (_currentSpeed < moveThreshold)
        {
            _stepTimer = walkStepInterval;
            return;
        }

        // 3. SI TE ESTÁS MOVIENDO
        _stepTimer += Time.deltaTime;

        // Determinamos si corre con ritmo rápido o lento según la velocidad actual
        float currentStepInterval = (_currentSpeed > runSpeedThreshold) ? runStepInterval : walkStepInterval;

        if (_stepTimer >= currentStepInterval)
        {
            _stepTimer = 0f;
            // determinamos que si corre el ruido es mayor que sii camina
            float rangeToUse = (_currentSpeed > runSpeedThreshold) ? runNoiseRange : walkNoiseRange;
            
            // Verificación extra: solo hacer ruido si estamos pisando el suelo
            if (myCharController != null && !myCharController.isGrounded) return;

            // LLAMADA AL SINGLETON (NoiseManager)
            NoiseManager.MakeNoise(transform.position, rangeToUse, "Pasos");
            Debug.DrawRay(transform.position, Vector3.up * 3, Color.red, 0.2f);
        }
    }

    void MakeSonarNoise()
    {
        NoiseManager.MakeNoise(transform.position, sonarNoiseRange, "SONAR");
    }

    private void OnDrawGizmos()
    {
        if (!showGizmos) return;

        // Caminar
        Gizmos.color = new Color(1f, 0.92f, 0.016f, 0.3f);
        Gizmos.DrawWireSphere(transform.position, walkNoiseRange);

        // Correr
        Gizmos.color = new Color(1f, 0f, 0f, 0.3f);
        Gizmos.DrawWireSphere(transform.position, runNoiseRange);

        // Sonar
        Gizmos.color = new Color(0f, 0f, 1f, 0.1f);
        Gizmos.DrawWireSphere(transform.position, sonarNoiseRange);
    }
}
