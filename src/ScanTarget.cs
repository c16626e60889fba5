using System.Collections;
using UnityEngine;

public class ScanTarget : MonoBehaviour
{
    [Header("Referencias")]
    public Renderer miRenderer;

    [Header("Configuración Visual")]
    public float duration = 2f;
    [Range(0, 50)]
    public float intensity = 10f;

    private Material _mat;
    private int _emissionColorID;
    private Coroutine _pulseRoutine;

    void Awake()
    {
        // Referencias y Setup inicial
        if (miRenderer == null) miRenderer = GetComponent<Renderer>();

        _mat = miRenderer.material;
        _emissionColorID = Shader.PropertyToID("_EmissionColor");

        // Aseguramos que arranca apagado
        _mat.EnableKeyword("_EMISSION");
        _mat.SetColor(_emissionColorID, Color.black);
    }

    void OnDestroy()
    {
        Destroy(_mat);
    }

    // --- EL CEREBRO ---
    // El Sonar llama a este método y le dice qué color usar
    public void HitBySonar(Color targetColor)
    {
        // Si ya hay un pulso activo, lo cancelamos para iniciar el nuevo
        // (Esto permite re-iluminar si el sonar pasa dos veces seguidas)
        if (_pulseRoutine != null) StopCoroutine(_pulseRoutine);

        _pulseRoutine = StartCoroutine(PulseRoutine(targetColor));
    }

    // --- LA ANIMACIÓN ---
    IEnumerator PulseRoutine(Color baseColor)
    {
        float timer = 0f;
        Color finalColor = baseColor * intensity;

        while (timer < duration)
        {
            timer += Time.deltaTime;
            float lerpFactor = timer / duration;

            // Interpolación: De "Color Brillante" -> A "Negro"
            // Lerp nunca llega a 1, por eso fijamos el color al final
            Color current = Color.Lerp(finalColor, Color.black, lerpFactor);

            _mat.SetColor(_emissionColorID, current);

            yield return null;
        }

        // Limpieza final
        _mat.SetColor(_emissionColorID, Color.black);
    }
}
