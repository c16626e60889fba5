using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SonarWaveController : MonoBehaviour
{
    [Header("--- Configuración de Gameplay (Capas) ---")]
    public LayerMask scanableLayers;
    public LayerMask enemyLayer; // Layer que es ("Enemigo")
    public LayerMask lootLayer;  // Lo que NO sea enemigo (ej: "Loot" o "Environment")

    [Header("--- Configuración de Ráfaga ---")]
    public int pulsesPerScan = 3;       // Pulsos por cada escaneo
    public float timeBetweenPulses = 0.4f; // Tiempo entre cada "Pitido" del tocadiscos

    [Header("--- Configuración Visual (Shader) ---")]
    public float waveSpeed = 15f;
    public float maxRange = 30f;
    public float waveThickness = 2f;

    [Header("--- Colores de Reacción ---")]
    // Usamos [ColorUsage(true, true)] para poder elegir colores muy brillantes
    [ColorUsage(true, true)]
    public Color enemyColor = Color.red;
    [ColorUsage(true, true)]
    public Color lootColor = Color.green;

    [Header("--- Debug ---")]
    public bool showGizmos = true;

    // Clase interna para manejar con código los pulsos que están viajando
    private class ActivePulse
    {
        public Vector3 Origin;
        public float CurrentRadius;
        public HashSet<int> HitObjects = new HashSet<int>();
        public ActivePulse(Vector3 pos) { Origin = pos; CurrentRadius = 0f; }
    }

    private List<ActivePulse> _activePulses = new List<ActivePulse>();
    private Vector4[] _pulseDataArray;
    private const int MAX_PULSES = 16; // Límite de seguridad para el shader
    [Header("Sonar timmer fields")]
    public bool inCooldown = false;//When sonar is on cooldown
    //reference to the ui controller so we can start the UI cooldown as well
    public UIGameController uiControllerScript;

    [SerializeField]
    private float maxCooldownTime = 10f; // stores the cooldown time

    // --- EVENTOS (PUNTO DE CONEXIÓN) ---
    // Cualquier otro script puede suscribirse a este evento
    public event Action OnSonarPulseStart;



    void Start()
    {
        _pulseDataArray = new Vector4[MAX_PULSES];

        if (InputProvider.Instance != null)
        {
            InputProvider.Instance.OnSonar += TryStartScan;
        }
        ResetShaderValues();
    }
    void OnDestroy()
    {
        if (InputProvider.Instance != null)
        {
            InputProvider.Instance.OnSonar -= TryStartScan;
        }
        ResetShaderValues();
    }

    void Update()
    {
        if (_activePulses.Count > 0)
        {
            for (int i = _activePulses.Count - 1; i >= 0; i--)
            {
                ActivePulse pulse = _activePulses[i];

                // MOVIMIENTO DEL ANILLO
                pulse.CurrentRadius += waveSpeed * Time.deltaTime;

                // Detección en CPU Multi-Radio
                DetectObjectsInWave(pulse);

                // Limpieza si el pulso salió de rango
                if (pulse.CurrentRadius >= maxRange)
                {
                    _activePulses.RemoveAt(i);
                }
            }
            UpdateShaderData();
        }
    }

    // =============================================================
    // CONTROL DE EMISIÓN (RÁFAGA)
    // =============================================================

    public void TryStartScan()
    {
        if (inCooldown) return;//si esta en cooldown no deja ejecutar mas veces
        // Iniciamos la Corrutina en lugar de la función directa
        StartCoroutine(FireBurstRoutine());
    }

    IEnumerator FireBurstRoutine()
    {
        inCooldown = true;
       
        // se ejecuta la corrutina del cooldown visual 
        
        if (uiControllerScript != null) {
           uiControllerScript.inCooldown(maxCooldownTime);
        }
        // Hacemos el ruido de sonar
        OnSonarPulseStart?.Invoke();

        // Bucle para disparar los pulsos espaciados uno del otro
        for (int i = 0; i < pulsesPerScan; i++)
        {
            _activePulses.Add(new ActivePulse(transform.position));
            yield return new WaitForSeconds(timeBetweenPulses);
        }
        // si hay algun tiempo que sobra entre las rafagas de los pulsos se espera 
        // ese tiempo de sobra
        float remainingCooldown = maxCooldownTime - (pulsesPerScan * timeBetweenPulses);

        if (remainingCooldown > 0)
        {
            yield return new WaitForSeconds(remainingCooldown);
        }
        //Retorna seguno el cooldown time para que el sonar pueda ser lanzado de nuevo
        inCooldown = false;
        Debug.Log("Sonar listo de nuevo");
    }

    void UpdateShaderData()
    {
        int count = Mathf.Min(_activePulses.Count, MAX_PULSES);
        for (int i = 0; i < count; i++)
        {
            Vector3 p = _activePulses[i].Origin;
            float r = _activePulses[i].CurrentRadius;
            _pulseDataArray[i] = new Vector4(p.x, p.y, p.z, r);
        }

        Shader.SetGlobalFloat("_PulseCount", count);
        Shader.SetGlobalVectorArray("_PulseData", _pulseDataArray);
    }

    void ResetShaderValues()
    {
        Shader.SetGlobalFloat("_PulseCount", 0);
        for (int i = 0; i < MAX_PULSES; i++)
        {
            _pulseDataArray[i] = new Vector4(0, 0, 0, -10f);
        }
        Shader.SetGlobalVectorArray("_PulseData", _pulseDataArray);
    }

    

    void DetectObjectsInWave(ActivePulse pulse)
    {
        // Buscamos todo lo que tenga collider en el radio actual
        Collider[] hits = Physics.OverlapSphere(pulse.Origin, pulse.CurrentRadius, scanableLayers);

        foreach (Collider hit in hits)
        {
            int id = hit.GetInstanceID();

            // 1. ¿Ya lo toqué este pulso?
            if (pulse.HitObjects.Contains(id)) continue;

            // 2. ¿Estoy tocando el borde exacto? (Grosor de la ola)
            float dist = Vector3.Distance(pulse.Origin, hit.transform.position);
            if (dist >= (pulse.CurrentRadius - waveThickness))
            {
                // --- AQUÍ ESTÁ LA MAGIA DE LAS REACCIONES ---
                InteractWithObject(hit);

                // Marcar como visitado
                pulse.HitObjects.Add(id);
            }
        }
    }

    void InteractWithObject(Collider col)
    {
        // 1. Determinamos el color base según el layer
        Color colorToSet = lootColor;

        // Verificamos si el objeto pertenece a la mascara de enemigos
        // (Operación Bitwise & para layers)
        if (((1 << col.gameObject.layer) & enemyLayer.value) > 0)
        {
            colorToSet = enemyColor;
        }

        // 2. Lógica para Renderer (Cajas físicas)
        HighlightObject(col.gameObject, colorToSet);
    }

   

    // Método auxiliar para cambiar el material del renderer
    void HighlightObject(GameObject obj, Color color)
    {
        // 1. Buscamos si el objeto tiene el script nuevo
        ScanTarget target = obj.GetComponent<ScanTarget>();

        if (target != null)
        {
            target.HitBySonar(color);
        }
        // Si no tiene el script, no hacemos nada
    }

    void OnDrawGizmos()
    {
        if (!showGizmos) return;
        Gizmos.color = new Color(1, 0, 0, 0.2f);
        Gizmos.DrawWireSphere(transform.position, maxRange);
        foreach (var p in _activePulses)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(p.Origin, p.CurrentRadius);
            Gizmos.color = new Color(0, 1, 0, 0.1f);
            Gizmos.DrawWireSphere(p.Origin, p.CurrentRadius - waveThickness);
        }
    }
}
