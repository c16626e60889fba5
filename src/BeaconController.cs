/*
 * Manages a limited supply of throwable or placeable beacons. Equip and place requests arrive as
 * InputProvider events, while charging and release are polled in Update. Holding throw raises
 * force from minForce toward maxForce and previews the arc. Releasing fires OnBeaconThrowStarted,
 * captures the force and camera axes, and starts a coroutine that spawns the prefab and applies an
 * impulse after a delay. Placing raycasts from the camera and spawns a kinematic copy. Each spend
 * lowers the count, writes it to GameSession and the UI, then calls ToggleEquip to unequip. A
 * non-null _pendingThrowCoroutine blocks the preview, charging, placing and a second throw.
 */
using System.Collections;
using UnityEngine;

public class BeaconController : MonoBehaviour
{
    [Header("Referencias")]
    public GameObject beaconPrefab;
    public Transform handPoint;
    public Transform cameraTransform;
    public TrajectoryLine trajectoryLine;
    public LayerMask placementLayers;

    [Header("Configuración de Fuerza")]
    public float minForce = 5f;
    public float maxForce = 25f;
    public float chargeSpeed = 20f;
    public float throwUpwardForce = 2f;

    [Header("Sincronización Animación")]
    [Tooltip("Retraso antes de spawnear/lanzar la bengala para sincronizar con la animación de manos.")]
    public float throwSpawnDelaySeconds = 0.15f;

    [Header("Configuración Colocación")]
    public float placeRange = 2.5f;

    [Header("Inventario")]
    public int currentBeacons = 3;

    public event System.Action OnBeaconThrown;
    public event System.Action OnBeaconThrowStarted;

    private bool _isEquipped;
    private float _currentForce;
    private bool _isCharging;
    /// <summary>
    /// Non-null only while a released throw is waiting for its spawn delay.
    /// </summary>
    private Coroutine _pendingThrowCoroutine;

    void Start()
    {
        _currentForce = minForce;
        
        if (GameSession.Instance != null)
        {
            currentBeacons = GameSession.Instance.Beacons; 
        }

        if (InputProvider.Instance != null)
        {
            InputProvider.Instance.OnEquipBeacon += ToggleEquip;
            InputProvider.Instance.OnPlaceBeacon += TryPlace;
        }

        if (trajectoryLine != null)
        {
            trajectoryLine.Hide();
        }
        UpdateUI();
    }

    private void OnDestroy()
    {
        if (InputProvider.Instance != null)
        {
            InputProvider.Instance.OnEquipBeacon -= ToggleEquip;
            InputProvider.Instance.OnPlaceBeacon -= TryPlace;
        }
    }

    void Update()
    {
        if (!_isEquipped || currentBeacons <= 0)
        {
            if (trajectoryLine != null) trajectoryLine.Hide();
            return;
        }

        // Update returns here so that charging cannot restart during the delay.
        if (_pendingThrowCoroutine != null)
        {
            // Mientras se espera la sincronización, no dibujar ni procesar carga.
            if (trajectoryLine != null) trajectoryLine.Hide();
            return;
        }

        HandleThrowLogic();
    }

    private void ToggleEquip()
    {
        
        // Flipping then re-checking handles both directions. An equip with zero beacons falls
        // through and is forced back to unequipped. A call after a spend, while equipped, flips to
        // false and takes the unequip path.
        _isEquipped = !_isEquipped;
        
        if (_isEquipped && currentBeacons > 0)
        {
            _currentForce = minForce;
            if (UIGameController.Instance != null) UIGameController.Instance.ActivateBeaconUI(true); 
            Debug.Log("Bengala Equipada - Lista para lanzar");
            return;
        }

        // Si se desequipa durante la espera de sincronización, cancelar en seguro.
        _isEquipped = false;

        // Cancelling discards the captured force and direction, so no beacon is spent.
        if (_pendingThrowCoroutine != null)
        {
            StopCoroutine(_pendingThrowCoroutine);
            _pendingThrowCoroutine = null;
            _isCharging = false;
            _currentForce = minForce;
        }

        if (trajectoryLine != null) trajectoryLine.Hide();
        if (UIGameController.Instance != null) UIGameController.Instance.ActivateBeaconUI(false); 
    }

    private void HandleThrowLogic()
    {
        if (InputProvider.Instance.IsThrowingHeld)
        {
            _isCharging = true;
            // With chargeSpeed 20, going from 5 to 25 takes one second of holding. Further holding
            // stays at 25.
            _currentForce += chargeSpeed * Time.deltaTime; 
            _currentForce = Mathf.Clamp(_currentForce, minForce, maxForce);
        }
        else if (_isCharging)
        {
            StartThrowWithDelay();
        }

        // Still runs on the release frame, but with the force already reset to minForce.
        SimulateTrajectory();
    }

    private void SimulateTrajectory()
    {
        if (trajectoryLine == null) return;

        // This is the same vector formula used for the impulse. At minForce it is forward × 5 + up
        // × 2.
        Vector3 direction = cameraTransform.forward * _currentForce + cameraTransform.up * throwUpwardForce;
        
        trajectoryLine.ShowTrajectory(handPoint.position, direction);
    }

    private void ThrowBeacon()
    {
        currentBeacons--;
        SaveBeaconsToSession();
        UpdateUI();

        GameObject proyectil = Instantiate(beaconPrefab, handPoint.position, Random.rotation);
        Rigidbody rb = proyectil.GetComponent<Rigidbody>();

        if (rb != null)
        {
            Vector3 throwDir =cameraTransform.forward * _currentForce + cameraTransform.up * throwUpwardForce;
            rb.AddForce(throwDir, ForceMode.Impulse);
        }
        OnBeaconThrown?.Invoke();

        ToggleEquip(); 
    }

    private void StartThrowWithDelay()
    {
        if (_pendingThrowCoroutine != null) return;

        // Captured at release so that turning the camera during the delay does not change the
        // throw. The code falls back to this object's axes when there is no camera.
        float forceAtRelease = _currentForce;
        Vector3 forwardAtRelease = cameraTransform != null ? cameraTransform.forward : transform.forward;
        Vector3 upAtRelease = cameraTransform != null ? cameraTransform.up : transform.up;

        // Liberar carga localmente y disparar anim, pero el spawn real espera al delay.
        _isCharging = false;
        _currentForce = minForce;

        OnBeaconThrowStarted?.Invoke();
        _pendingThrowCoroutine = StartCoroutine(ThrowAfterDelay(forceAtRelease, forwardAtRelease, upAtRelease));
    }

    private IEnumerator ThrowAfterDelay(float forceAtRelease, Vector3 forwardAtRelease, Vector3 upAtRelease)
    {
        // A negative delay is treated as zero.
        float delay = Mathf.Max(0f, throwSpawnDelaySeconds);
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        // Cleared before ToggleEquip runs below, so that it takes the normal unequip path instead
        // of stopping this coroutine.
        _pendingThrowCoroutine = null;

        // Spawns nothing if the count has already dropped to zero.
        if (!_isEquipped || currentBeacons <= 0)
        {
            yield break;
        }

        currentBeacons--;
        SaveBeaconsToSession();
        UpdateUI();

        // Uses the hand's position at spawn time, not at release.
        GameObject proyectil = Instantiate(beaconPrefab, handPoint.position, Random.rotation);
        Rigidbody rb = proyectil.GetComponent<Rigidbody>();

        if (rb != null)
        {
            // At full charge with the defaults, the impulse is forward × 25 + up × 2.
            Vector3 throwDir = forwardAtRelease * forceAtRelease + upAtRelease * throwUpwardForce;
            rb.AddForce(throwDir, ForceMode.Impulse);
        }

        OnBeaconThrown?.Invoke();
        ToggleEquip();
    }

    private void TryPlace()
    {
        // Placing is refused while charging or while a throw is pending, so one beacon cannot be
        // spent twice.
        if (!_isEquipped || _isCharging || _pendingThrowCoroutine != null || currentBeacons <= 0) return;

        RaycastHit hit;
        if (Physics.Raycast(new Ray(cameraTransform.position, cameraTransform.forward), out hit, placeRange, placementLayers))
        {
            currentBeacons--;
            SaveBeaconsToSession();
            UpdateUI();

            // Spawns 0.15 units above the hit point. The body is then made kinematic, so physics
            // does not move it.
            Vector3 placementPos = hit.point + Vector3.up * 0.15f;
            GameObject placedBeacon = Instantiate(beaconPrefab, placementPos, Quaternion.identity);
            
            Rigidbody rb = placedBeacon.GetComponent<Rigidbody>();
            if (rb != null) 
            {
                rb.linearVelocity = Vector3.zero;
                rb.isKinematic = true; 
            }
            
            ToggleEquip();
        }
    }

    private void SaveBeaconsToSession()
    {
        if (GameSession.Instance != null)
        {
            GameSession.Instance.SetBeacons(currentBeacons);
        }
    }

    private void UpdateUI()
    {
        if (UIGameController.Instance != null)
        {
            UIGameController.Instance.beaconAmountChanger(currentBeacons);
        }
    }
}
