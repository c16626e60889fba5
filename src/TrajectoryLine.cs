/*
 * Draws a predicted projectile arc with the attached LineRenderer by sampling constant-gravity
 * motion at fixed time steps. The line is cut at the first surface a segment hits, and Hide turns
 * it off.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class TrajectoryLine : MonoBehaviour
{
    [Header("Configuración")]
    public int resolution = 50;   // Número de puntos de la curva
    public float timeStep = 0.1f; // Salto de tiempo entre puntos

    private LineRenderer _lr;

    void Awake()
    {
        _lr = GetComponent<LineRenderer>();
        _lr.startWidth = 0.05f;
        _lr.endWidth = 0.05f;
        _lr.useWorldSpace = true;
        _lr.enabled = false; // Oculto por defecto
    }

    public void ShowTrajectory(Vector3 origin, Vector3 velocity)
    {
        _lr.enabled = true;
        _lr.positionCount = resolution;

        Vector3[] points = new Vector3[resolution];

        for (int i = 0; i < resolution; i++)
        {
            // With the defaults, 50 points at 0.1 seconds cover 4.9 seconds of flight.
            float t = i * timeStep;

            // Física: p = p0 + v*t + 0.5*g*t^2
            Vector3 pointPos = origin + (velocity * t) + 0.5f * Physics.gravity * (t * t);

            // Raycast para detener la línea en obstáculos
            if (i > 0)
            {
                Vector3 dir = pointPos - points[i - 1];
                float dist = dir.magnitude;
                // Each segment is raycast from the previous point. On a hit, the endpoint moves to
                // the hit point, positionCount shrinks to i + 1 so unused array entries are not
                // drawn, and the loop stops.
                if (Physics.Raycast(points[i - 1], dir, out RaycastHit hit, dist))
                {
                    pointPos = hit.point;
                    _lr.positionCount = i + 1; // Acortar línea
                    points[i] = pointPos;
                    break;
                }
            }

            points[i] = pointPos;
        }

        _lr.SetPositions(points);
    }

    public void Hide()
    {
        _lr.enabled = false;
    }
}
