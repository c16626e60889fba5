/*
 * Drains oxygen every frame while alive, faster while moving and sprinting, notifies listeners
 * with the new value and triggers death once it reaches zero; Refill adds oxygen within the same
 * bounds.
 */
using UnityEngine;
using System;

public class OxygenSystem : MonoBehaviour
{
    [Header("Configuración de Supervivencia")]
    public float maxOxygen = 100f;
    public float decayRate = 2f;
    public float runMultiplier = 3f;

    [Header("Estado (Solo Lectura)")]
    public float currentOxygen;
    public bool isDead = false;

    public Animator PlayerAnimator;

    // Eventos para la UI (Mecanismo de Eventos recomendado)
    public event Action<float> OnOxygenChanged;
    public event Action OnDeath;

    void Start()
    {
        currentOxygen = maxOxygen;
    }

    void Update()
    {
        if (isDead) return;

        // Calcular consumo
        float decayMultiplier = 1f;
        // Sprinting costs extra only when movement input exceeds 0.1, so holding sprint while
        // standing still drains at the normal rate.
        if(InputProvider.Instance.MoveInput.magnitude > 0.1f && InputProvider.Instance.IsSprinting)
        {
            decayMultiplier = runMultiplier;
        }

        // With the defaults, walking drains 2 per second and sprinting 6, so a full 100 lasts 50
        // or about 16.7 seconds.
        currentOxygen -= decayRate * decayMultiplier * Time.deltaTime;
        currentOxygen = Mathf.Clamp(currentOxygen, 0f, maxOxygen);

        // Notificar a la UI
        OnOxygenChanged?.Invoke(currentOxygen);

        if (currentOxygen <= 0)
        {
            Die();
        }
    }

    // Método para tu Tanque de Oxígeno (Item)
    public void Refill(float amount)
    {
        currentOxygen += amount;
        currentOxygen = Mathf.Clamp(currentOxygen, 0f, maxOxygen);
        OnOxygenChanged?.Invoke(currentOxygen);
    }

    private void Die()
    {
        // isDead is set first so Update returns early on later frames and Die runs once.
        isDead = true;
        OnDeath?.Invoke();
        Debug.Log("ASFIXIA - GAME OVER");
        PlayerAnimator.SetBool("IsDead?", true);

    }
}
