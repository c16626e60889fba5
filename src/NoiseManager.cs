using UnityEngine;
using System.Collections.Generic;

public static class NoiseManager
{
    // Lista de enemigos suscritos a este gestor
    private static List<BlindEnemy> _listeners = new List<BlindEnemy>();

    // Añade a la lista de listeners
    public static void RegisterEnemy(BlindEnemy enemy)
    {
        if (!_listeners.Contains(enemy))
        {
            _listeners.Add(enemy);
        }
    }

    //Quita de la lista de listeners
    public static void UnregisterEnemy(BlindEnemy enemy)
    {
        if (_listeners.Contains(enemy))
        {
            _listeners.Remove(enemy);
        }
    }

    // Realiza los calculos de Ruido
    public static void MakeNoise(Vector3 pos, float range, string noiseType)
    {
        Debug.DrawRay(pos, Vector3.up * 2, Color.yellow, 1f);

        foreach (var enemy in _listeners)
        {
            if (enemy == null) continue;

            float dist = Vector3.Distance(pos, enemy.transform.position);

            if (dist <= range)
            {
                enemy.OnHearSound(pos, noiseType);
            }
        }
    }

    // Clase auxiliar para el manejo de ruido
    public struct SoundEvent
    {
        public Vector3 position;
        public float range;
        public string type;
    }
}
