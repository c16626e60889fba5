using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent(typeof(Rigidbody), typeof(AudioSource))]
public class BeaconSystem : MonoBehaviour{
    [Header("--- LÓGICA DE DISTRACCIÓN ---")]
    public float soundRadius = 18f;   // Radio del ruido que atrae enemigos
    public float minImpactForce = 3f; // Velocidad mínima para hacer ruido

    [Header("--- DURACIÓN ---")]
    public float lifeTime = 60f;      // Vida de la luz (1 min)
    public float flickerSpeed = 10f;  // Velocidad del parpadeo de emergencia

    [Header("--- FEELING (Audio & Visual) ---")]
    public AudioClip hardHitClip;     // Golpe metálico fuerte
    public AudioClip softHitClip;     // Golpe rodando por el suelo
    public Light beaconLight;         // La luz física estática

    // Componentes privados
    private AudioSource _audio;
    private float _baseIntensity;
    private Rigidbody _rb;
    private bool _isActive = true;

    void Awake() {
        _audio = GetComponent<AudioSource>();
        _rb = GetComponent<Rigidbody>();

        // Guardamos la intensidad original de tu luz estática
        if (beaconLight) _baseIntensity = beaconLight.intensity;

        // Auto-destrucción temporizada (1 min)
        Destroy(gameObject, lifeTime);
    }

    void Update() {
        if (!_isActive || beaconLight == null) return;

        // Efecto de Parpadeo sutil (Perlin Noise)
        // Esto hace que la luz se sienta "viva" y rota, no estática muerta
        float noise = Mathf.PerlinNoise(Time.time * flickerSpeed, 0);
        beaconLight.intensity = _baseIntensity + (noise * 0.5f - 0.25f);
    }

    void OnCollisionEnter(Collision collision) {
        float force = collision.relativeVelocity.magnitude;

        // 1. FILTRO DE FÍSICA
        // Si es muy débil (caminar suave), no hacemos nada (ni sonido ni ruido lógico)
        if (force < 0.5f) return;

        // 2. REPRODUCCIÓN DE AUDIO
        PlayImpactSound(force);

        // 3. LÓGICA DE ENEMIGOS
        // Solo si supera el umbral de ruido relevante, llamamos al NoiseManager
        if (force > minImpactForce) {
            // Llama a tu sistema global
            NoiseManager.MakeNoise(transform.position, soundRadius,"Impacto Beacon");

            // Debug visual opcional
            Debug.DrawRay(transform.position, Vector3.up * 2, Color.magenta, 2f);
        }
    }

    private void PlayImpactSound(float force) {
        // Ajustamos el volumen según qué tan fuerte cayó (0 a 1)
        float volume = Mathf.Clamp01(force / 10f);

        // Si golpea fuerte (caída libre o lanzada duro)
        if (force > 5f && hardHitClip != null) {
            _audio.pitch = 1f; // Reset
            _audio.PlayOneShot(hardHitClip, volume);
        }
        // Si golpea suave (rodar o chocar levemente)
        else if (softHitClip != null) {
            // Variamos el pitch para que no suene robótico repetitivo
            _audio.pitch = Random.Range(0.9f, 1.1f);
            _audio.PlayOneShot(softHitClip, volume * 0.8f);
        }
    }

    void OnDrawGizmosSelected() {
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(transform.position, soundRadius);
    }
}
