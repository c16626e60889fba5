/*
 * Enemy that registers with NoiseManager while enabled and, when OnHearSound is called, sends its
 * NavMeshAgent to the sound's location; the type argument is not used. Touching an object tagged
 * Player, by collision or trigger, pauses the game and sets the player's death flag on their
 * Animator.
 */
using UnityEngine;
using UnityEngine.AI;

public class BlindEnemy : MonoBehaviour
{
    private NavMeshAgent _agent;

    void Awake()
    {
        _agent = GetComponent<NavMeshAgent>();
    }

    private void OnEnable()
    {
        NoiseManager.RegisterEnemy(this);
    }

    private void OnDisable()
    {
        NoiseManager.UnregisterEnemy(this);
    }

    public void OnHearSound(Vector3 location, string type)
    {
        // SetDestination needs the agent placed on a NavMesh; otherwise the sound is ignored.
        if (_agent != null && _agent.isOnNavMesh)
        {
            _agent.SetDestination(location);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {   
            // Requires the Player object to carry a PlayerMovement component.
            KillPlayer(collision.gameObject.GetComponent<PlayerMovement>().PlayerAnimator);
        }
    }

    private void OnTriggerEnter(Collider other)
{
    if (other.CompareTag("Player"))
    {   
        KillPlayer(other.GetComponent<PlayerMovement>().PlayerAnimator);
    }
}

    private void KillPlayer(Animator PlayerAnimator){
    Debug.Log("<color=red>¡TE ATRAPÓ! GAME OVER</color>");
    
    // Congelar el juego
    Time.timeScale = 0f;

    // Ejecutar la animación
        if (PlayerAnimator != null)
        {
            PlayerAnimator.SetBool("IsDead?", true);
        }
        
        // Opcional: avisar si el Animator no está asignado
        if (PlayerAnimator == null)
        {
            Debug.Log("Sevillo no tiene Animator asignado");
        }
    }
}
