/*
 * Drives a light's range, color and intensity from oxygen values pushed through the
 * OnOxygenChanged event. Start finds the light and the OxygenSystem, falling back to components on
 * this object or its parents, and subscribes UpdateAura; OnDestroy unsubscribes it. UpdateAura
 * picks a stage and stores a base intensity and a pulse amplitude in two private fields. Update
 * reads those fields every frame and eases the real intensity toward a sine-pulsed target. Range
 * and color change only when an event arrives.
 */
using UnityEngine;

public class AuraLightController : MonoBehaviour
{
    [Header("Referencias")]
    public Light auraLight;
    public OxygenSystem oxygenSystem; 

    [Header("Colores del Medidor")]
    public Color colorHigh = Color.green;
    public Color colorMid = Color.yellow;
    public Color colorLow = Color.red;

    [Header("Atmósfera (Game Feel)")]
    public float rangeHigh = 8f;
    public float rangeLow = 4f;

    [Header("Intensidad por etapa (manual)")]
    [Tooltip("Intensidad base cuando el oxígeno está en HIGH (> 70%).")]
    public float intensityHigh = 25f;

    [Tooltip("Intensidad base cuando el oxígeno está en MID (70% a 30%).")]
    public float intensityMid = 18f;

    [Tooltip("Intensidad base cuando el oxígeno está en LOW (30% a 0%).")]
    public float intensityLow = 12f;

    [Tooltip("Intensidad cuando el oxígeno llegó a 0 (muerte/apagón).")]
    public float intensityDead = 0f;

    [Header("Pulsación por etapa (opcional)")]
    [Tooltip("Velocidad de la 'respiración' de la luz.")]
    public float pulseSpeed = 2f;

    [Tooltip("Amplitud de pulsación en HIGH.")]
    public float pulseAmountHigh = 2f;

    [Tooltip("Amplitud de pulsación en MID.")]
    public float pulseAmountMid = 1.2f;

    [Tooltip("Amplitud de pulsación en LOW.")]
    public float pulseAmountLow = 0.6f;

    /// <summary>
    /// Both start at zero, so until the first event Update eases the light toward zero intensity
    /// with no pulse.
    /// </summary>
    private float _currentBaseIntensity;
    private float _currentPulseAmount;

    void Start()
    {
        if (auraLight == null)
        {
            auraLight = GetComponent<Light>();
        }

        if (oxygenSystem == null)
        {
            oxygenSystem = GetComponentInParent<OxygenSystem>();
        }

        if (oxygenSystem != null)
        {
            // If no OxygenSystem is found, nothing ever calls UpdateAura and the stage fields stay
            // at zero.
            oxygenSystem.OnOxygenChanged += UpdateAura;
        }
    }

    void OnDestroy()
    {
        if (oxygenSystem != null)
        {
            oxygenSystem.OnOxygenChanged -= UpdateAura;
        }
    }

    void Update()
    {
        if (auraLight == null) return;

        // With pulseSpeed 2 and the HIGH values, the target swings between 23 and 27 around 25,
        // with one cycle about every 3.14 seconds.
        float pulse = Mathf.Sin(Time.time * pulseSpeed) * _currentPulseAmount;
        float targetIntensity = _currentBaseIntensity + pulse;

        // At 60 fps the factor is about 0.17, so each frame closes roughly a sixth of the gap.
        // Mathf.Lerp clamps the factor at 1, so a frame longer than 0.1 seconds snaps straight to
        // the target.
        auraLight.intensity = Mathf.Lerp(auraLight.intensity, targetIntensity, Time.deltaTime * 10f);
    }

    void UpdateAura(float currentO2)
    {
        if (auraLight == null) return;

        // Expects oxygen on a 0 to 100 scale. For example, 50 gives 0.5 and a range of 6.
        // Mathf.Lerp clamps, so values outside that scale give rangeLow or rangeHigh.
        float percentage = currentO2 / 100f;
        auraLight.range = Mathf.Lerp(rangeLow, rangeHigh, percentage);

        // Etapas manuales de intensidad:
        // HIGH > 70%, MID 30%-70%, LOW 0%-30%.
        if (currentO2 > 70f)
        {
            // The color moves only partway per event, scaled by that frame's deltaTime, so it
            // reaches colorHigh only after repeated events.
            auraLight.color = Color.Lerp(auraLight.color, colorHigh, Time.deltaTime * 5f);
            _currentBaseIntensity = intensityHigh;
            _currentPulseAmount = pulseAmountHigh;
            return;
        }

        if (currentO2 > 30f)
        {
            auraLight.color = Color.Lerp(auraLight.color, colorMid, Time.deltaTime * 5f);
            _currentBaseIntensity = intensityMid;
            _currentPulseAmount = pulseAmountMid;
            return;
        }

        if (currentO2 > 0f)
        {
            auraLight.color = Color.Lerp(auraLight.color, colorLow, Time.deltaTime * 10f);
            _currentBaseIntensity = intensityLow;
            _currentPulseAmount = pulseAmountLow;
            
            // Shifts the range just computed above by up to half a unit either way, so each LOW
            // event jitters the light's reach.
            float noise = Mathf.Sin(Time.time * 10f) * 0.5f; 
            auraLight.range += noise;
            return;
        }

        // Zero or less turns the light off at once and leaves the color as it was; Update then
        // keeps it at intensityDead with no pulse.
        _currentBaseIntensity = intensityDead;
        _currentPulseAmount = 0f;
        auraLight.intensity = intensityDead;
        auraLight.range = 0f;
    }
}
